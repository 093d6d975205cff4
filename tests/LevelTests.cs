using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Playing a level: choosing it, throwing, kills, breakables, innocents, enemy attacks, scrolls, the bonus and boss
// missions, pause, restart, quit, the end pages and lives.
public class LevelTests
{
	/// <summary>
	/// Every saved key below is prefixed with this player id.
	/// </summary>
	static string Pid { get { return GooglePlayConnection.StandInPlayerId; } }
	static GameObject Front { get { return UIManager.Instance.FrontPopup; } }
	static bool Paused { get { return TimeManager.Instance.TimeSource.IsPaused; } }

	// Boots with the tutorials already seen (and the given saved values) and reaches the start page.
	static void ToStartPage(params (string key, int value)[] saved)
	{
		(string, int)[] seen = { ("tut_firstbreackables", 0), ("tut_firstwindows", 0), ("tut_firstreward", 0) };
		Play.ToStartPage(Play.Saved(seen.Concat(saved).ToArray()));
	}

	static void ToWorldsPage(params (string key, int value)[] saved)
	{
		ToStartPage(saved);
		Play.ToWorlds();
		// Two seconds let the worlds page settle after entering.
		Play.Tap("tapToEnterBtn");
		Host.Run(2);
	}

	static GameManager Mission(int world, int mission, params (string key, int value)[] saved)
	{
		ToStartPage(saved);
		return Play.Mission(world, mission);
	}

	// The mission icon numbered so (the icons all share one name, so they are tapped by position).
	static GameObject MissionIcon(int number)
	{
		foreach (GameObject go in Host.Objects)
		{
			uiMissionIco icon = go.GetComponent<uiMissionIco>();
			// Only the visible icons count; the lookup goes by the number shown.
			if (icon != null && go.activeInHierarchy && icon.worldIdTxt.text == number.ToString()) return go;
		}
		return null;
	}

	// Waits until the player can throw (the camera stands at a step) and the named object is there (an enemy: standing
	// at a waypoint), then swipes at it.
	static void ThrowAt(string name, float seconds = 20)
	{
		Play.Until(() =>
		{
			if (!Camera.main.GetComponent<ShurikenInputController>().InputEnabled) return false;
			GameObject go = GameObject.Find(name);
			// A name with a slash that Find does not resolve still counts as ready, leaving Throw
			// to resolve it; an enemy is ready only when stopped.
			return go == null ? name.Contains("/") : go.GetComponent<EnemyController>() == null || go.GetComponent<EnemyController>().State == EnemyController.Stopped;
		}, seconds, name + " in reach");
		// Throw returns false when the swipe hits nothing.
		Assert.True(GameHost.Throw(name));
	}

	// In a windows mission: throws at the standing windows' targets the filter picks until the flyer shows; returns the
	// game clock and the mission timer at the last throw.
	static (float, float) ThrowAtStanding(GameManager game, Func<GameObject, bool> target, string flyer)
	{
		float at = 0, timer = 0;
		Play.Until(() =>
		{
			if (GameObject.Find(flyer) != null) return true;
			if (!Camera.main.GetComponent<ShurikenInputController>().InputEnabled) return false;
			foreach (GameObject go in Host.Objects)
				if (go.activeInHierarchy && target(go) && go.GetComponent<FSM_>().State == EnemyController.Stopped)
				{
					// Clock and mission timer are read just before the throw, so the caller can
					// subtract the time that passed.
					at = TimeManager.GetTime;
					timer = game.GameplayTime;
					GameHost.Throw(go.name);
					// Half a second lets the hit land before the next scan; the break restarts the
					// scan.
					Host.Run(0.5f);
					break;
				}
			return false;
		}, 30, flyer);
		return (at, timer);
	}

