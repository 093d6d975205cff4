/*
 * Drives the start page, its popups, the worlds page and the welcome tutorial through Play taps
 * and Host frames, then checks UI objects, PlayerPrefs and the text that GameHost.Show prints.
 * Several tests boot twice with the data folder that the first Play.ToStartPage returned, so the
 * second boot reads what the first one saved: lives, sound settings, language and the daily video.
 * Between the two boots, some tests write PlayerPrefs directly and call Save so that the next boot
 * reads the edited values. Most tests finish by asserting that Host.Errors is empty.
 */
using System;
using UnityEngine;
using Xunit;

// The start page and its popups, the worlds page and the first-arrival tutorial, as a player drives them.
public class FrontEndTests
{
	/// <summary>
	/// The popup that UIManager holds in front. The tests assert it is null once a popup has
	/// closed.
	/// </summary>
	static GameObject Front { get { return UIManager.Instance.FrontPopup; } }
	/// <summary>
	/// Opened popups and tutorials set this pause flag. The tests check that closing them clears it
	/// again.
	/// </summary>
	static bool Paused { get { return TimeManager.Instance.TimeSource.IsPaused; } }
	/// <summary>
	/// The prefix of per-player PlayerPrefs keys, such as tut_welcome, cheathere and lpt.
	/// </summary>
	static string Pid { get { return LoginManager.instance.PlayerId; } }

	/// <summary>
	/// Finds a descendant by its slash-separated path and returns the text of its UITextField.
	/// </summary>
	static string Text(GameObject root, string path)
	{
		return root.transform.FindChild(path).GetComponent<UITextField>().text;
	}

