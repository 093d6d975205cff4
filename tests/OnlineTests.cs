using System;
using System.IO;
using UnityEngine;
using Xunit;

// Play Games from the start page, and the ad banner a player sees in a mission.
public class OnlineTests
{
	static GameObject Front { get { return UIManager.Instance.FrontPopup; } }

	[Fact]
	public void PlayGamesPopupOpensBoardsAndLogsOutAndTheSignInButtonSignsBackIn()
	{
		Play.ToStartPage();
		Assert.NotNull(GameHost.FindButton("PlayGamesButton"));
		Assert.Null(GameHost.FindButton("GooglePlusButton"));
		Play.Tap("PlayGamesButton");
		Host.Run(0.5f);
		Assert.NotNull(Front.GetComponent<PopupGooglePlayGames>());

		// The stand-in service writes what its own screens would show on standard output.
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Play.Tap("Leaderboards");
			Host.Run(1.2f);
			Play.Tap("Achievements");
		}
		finally
		{
			Console.SetOut(stdout);
		}
		Assert.Contains("leaderboard " + LeaderboardsManager.LEADERBOARD_NAME, log.ToString());
		Assert.Contains("achievements unlocked", log.ToString());
		Assert.NotNull(Front.GetComponent<PopupGooglePlayGames>());

		Host.Run(1f);
		Play.Tap("Logout");
		Host.Run(0.5f);
		Assert.Null(Front);
		Assert.False(TimeManager.Instance.TimeSource.IsPaused);
		Assert.False(LoginManager.instance.IsPlayerConnected);
		Assert.Equal("guest", LoginManager.instance.PlayerId);
		Assert.Null(GameHost.FindButton("PlayGamesButton"));

		Play.Tap("GooglePlusButton");
		Host.Run(0.5f);
		Assert.Equal(GooglePlayConnection.StandInPlayerId, LoginManager.instance.PlayerId);
		Assert.NotNull(GameHost.FindButton("PlayGamesButton"));
		Assert.Null(GameHost.FindButton("GooglePlusButton"));
		Assert.Empty(Host.Errors);
	}

	// The top banner waits 30 s after the ads start and 150 s of game time since the last ad; when it shows in a
	// standard mission the HUD counters move to the row beside it.
	[Fact]
	public void TopBannerShowsInAStandardMissionOnlyAfterItsWaitAndMovesTheHudCounters()
	{
		Play.ToStartPage();
		Play.Mission(0, 1);
		Host.Run(0.5f);
		HudPageController hud = Play.Manager.hudPageController;
		Assert.False(AdsManager.Instance.IsBannerUpperCenterActive());
		Assert.True(hud.enemiesCounterGo.activeSelf);
		Assert.False(hud.enemiesCounterBannerGo.activeSelf);

		Play.ToStartPage();
		Host.Run(150f, 1f);
		Play.Mission(0, 1);
		Host.Run(0.5f);
		hud = Play.Manager.hudPageController;
		Assert.True(AdsManager.Instance.IsBannerUpperCenterActive());
		Assert.True(hud.enemiesCounterBannerGo.activeSelf);
		Assert.False(hud.enemiesCounterGo.activeSelf);
	}
}