	// Plays the level as a careful player: at each stop throws at the enemy weapons in flight, the standing ninjas and
	// the unbroken breakables ahead, until the game is over.
	static void PlayClean(GameManager game)
	{
		Play.Until(() =>
		{
			if (game.GameOverType != GameManager.GameOverTypes.None) return true;
			if (!Camera.main.GetComponent<ShurikenInputController>().InputEnabled) return false;
			float z = Camera.main.transform.position.z;
			// Weapons in flight come first so they are shot before they hit; breakables count only
			// within 7 units ahead of the camera.
			GameObject target = game.EnemyBombLaunched.Concat(game.EnemyShurikenLaunched).FirstOrDefault() ?? Host.Objects.FirstOrDefault(go => go.activeInHierarchy
				&& (go.GetComponent<EnemyController>() != null && go.GetComponent<EnemyController>().State == EnemyController.Stopped
					|| go.GetComponent<Breackable>() != null && !go.GetComponent<Breackable>().IsBroken() && go.transform.position.z - z < 7 && go.transform.position.z > z));
			if (target != null)
			{
				GameHost.Throw(target.name);
				Host.Run(0.3f);
			}
			return false;
		}, 300, "the level played through");
	}

	static string Text(GameObject root, string path)
	{
		return root.transform.FindChild(path).GetComponent<UITextField>().text;
	}