	[Fact]
	public void SessionIsRestoredOnTheNextBootWithLivesRechargedForTheTimeAway()
	{
		// The returned folder is passed to later boots, so they load this run's saved data.
		string data = Play.ToStartPage();
		// Takes one of the three lives (the next assert sees 2), which starts the recharge
		// countdown.
		Play.Manager.LostLife();

		Play.ToStartPage(data);
		Assert.Equal(2, PlayerData.Lifes);
		// The countdown survives the reboot with most of its time left, between 200 s and the full
		// recharge time.
		Assert.InRange(PlayerData.LifeRechargeTime, 200f, PlayerData.RECHARGE_LIFE_TIME);

		// Five minutes away recharge the lost life (one every 240 s).
		PlayerPrefs.SetString(Pid + "lpt", DateTime.Now.AddMinutes(-5).ToString());
		// Saving matters because the next boot reads the backdated time from storage, not from
		// memory.
		PlayerPrefs.Save();
		Play.ToStartPage(data);
		Assert.Equal(3, PlayerData.Lifes);
		// Once lives are full, no recharge is running, and the time reads -1.
		Assert.Equal(-1f, PlayerData.LifeRechargeTime);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CoinsAboveEarnedMinusSpentResetTheProfileOnBoot()
	{
		string data = Play.ToStartPage();
		// Writes 500 under the key that MinigameTests shows following PlayerData.Coins. Earned and
		// spent stay as this fresh profile left them.
		PlayerPrefs.SetInt(Pid + "cheathere", 500);
		// Marks the welcome tutorial as seen, so the reset can be observed clearing it.
		PlayerPrefs.SetInt(Pid + "tut_welcome", 1);
		PlayerPrefs.Save();

		Play.ToStartPage(data);
		Assert.Equal(0, PlayerData.Coins);
		// The boot wiped the profile: coins are zero and the welcome tutorial counts as unseen
		// again.
		Assert.False(PlayerData.TutorialWelcome);
	}

	[Fact]
	public void QuitAsksFirstNoKeepsTheGameAndYesQuits()
	{
		Play.ToStartPage();
		Play.Tap("QuitBtn");
		Host.Run(0.5f);
		Assert.Equal("Quit the game?", Text(Front, "animationRoot/confirmTxt"));
		// The confirm popup pauses the game while it asks.
		Assert.True(Paused);

		Play.Tap("noBtn");
		Host.Run(0.5f);
		// No closes the popup, resumes time and leaves no PopupPause behind, and the interface
		// stays on the start page.
		Assert.Null(Front);
		Assert.False(Paused);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupPause)));
		Assert.False(Host.QuitRequested);
		Assert.Equal(GameInterface.StartPage, Play.State);

		Play.Tap("QuitBtn");
		// Yes requests the quit at once, with no frames run in between.
		Play.Tap("yesBtn");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void SettingsSoundAndMusicTurnOffAndStayOffAfterRestart()
	{
		string data = Play.ToStartPage();
		Play.Tap("OptionsBtn");
		// Kept so its on and off objects can be read after each tap.
		PopupSettings settings = Front.GetComponent<PopupSettings>();
		Assert.True(settings.soundOnGo.activeSelf);
		// Each button toggles its own channel: sound here, music on the next line.
		Play.Tap("soundBtn");
		Play.Tap("musicBtn");
		Assert.False(AudioManager.Instance.SoundsEnabled);
		Assert.False(AudioManager.Instance.MusicEnabled);
		Assert.True(settings.soundOffGo.activeSelf && !settings.soundOnGo.activeSelf);
		Assert.True(settings.musicOffGo.activeSelf && !settings.musicOnGo.activeSelf);
		// Back closes settings and resumes time.
		Play.Tap("backBtn");
		Assert.Null(Front);
		Assert.False(Paused);

		// Quitting the app keeps the settings.
		Play.Tap("QuitBtn");
		// Quit and then reboot on the same folder, as a player relaunching the app would.
		Play.Tap("yesBtn");
		Play.ToStartPage(data);
		Play.Tap("OptionsBtn");
		settings = Front.GetComponent<PopupSettings>();
		// On reopening, the popup shows both channels in their off state.
		Assert.True(settings.soundOffGo.activeSelf && settings.musicOffGo.activeSelf);
		Assert.False(settings.soundOnGo.activeSelf || settings.musicOnGo.activeSelf);
	}

	[Fact]
	public void HowToPlayFromSettingsRunsItsLessonsAndReturnsToSettings()
	{
		Play.ToStartPage();
		Play.Tap("OptionsBtn");
		// Help closes the settings popup and starts the How to play lessons, which is why Front is
		// null after half a second.
		Play.Tap("helpBtn");
		Host.Run(0.5f);
		Assert.True(Play.Interface.IsTutorialActive());
		Assert.Null(Front);
		Assert.Contains("text Lesson0: Swipe", GameHost.Show());

		// Lessons 0 to 7 advance with NEXT and lesson 8 leaves with EXIT, so the loop taps NEXT
		// eight times and EXIT once, each after 1.1 s of frames.
		for (int lesson = 0; lesson < 9; lesson++)
		{
			Host.Run(1.1f);
			Play.Tap(lesson < 8 ? "Lesson" + lesson + "/NEXT" : "Lesson8/EXIT");
		}
		Host.Run(1f);
		Assert.False(Play.Interface.IsTutorialActive());
		// The settings popup comes back, and the game stays paused under it.
		Assert.NotNull(Front.GetComponent<PopupSettings>());
		Assert.True(Paused);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CreditsShowTheVersionAndBackReturnsToSettings()
	{
		Play.ToStartPage();
		Play.Tap("OptionsBtn");
		Play.Tap("creditsBtn");
		Host.Run(0.5f);
		Assert.NotNull(Front.GetComponent<PopupCredits>());
		string shown = GameHost.Show();
		Assert.Contains("text Developed: Developed by", shown);
		// GameHost.Show prints each text as "text name: value", so the credits must print
		// GameManager.version.
		Assert.Contains("text version: " + GameManager.version, shown);

		// Back swaps credits for settings and destroys the credits popup.
		Play.Tap("backBtn");
		Host.Run(0.5f);
		Assert.NotNull(Front.GetComponent<PopupSettings>());
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupCredits)));
	}

	[Fact]
	public void ChoosingTheItalianFlagSwitchesTheTextsToItalianAndKeepsThem()
	{
		string data = Play.ToStartPage();
		Play.Tap("LanguageButton");
		Play.Tap("flag_it");
		// Choosing a flag closes the language popup and sets the button's flag sprite to the
		// flag's name.
		Assert.Null(Front);
		Assert.Equal("flag_it", GameObject.Find("LanguageButton").transform.FindChild("flag").GetComponent<SpriteRenderer>().sprite.name);
		Play.Tap("OptionsBtn");
		Host.Run(0.5f);
		// Popups opened afterwards use the Italian texts.
		Assert.Equal("Impostazioni", Text(Front, "animationRoot/titleTxt"));
		Assert.Equal("Suoni", Text(Front, "animationRoot/soundBtn/Txt"));

		Play.Tap("backBtn");
		Play.Tap("QuitBtn");
		Play.Tap("yesBtn");
		// The language survives a quit and reboot.
		Play.ToStartPage(data);
		Play.Tap("OptionsBtn");
		Host.Run(0.5f);
		Assert.Equal("Impostazioni", Text(Front, "animationRoot/titleTxt"));
	}

	[Fact]
	public void DailyVideoGrantsAPrizeOnceADay()
	{
		string data = Play.ToStartPage();
		int coins = PlayerData.Coins, scrolls = 0;
		// The baseline is the sum of quantities over all scroll items, so a prize of any scroll
		// type is counted.
		foreach (Inventory.ScrollItem item in InventoryManager.Instance.ScrollItems) scrolls += item.quantity;

		// The prize is granted on the tap itself; no frames run before the checks.
		Play.Tap("VideoRewardGo/Button");
		DailyRewardPopup popup = (DailyRewardPopup)UnityEngine.Object.FindObjectOfType(typeof(DailyRewardPopup));
		Assert.StartsWith("You won", popup.prizeTextField.text);
		int scrollsNow = 0;
		foreach (Inventory.ScrollItem item in InventoryManager.Instance.ScrollItems) scrollsNow += item.quantity;
		// The prize is either 10 coins or one scroll. Either is accepted, and the message reports
		// both deltas.
		Assert.True(PlayerData.Coins == coins + 10 && scrollsNow == scrolls || PlayerData.Coins == coins && scrollsNow == scrolls + 1,
			"coins " + coins + "->" + PlayerData.Coins + ", scrolls " + scrolls + "->" + scrollsNow);

		Play.Tap("closeBtn");
		Host.Run(0.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(DailyRewardPopup)));

		// The next day's video waits: the offer shows the countdown and its button stays disabled.
		Play.ToStartPage(data);
		// Two seconds of frames let the offer show its state after the reboot.
		Host.Run(2f);
		string shown = GameHost.Show();
		Assert.Contains("text Txt: Next free video in", shown);
		// Show marks a button that cannot be pressed with "(disabled)".
		Assert.Contains("button Button (disabled)", shown);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ArrowsBrowseTheWorldsAndALockedWorldCannotBeEntered()
	{
		Play.ToStartPage();
		// Marking the welcome tutorial as seen keeps it from covering the worlds page.
		PlayerData.TutorialWelcome = true;
		Play.ToWorlds(2f);
		Assert.Contains("text titleTxt: Garden", GameHost.Show());
		// The first world has no left arrow and can be entered.
		Assert.Null(GameHost.FindButton("arrowLeftBtn"));
		Assert.NotNull(GameHost.FindButton("tapToEnterBtn"));

		Play.Tap("arrowRightBtn");
		Host.Run(2f);
		Assert.Contains("text titleTxt: Village", GameHost.Show());
		// Village shows no entry button, and a left arrow now appears.
		Assert.Null(GameHost.FindButton("tapToEnterBtn"));
		Assert.NotNull(GameHost.FindButton("arrowLeftBtn"));

		Play.Tap("arrowLeftBtn");
		Host.Run(2f);
		Assert.Contains("text titleTxt: Garden", GameHost.Show());
		Assert.NotNull(GameHost.FindButton("tapToEnterBtn"));

		// A tap on the worlds beside the door leaves no hold behind: a touch a while later is not a swipe until it is
		// held or moved.
		Scroller scroller = ((WorldsPageController)UnityEngine.Object.FindObjectOfType(typeof(WorldsPageController))).worldScroller;
		// A world-space tap beside the entry door. The touch that follows checks that the tap left
		// nothing held.
		GameHost.TapAt(new Vector3(-3.8f, -0.8f, 0));
		Host.Run(2f);
		Host.Touch(0, TouchPhase.Began, new Vector2(100, 240));
		Host.Step(GameHost.FrameTime);
		// One frame after a fresh touch begins, the scroller must not count it as a swipe.
		Assert.False(scroller.IsSwiping());
		// Ending the touch leaves no hold for later frames.
		Host.Touch(0, TouchPhase.Ended, new Vector2(100, 240));
		Host.Step(GameHost.FrameTime);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WelcomeTutorialClosesWithNextAndCloseAndDoesNotComeBack()
	{
		Play.ToStartPage();
		Play.ToWorlds(1.5f);
		// With a fresh profile, the first arrival opens the welcome tutorial and pauses the game.
		Assert.True(Play.Interface.IsTutorialActive());
		Assert.Contains("text Step1: Welcome, ninja!", GameHost.Show());
		Assert.True(Paused);
		// Under the tutorial the page behind it takes no touches.
		Play.Tap("backBtn");
		Host.Run(1f);
		// The back tap under the tutorial did not leave the worlds page.
		Assert.Equal(GameInterface.WorldsPage, Play.State);

		Play.Tap("NEXT");
		Host.Run(1.5f);
		// NEXT moves to the tutorial's next step, and CLOSE then ends it.
		Assert.True(Play.Interface.IsTutorialActive());
		Play.Tap("CLOSE");
		Host.Run(1f);
		Assert.False(Play.Interface.IsTutorialActive());
		Assert.False(Paused);
		// Closing stores the seen flag under the player's key, which stops it from showing again.
		Assert.Equal(1, PlayerPrefs.GetInt(Pid + "tut_welcome"));

		Play.Tap("backBtn");
		Play.UntilState(GameInterface.StartPage, 5);
		Host.Run(1f);
		Play.ToWorlds(1.5f);
		// On the second visit in the same run, no tutorial opens.
		Assert.False(Play.Interface.IsTutorialActive());
	}
}
