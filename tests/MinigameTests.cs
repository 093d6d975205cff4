/*
 * Plays the minigame from its offer on the worlds page through scoring, bonuses, the paid continue
 * and the reward boxes. Volley acts as the shooter: each frame it scans objects tagged launchObj
 * and throws once per flight at the targets it is told to aim at. LetItEnd shoots nothing and
 * waits until the game-over popup or the reward appears. The global PlayerPrefs counters prop_tot
 * and event_prop_minigame record whether the offer was made on a visit, and tests read them to
 * tell one visit from the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The Shuriken Volley minigame: the offer on the worlds page, play, the paid continue and the reward boxes.
public class MinigameTests
{
	static string Pid { get { return LoginManager.instance.PlayerId; } }
	static GameObject Front { get { return UIManager.Instance.FrontPopup; } }
	/// <summary>
	/// The HUD of whichever game manager is current, looked up again on each use.
	/// </summary>
	static HudPageController Hud { get { return Play.Manager.hudPageController; } }

	/// <summary>
	/// Earned is set along with the balance, so the coins the player holds are matched by earnings.
	/// </summary>
	static void GiveCoins(int coins)
	{
		PlayerData.Coins = coins;
		PlayerData.CoinsEarn = coins;
	}

	// Throws at each launched target that `aim` picks, once a flight, as it nears the top of its arc, until `done`.
	static void Volley(Func<ObjectLaunched, bool> aim, Func<bool> done, float seconds, string what)
	{
		// Targets already thrown at in their current flight. A target leaves the set when it stops
		// being launched, so its next flight can be aimed at again.
		HashSet<ObjectLaunched> thrown = new HashSet<ObjectLaunched>();
		// Each target's height in the previous frame, used to tell that it is still rising.
		Dictionary<ObjectLaunched, float> lastY = new Dictionary<ObjectLaunched, float>();
		// Steps one frame at a time until done holds or the simulated seconds run out.
		for (float t = 0; t < seconds && !done(); t += GameHost.FrameTime)
		{
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("launchObj"))
			{
				ObjectLaunched ol = go.GetComponent<ObjectLaunched>();
				float y = go.transform.position.y, prev;
				if (!ol.launched) thrown.Remove(ol);
				else if (aim(ol) && lastY.TryGetValue(ol, out prev) && y > 2.2f && y > prev && thrown.Add(ol)) GameHost.Throw(go.name);
				// Recorded for every target, launched or not, so a new flight has a previous
				// height from its first frame.
				lastY[ol] = go.transform.position.y;
			}
			Host.Step(GameHost.FrameTime);
		}
		// Fails with the goal's name if time ran out first.
		Assert.True(done(), "not reached: " + what);
	}

	/// <summary>
	/// An aim that picks plain targets only, skipping the malus and both bonuses.
	/// </summary>
	static bool IsNormal(ObjectLaunched ol) { return ol.objectType == ObjectLaunched.ObjectType.NORMAL; }

	// Lets every target fall until the minigame ends, then waits for what follows (save me or the reward).
	static void LetItEnd(GameManager gameManager)
	{
		// Up to 60 s for the end, then up to 10 s for either the save-me popup or the reward
		// screen, then half a second to settle.
		Play.Until(() => gameManager.GameOverType == GameManager.GameOverTypes.EndMinigame, 60, "minigame end");
		Play.Until(() => UnityEngine.Object.FindObjectOfType<MinigameSaveMePopup>() != null || UnityEngine.Object.FindObjectOfType<MinigameLaunchRewardController>() != null, 10, "save me or reward");
		Host.Run(0.5f);
	}

	[Fact]
	public void WorldsPageOffersTheMinigameOnceAndItsConfirmYesPaysFiveCoinsAndStartsIt()
	{
		Play.ToStartPage();
		PlayerData.TutorialWelcome = true;
		// 20 coins cover the 5-coin entry, which makes the offer possible.
		GiveCoins(20);
		Play.ToWorlds(2f);
		string shown = GameHost.Show();
		Assert.Contains("text titleTxt: Minigames", shown);
		Assert.Contains("text LessonPreShop: Try the minigame!", shown);
		// The first visit makes the offer: prop_tot becomes 1 and event_prop_minigame stays 0.
		Assert.Equal((1, 0), (PlayerPrefs.GetInt("prop_tot"), PlayerPrefs.GetInt("event_prop_minigame")));
		Play.Tap("CLOSE");
		Host.Run(1f);
		Assert.False(Play.Interface.IsTutorialActive());

		Play.Tap("tapToEnterBtn");
		Host.Run(2f);
		// The minigame's mission asks for confirmation first, and No leaves the coins untouched.
		Play.Tap("uiMissionMinigame(Clone)");
		Host.Run(1f);
		Assert.Contains("text confirmTxt: Play the minigame?", GameHost.Show());
		Play.Tap("noBtn");
		Host.Run(1f);
		Assert.Null(Front);
		Assert.Equal(20, PlayerData.Coins);

		// The next visit does not offer it again: the count of visits since the offer grows instead.
		Play.Tap("backBtn");
		Host.Run(2f);
		Play.Tap("backBtn");
		Play.UntilState(GameInterface.StartPage, 5);
		Host.Run(1f);
		Play.ToWorlds(2f);
		Assert.False(Play.Interface.IsTutorialActive());
		// No second offer. prop_tot stays 1 while event_prop_minigame counts the later visit.
		Assert.Equal((1, 1), (PlayerPrefs.GetInt("prop_tot"), PlayerPrefs.GetInt("event_prop_minigame")));

		Play.Tap("tapToEnterBtn");
		Host.Run(2f);
		Play.Tap("uiMissionMinigame(Clone)");
		Host.Run(1f);
		Play.Tap("yesBtn");
		// Yes pays 5 coins, leaving 20 - 5 = 15, and records 5 as spent.
		Assert.Equal((15, 5), (PlayerData.Coins, PlayerData.CoinsSpent));
		// The chosen world, index 2, is saved for the player.
		Assert.Equal(2, PlayerPrefs.GetInt(Pid + "cWorld"));
		GameManager gameManager = Play.Manager;
		Play.Until(() => gameManager.GameState == GameManager.GameStates.Playing, 20, "minigame playing");
		Assert.Equal("Level_ShurikenVolley", Application.loadedLevelName);
		// The minigame level is loaded and its launch bar is visible.
		Assert.True(Hud.minigameLaunchBarGo.activeInHierarchy);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithoutFiveCoinsTheMinigameIsNotOfferedAndItsMissionSaysNotEnoughCoins()
	{
		Play.ToStartPage();
		PlayerData.TutorialWelcome = true;
		Play.ToWorlds(2f);
		Assert.False(Play.Interface.IsTutorialActive());
		// With no coins, no offer is made, and only the visit count moves: (0, 1).
		Assert.Equal((0, 1), (PlayerPrefs.GetInt("prop_tot"), PlayerPrefs.GetInt("event_prop_minigame")));

		Play.Tap("arrowRightBtn");
		Host.Run(2f);
		// Two right arrows bring the minigame world, index 2, into view.
		Play.Tap("arrowRightBtn");
		Host.Run(2f);
		Play.Tap("tapToEnterBtn");
		Host.Run(2f);
		Play.Tap("uiMissionMinigame(Clone)");
		Host.Run(1f);
		Assert.Equal("PopupNotEnoughCoins(Clone)", Front.name);
		// The not-enough-coins popup opens instead of the confirm.
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupMinigameConfirm>());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShurikensThatBreakTargetsScoreWithTheComboFillTheBarAndReachTheFirstPrize()
	{
		Play.Boot();
		GameManager gameManager = Play.Mission(2, 0);
		Transform bar = Hud.minigameLaunchBarGo.transform;
		// The first reward box waits at 0.7 scale until its prize is reached.
		Assert.Equal(Vector3.one * 0.7f, bar.FindChild("UI_MGBox1S").localScale);

		// Hits every target but the malus until the score reaches 15.
		Volley(ol => ol.objectType != ObjectLaunched.ObjectType.MALUS, () => gameManager.LevelScore >= 15, 40, "five hits");
		Assert.Equal(GameManager.GameStates.Playing, gameManager.GameState);
		// Five hits in a row: 1 + 2 + 3 + 4 + 5 with the combo, and a tenth of the bar.
		string shown = GameHost.Show();
		Assert.Contains("text scoreValue: 15", shown);
		Assert.Contains("text comboValue: COMBO: x5", shown);
		// The bar is 0.16 plus 4.34 per 50 hits. Five hits give 0.16 + 4.34 * 5 / 50 = 0.594.
		Assert.Equal(0.16f + 4.34f * 5 / 50, Hud.minigameLaunchBarNineSlice.height, 3);
		Assert.True(Hud.minigameLaunchBarNineSlice.enabled);
		// The first box is now at full scale, while the second stays small.
		Assert.Equal(Vector3.one, bar.FindChild("UI_MGBox1S").localScale);
		Assert.Equal(Vector3.one * 0.7f, bar.FindChild("UI_MGBox2S").localScale);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MalusIsAnErrorLifeBonusTakesItBackAndTimeBonusSlowsTheGameForAWhile()
	{
		Play.Boot();
		GameManager gameManager = Play.Mission(2, 0);
		GameObject firstError = Hud.minigameErrors[0];

		// Takes the malus (and normal targets) while skipping both bonuses, until the first error
		// mark lights up.
		Volley(ol => ol.objectType != ObjectLaunched.ObjectType.LIFE_BONUS && ol.objectType != ObjectLaunched.ObjectType.TIME_BONUS, () => firstError.activeSelf, 60, "malus hit");
		Assert.Contains("text txt: Miss!", GameHost.Show());
		// Now the life bonus is allowed and the malus is skipped, until that error mark clears
		// again.
		Volley(ol => ol.objectType != ObjectLaunched.ObjectType.MALUS && ol.objectType != ObjectLaunched.ObjectType.TIME_BONUS, () => !firstError.activeSelf, 60, "life bonus hit");
		Assert.False(Hud.minigameErrors[1].activeSelf);

		Volley(ol => ol.objectType != ObjectLaunched.ObjectType.MALUS, () => TimeManager.Instance.TimeSource.TimeMultiplier < 1f, 60, "time bonus hit");
		// A time bonus hit slows the game to 0.3 speed and shows the slow-time marker.
		Assert.Equal(0.3f, TimeManager.Instance.TimeSource.TimeMultiplier, 3);
		Assert.True(Hud.slowTimeGo.activeSelf);
		// Normal shooting for up to 10 s until the speed is back to 1. One more frame lets the HUD
		// hide the marker.
		Volley(IsNormal, () => TimeManager.Instance.TimeSource.TimeMultiplier == 1f, 10, "slow motion over");
		Host.Step(GameHost.FrameTime);
		Assert.False(Hud.slowTimeGo.activeSelf);
		Assert.Equal(GameManager.GameStates.Playing, gameManager.GameState);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SaveMeForFiveCoinsGoesOnAndNoEndsItWithTheReward()
	{
		Play.Boot();
		GameManager gameManager = Play.Mission(2, 0);
		// 12 coins pay for one continue and leave 7, enough for the offer to come back at the next
		// end.
		GiveCoins(12);

		LetItEnd(gameManager);
		Assert.Contains("text label: Continue?", GameHost.Show());
		Play.Tap("yesBtn");
		Assert.Null(UnityEngine.Object.FindObjectOfType<MinigameSaveMePopup>());
		Assert.Equal(GameManager.GameStates.Playing, gameManager.GameState);
		Assert.Equal(7, PlayerData.Coins);
		// The saved coin key follows the new balance of 7.
		Assert.Equal(7, PlayerPrefs.GetInt(Pid + "cheathere"));
		// Play goes on: a target is broken and scores.
		Volley(IsNormal, () => gameManager.LevelScore > 0, 10, "a hit after save me");

		LetItEnd(gameManager);
		// No ends the run with the reward. The coins stay at 7, and minigame_played becomes 1.
		Play.Tap("noBtn");
		Host.Run(0.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<MinigameSaveMePopup>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MinigameLaunchRewardController>());
		Assert.Equal(7, PlayerData.Coins);
		Assert.Equal(1, PlayerPrefs.GetInt("minigame_played"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RewardBoxGrantsItsPrizeWhichIsKeptAndTapToContinueReturnsToTheWorldsPage()
	{
		// The folder is kept for the reboot at the end. No coins are given, so the end has no save
		// me.
		string data = Play.Boot();
		GameManager gameManager = Play.Mission(2, 0);
		Volley(ol => ol.objectType != ObjectLaunched.ObjectType.MALUS, () => gameManager.LevelScore >= 15, 40, "first prize");

		// Without 5 coins there is no save me: the reward comes straight away.
		LetItEnd(gameManager);
		// Read before the reward screen, to compare with the values saved and shown later.
		int score = gameManager.LevelScore;
		Play.Until(() => GameHost.FindButton("tapToContinue") != null, 10, "tap to continue");
		Assert.Contains("text value: " + score, GameHost.Show());
		// Best score and best combo (five in a row) are stored under the world 2, mission 0 keys.
		Assert.Equal((score, 5), (PlayerPrefs.GetInt(Pid + "w_2_m_0_bscore"), PlayerPrefs.GetInt(Pid + "w_2_m_0_bcombo")));
		Play.Tap("tapToContinue");
		// The first tapToContinue moves on to the boxes.
		Assert.NotNull(GameHost.FindButton("box2"));
		Play.Tap("box2");
		Host.Run(0.5f);
		// Difficulty 2 hides 5 coins in one box and 2 in the other two.
		int coins = PlayerData.Coins;
		// From a zero balance, the chosen box holds either 2 or 5 coins.
		Assert.Contains(coins, new[] { 2, 5 });
		Assert.Contains("text prizeFeedback: You won " + coins + " coins!", GameHost.Show());
		Play.Tap("box1");
		// A second box tap grants nothing more.
		Assert.Equal(coins, PlayerData.Coins);

		Play.Until(() => GameHost.FindButton("tapToContinue") != null, 10, "tap to continue after the prize");
		Play.Tap("tapToContinue");
		Play.UntilState(GameInterface.WorldsPage, 10);
		Host.Run(2f);
		// Back on the worlds page, the minigame shows the new best score.
		Assert.Contains("text bestScore: " + score, GameHost.Show());
		Assert.Empty(Host.Errors);

		Play.ToStartPage(data);
		Assert.Equal(coins, PlayerData.Coins);
		// The reboot keeps both the prize coins and the mission's best score.
		Assert.Equal(score, WorldConfiguration.worlds[2].missions[0].bestscore);
		// After the restart the minigame's icon shows its own record, not one of the Garden's.
		Play.ToWorlds(1.5f);
		// This profile never saw the welcome tutorial, so NEXT and CLOSE dismiss it first.
		Play.Tap("NEXT");
		Host.Run(1.5f);
		Play.Tap("CLOSE");
		Host.Run(1);
		// Two right arrows reach the minigame world, index 2.
		for (int i = 0; i < 2; i++)
		{
			Play.Tap("arrowRightBtn");
			Host.Run(2);
		}
		Assert.Contains("text bestScore: " + score, GameHost.Show());
	}
}