	[Fact]
	public void ALockedMissionDoesNotStartAndAnOpenOneStartsWithoutCostingALife()
	{
		ToWorldsPage();
		// Icon 2 is locked, so two seconds later the page has not changed.
		GameHost.TapAt(MissionIcon(2).transform.position);
		Host.Run(2);
		Assert.Equal(GameInterface.WorldsPage, Play.State);

		GameHost.TapAt(MissionIcon(1).transform.position);
		Play.UntilState(GameInterface.IngamePage, 10);
		Assert.Equal("Level_1_1", Application.loadedLevelName);
		// Icon 1 is mission index 0 of world 0, loaded as Level_1_1.
		Assert.Equal(0, PlayerPrefs.GetInt(Pid + "ctMission", -1));
		Play.Until(() => Play.Manager.GameState == GameManager.GameStates.Playing, 10, "gameplay");
		// Starting a mission spends no life: still 3.
		Assert.Equal(3, PlayerData.Lifes);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithNoLivesTheMissionAsksForAVideoThatGivesALife()
	{
		// With no lives, the tap opens the no-lives popup instead of the mission.
		ToWorldsPage(("lifes", 0));
		GameHost.TapAt(MissionIcon(1).transform.position);
		Host.Run(1);
		Assert.Equal("PopupNoLivesLeft(Clone)", Front.name);
		Assert.Equal(GameInterface.WorldsPage, Play.State);

		Play.Tap("FreeLifeButton");
		Host.Run(1);
		// The video grants one life, saved at once and shown on the page.
		Assert.Equal(1, PlayerData.Lifes);
		Assert.Equal(1, PlayerPrefs.GetInt(Pid + "lifes"));
		Assert.Null(Front);
		Assert.Contains("text lifesTxt: 1", GameHost.Show());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ThrownShurikenKillsANinjaForScoreAndKillsInARowMultiplyItUntilAMiss()
	{
		GameManager game = Mission(0, 1);
		Play.Until(() => GameHost.Show().Contains("enemy NINJA_BLUE_0 (standing)"), 20, "the ninja listed standing");
		ThrowAt("NINJA_BLUE_0");
		// A blue ninja is worth 2 at combo x1.
		Play.Until(() => game.LevelScore == 2, 5, "blue ninja's score");
		Assert.Equal(1, game.EnemyKilled);
		Assert.Contains("text scoreValue: 2", GameHost.Show());
		Assert.DoesNotContain("NINJA_BLUE_0", GameHost.Show());

		// Wave 2's blue ninja (the same pooled one) at combo x2.
		Play.Until(() => game.EnemyKilled == 1 && GameObject.Find("NINJA_BLUE_0") == null, 10, "first ninja gone");
		ThrowAt("NINJA_BLUE_0", 40);
		// Second kill at x2: 2 + 2 × 2 = 6.
		Play.Until(() => game.LevelScore == 2 + 2 * 2, 5, "second ninja's score at x2");
		Assert.Contains("text comboValue: COMBO: x2", GameHost.Show());
		// The first stop's lantern, left unbroken behind the camera, is no longer listed.
		Assert.Contains("breakable Lantern_2", GameHost.Show());
		Assert.DoesNotContain("Lantern_1", GameHost.Show());

		// A stroke that starts outside the bottom throw area throws nothing, nor does a touch in it that ends without moving.
		GameHost.Swipe(new Vector2(480, 400), new Vector2(480, 630));
		GameHost.TapAt(new Vector3(0, -2.8f, 0));
		// Neither stroke threw, so the count stays at the two kills' shurikens.
		Assert.Equal(2, game.ShurikenLaunchedCount);

		// A shuriken into the sky breaks the combo.
		GameHost.Swipe(new Vector2(480, 40), new Vector2(480, 630));
		Play.Until(() => !GameHost.Show().Contains("COMBO: x"), 5, "combo reset");
		// The sky throw is counted even though it hit nothing.
		Assert.Equal(3, game.ShurikenLaunchedCount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BrokenLanternDropsACoinThatIsCollected()
	{
		GameManager game = Mission(0, 1);
		ThrowAt("Lantern_1/fx");
		Play.Until(() => game.BreakableDone == 1, 2, "lantern broken");
		Assert.Contains("text Amount: 1", GameHost.Show());
		Play.Until(() => game.BonusMoneyCollected == 1, 3, "coin collected");
		Assert.Equal("Bonus!", Text(GameObject.Find("CoinFlyer(Clone)"), "txt"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HittingAnInnocentCostsALifeThatAnEnergyVaseGivesBack()
	{
		GameManager game = Mission(0, 1);
		Health player = Camera.main.GetComponent<Health>();
		Play.Until(() => GameHost.Show().Contains("innocent GEISHA_0 (standing)"), 20, "the geisha listed standing");
		ThrowAt("GEISHA_0");
		Play.Until(() => player.Lifes == 2, 2, "a life lost");
		Assert.Contains("hearts: on on off, shields: 0", GameHost.Show());
		Play.Until(() => game.InnocentsHitsCount == 1, 5, "innocent counted");
		Assert.NotNull(GameObject.Find("InnocentHitFlyer(Clone)"));
		// An innocent hit scores nothing.
		Assert.Equal(0, game.LevelScore);

		ThrowAt("vase_1/fx");
		Play.Until(() => GameHost.Show().Contains("hearts: on on on"), 3, "the heart back on");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EnemyShurikenCostsALifeUnlessShotDownAndDeathFailsTheMission()
	{
		// Mission 17 is the boss mission, whose boss throws shurikens.
		GameManager game = Mission(0, 17);
		Health player = Camera.main.GetComponent<Health>();
		Play.Until(() => game.EnemyShurikenLaunched.Count > 0 && Camera.main.GetComponent<ShurikenInputController>().InputEnabled, 20, "a boss shuriken in flight");
		Assert.True(GameHost.Throw(game.EnemyShurikenLaunched[0].name));
		Play.Until(() => game.EnemyShurikenLaunched.Count == 0, 3, "the shuriken gone");
		// Shooting a shuriken down counts as a weapon hit and costs no life.
		Assert.Equal(1, game.EnemyWeaponsHitCount);
		Assert.Equal(3, player.Lifes);

		Play.Until(() => player.Lifes == 2, 10, "the next shuriken hits");
		Play.Until(() => game.GameOverType == GameManager.GameOverTypes.Energy, 30, "death");
		// Dying fails the mission and costs a saved life: 3 to 2.
		Assert.Equal(2, PlayerData.Lifes);
		Assert.Equal(2, PlayerPrefs.GetInt(Pid + "lifes"));
		Play.UntilState(GameInterface.NegRewardPage, 10);
		Host.Run(1);
		Assert.Contains("text lifesTxt: 2", GameHost.Show());
		Play.Tap("BackBtn");
		Play.UntilState(GameInterface.WorldsPage, 5);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RedNinjasBombIsShotDownBeforeItHits()
	{
		GameManager game = Mission(0, 1);
		Play.Until(() => game.EnemyBombLaunched.Count > 0, 60, "a bomb thrown at the player");
		int lifes = Camera.main.GetComponent<Health>().Lifes;
		Assert.Contains("weapon " + game.EnemyBombLaunched[0].name, GameHost.Show());
		Assert.True(GameHost.Throw(game.EnemyBombLaunched[0].name));
		Play.Until(() => game.EnemyBombLaunched.Count == 0, 3, "the bomb gone");
		Assert.Equal(1, game.EnemyWeaponsHitCount);
		Assert.Equal(lifes, Camera.main.GetComponent<Health>().Lifes);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShieldsScrollSpendsItselfAndTakesTheNextHitForALife()
	{
		// The shields scroll is owned, equipped and held once.
		GameManager game = Mission(0, 17, ("scroll_shields_owned", 1), ("scroll_shields_equipped", 1), ("scroll_shields_quantity", 1));
		Health player = Camera.main.GetComponent<Health>();
		Play.Until(() => game.EnemyShurikenLaunched.Count > 0, 20, "a boss shuriken in flight");
		Assert.DoesNotContain("button btn (disabled)", GameHost.Show());
		Play.Tap("specialWeapon/btn");
		// Using it gives 3 shields, and the last one spent clears the quantity and ownership.
		Assert.Equal(3, player.Shields);
		Assert.Equal(0, PlayerPrefs.GetInt(Pid + "scroll_shields_quantity"));
		Assert.Equal(0, PlayerPrefs.GetInt(Pid + "scroll_shields_owned"));

		Play.Until(() => player.Shields == 2, 3, "a shield taken");
		// The shield took the hit, so no life went.
		Assert.Equal(3, player.Lifes);
		Assert.Contains("hearts: on on on, shields: 2", GameHost.Show());
		Play.Until(() => player.Shields == 0, 6, "shields over");
		Assert.Contains("button btn (disabled)", GameHost.Show());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BreakablesBonusEndsOnItsTimerAndAllBrokenIsPerfect()
	{
		// The unlock key opens bonus mission 2, which runs on a 10 s timer.
		GameManager game = Mission(0, 2, ("w_0_m_2_lock", 0));
		Assert.Equal(10f, game.GameplayTime, 0.5f);
		foreach (string breakable in new[] { "Lantern_1", "Lantern_2", "vase_1", "vase_2" })
		{
			int done = game.BreakableDone;
			ThrowAt(breakable + "/fx");
			Play.Until(() => game.BreakableDone == done + 1, 2, breakable + " broken");
		}
		Play.Until(() => game.GameOverType == GameManager.GameOverTypes.Timeout, 10, "time up");
		Play.Until(() => GameObject.Find("LevelCompletedFlyer(Clone)") != null, 2, "end flyer");
		Assert.Equal("Perfect!", Text(GameObject.Find("LevelCompletedFlyer(Clone)"), "txt"));

		Play.UntilState(GameInterface.RewardPage, 10);
		Host.Run(1);
		// The coins and the saved cheathere value must agree: 58.
		Assert.Equal(3 + 50 + 5, PlayerData.Coins);
		Assert.Equal(3 + 50 + 5, PlayerPrefs.GetInt(Pid + "cheathere"));
		Assert.True(WorldConfiguration.worlds[0].missions[2].passed);

		// Played today, it is locked until 21:00: its icon shows the countdown instead of starting.
		Play.Tap("BackBtn");
		Play.UntilState(GameInterface.WorldsPage, 5);
		Play.Tap("tapToEnterBtn");
		Host.Run(2);
		// Icon 3 is mission index 2, the bonus just played.
		GameObject icon = MissionIcon(3);
		GameHost.TapAt(icon.transform.position);
		Host.Run(1);
		Assert.Equal(GameInterface.WorldsPage, Play.State);
		UITextField countdown = icon.GetComponent<uiMissionIco>().bonusLockedByDateTxt;
		Assert.True(countdown.gameObject.activeInHierarchy);
		Assert.Equal(WorldConfiguration.GetLockedForDateString(), countdown.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WindowsBonusKillAddsSecondsAndAnInnocentHitTakesSecondsNotALife()
	{
		GameManager game = Mission(0, 5);
		(float at, float timer) = ThrowAtStanding(game, go => go.GetComponent<EnemyController>() != null, "TimeBonusForEnemyDeadFlyer(Clone)");
		// A kill adds 2 s, for example timer 8 at the throw, 0.6 s later: 8 - 0.6 + 2 = 9.4.
		Assert.Equal(timer - (TimeManager.GetTime - at) + 2, game.GameplayTime, 0.1f);

		(at, timer) = ThrowAtStanding(game, go => go.GetComponent<GeishaController>() != null, "TimePenaltyFlyer(Clone)");
		// An innocent costs 15 s, never below 0: timer 9, 1 s later gives max(0, 9 - 1 - 15) = 0.
		Assert.Equal(Math.Max(0, timer - (TimeManager.GetTime - at) - 15), game.GameplayTime, 0.1f);
		Assert.Equal(3, Camera.main.GetComponent<Health>().Lifes);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BossTakesHitsAndItsDeathEndsOnTheBossRewardPage()
	{
		Mission(0, 17);
		Play.Until(() => GameObject.Find("NINJA_BOSS_0") != null && Camera.main.GetComponent<ShurikenInputController>().InputEnabled, 20, "the boss fight");
		Health boss = GameObject.Find("NINJA_BOSS_0").GetComponent<Health>();
		Assert.Equal(4, boss.HitsCount);
		// Throws at most once per poll, and only while the boss is there and input is on; the
		// second of running lets the hit count.
		Func<Func<bool>, bool> throwUntil = done =>
		{
			if (!done() && Camera.main.GetComponent<ShurikenInputController>().InputEnabled && GameObject.Find("NINJA_BOSS_0") != null)
			{
				GameHost.Throw("NINJA_BOSS_0");
				Host.Run(1);
			}
			return done();
		};
		// A shuriken takes 2 of the boss's 4 hits.
		Play.Until(() => throwUntil(() => boss.HitsCount < 4), 10, "boss hit");
		Assert.Equal(2, boss.HitsCount);
		Play.Until(() => throwUntil(() => boss.Dead), 10, "boss dead");

		Play.UntilState(GameInterface.RewardPage, 20);
		Host.Run(1);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(RewardBossPageController)));
		Assert.Equal(100, PlayerData.Coins);
		Assert.Equal(1, PlayerPrefs.GetInt(Pid + "w_0_m_17_pass"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PauseButtonStopsTheClockUntilResume()
	{
		Mission(0, 1);
		Play.Until(() => GameHost.Show().Contains("text Go: Go!"), 5, "Go");
		Host.Run(1.5f);
		Play.Tap("pauseBtn");
		Host.Run(1);
		Assert.Equal("PopupPause(Clone)", Front.name);
		Assert.True(Paused);
		float clock = TimeManager.GetTime;
		Host.Run(2);
		// The paused clock does not move at all.
		Assert.Equal(clock, TimeManager.GetTime);

		Play.Tap("resumeBtn");
		Host.Run(1);
		Assert.Null(Front);
		Assert.False(Paused);
		Assert.True(TimeManager.GetTime > clock);
		// The Ready flyer that had hidden itself stays hidden.
		Assert.DoesNotContain("text Ready", GameHost.Show());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HowToPlayOverThePausedGameTakesItsTapsAndReturnsToSettings()
	{
		Mission(0, 1);
		Play.Tap("pauseBtn");
		Host.Run(1);
		Play.Tap("settingsBtn");
		Host.Run(1);
		Play.Tap("helpBtn");
		Host.Run(0.5f);
		Assert.True(Play.Interface.IsTutorialActive());
		for (int lesson = 0; lesson < 9; lesson++)
		{
			Host.Run(1.1f);
			Play.Tap(lesson < 8 ? "Lesson" + lesson + "/NEXT" : "Lesson8/EXIT");
		}
		Host.Run(1);
		Assert.False(Play.Interface.IsTutorialActive());
		Assert.Equal("PopupSettings(Clone)", Front.name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RestartSpendsALifeAndReplaysAndIsRefusedAtTheLastLife()
	{
		// Starting from 2 lives, one restart leaves the last life, at which restart is refused.
		GameManager game = Mission(0, 1, ("lifes", 2));
		Play.Tap("pauseBtn");
		Play.Tap("restartBtn");
		Assert.Equal("PopupRestartConfirm(Clone)", Front.name);
		Play.Tap("yesBtn");
		Play.UntilState(GameInterface.Loading, 5);
		Assert.Equal(1, PlayerData.Lifes);
		Assert.Equal(1, PlayerPrefs.GetInt(Pid + "lifes"));
		Play.Until(() => Play.State == GameInterface.IngamePage && game.GameState == GameManager.GameStates.Playing, 20, "replaying");
		Assert.False(Paused);

		Play.Tap("pauseBtn");
		Assert.Contains("button restartBtn (disabled)", GameHost.Show());
		Play.Tap("restartBtn");
		// The disabled restart leaves the pause popup on top.
		Assert.Equal("PopupPause(Clone)", Front.name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void QuittingCostsALifeThatComesBackAfterTheRechargeTime()
	{
		Mission(0, 1);
		Play.Tap("pauseBtn");
		Play.Tap("quitBtn");
		Assert.Equal("PopupQuitConfirmStandardLevel(Clone)", Front.name);
		Play.Tap("yesBtn");
		Play.UntilState(GameInterface.WorldsPage, 10);
		Host.Run(2);
		// Quitting a standard mission costs a life at once.
		Assert.Equal(2, PlayerData.Lifes);
		Assert.Equal(2, PlayerPrefs.GetInt(Pid + "lifes"));
		Assert.Contains("text lifesTxt: 2", GameHost.Show());

		// Five seconds short of the recharge time the life is still missing; the last five seconds
		// bring it back.
		Host.Run(PlayerData.RECHARGE_LIFE_TIME - 5, 0.5f);
		Assert.Equal(2, PlayerData.Lifes);
		Host.Run(5, 0.5f);
		Assert.Equal(3, PlayerData.Lifes);
		Assert.Contains("text lifesTxt: 3", GameHost.Show());

		// Quitting a bonus mission costs no life: it only counts as played today.
		Play.Mission(0, 2);
		Play.Tap("pauseBtn");
		Play.Tap("quitBtn");
		Assert.Equal("PopupQuitConfirmBonusLevel(Clone)", Front.name);
		Play.Tap("yesBtn");
		Play.UntilState(GameInterface.WorldsPage, 10);
		Assert.Equal(3, PlayerData.Lifes);
		// The quit bonus still counts as played, so it stays locked for the day.
		Assert.True(WorldConfiguration.Instance.IsMissionLockedForDate(0, 2));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CompletedLevelGivesStarsAndCoinsAndKeepsTheBestScore()
	{
		// The last Garden mission asks the most: 35 kills and 15 breakables.
		GameManager game = Mission(0, 16);
		PlayClean(game);
		Assert.Equal(GameManager.GameOverTypes.Finished, game.GameOverType);
		Assert.Equal((36, 15), (game.EnemyKilled, game.BreakableDone));
		// The best score is the level score plus the three star scores, as saved below.
		int best = game.LevelScore + game.GetStarScore(1) + game.GetStarScore(2) + game.GetStarScore(3);
		Play.UntilState(GameInterface.RewardPage, 10);
		// Skip at once still writes the longest combo.
		Play.Tap("SkipBtn");
		Host.Run(1);
		Assert.Equal(game.MaxComboReached.ToString(), UnityEngine.Object.FindObjectOfType<RewardPageController>().longestComboTextField.text);
		Assert.Equal(3, PlayerPrefs.GetInt(Pid + "w_0_m_16_stars"));
		// The saved coins come only from the bonus money this run collected.
		Assert.Equal(game.BonusMoneyCollected, PlayerPrefs.GetInt(Pid + "cheathere"));
		Assert.Equal(best, PlayerPrefs.GetInt(Pid + "w_0_m_16_bscore"));
		// Three stars on mission 16 unlock mission 17.
		Assert.Equal(0, PlayerPrefs.GetInt(Pid + "w_0_m_17_lock"));

		// A second run where nothing is thrown: the enemies' shurikens and bomb kill the player, the mission fails and a
		// life is lost; the best score is kept.
		Play.Mission(0, 16);
		// Nothing is thrown; the run gets 120 s to end.
		Play.Until(() => game.GameOverType != GameManager.GameOverTypes.None, 120, "the run ends");
		Assert.Equal(GameManager.GameOverTypes.Energy, game.GameOverType);
		Play.UntilState(GameInterface.NegRewardPage, 10);
		Host.Run(1);
		Assert.Equal(2, PlayerPrefs.GetInt(Pid + "lifes"));
		Assert.Contains("text lifesTxt: 2", GameHost.Show());
		// The failed run leaves the earlier best score in place.
		Assert.Equal(best, PlayerPrefs.GetInt(Pid + "w_0_m_16_bscore"));
		Assert.Empty(Host.Errors);
	}
}
