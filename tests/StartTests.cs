/*
 * Covers starting the game. One test walks a single boot from the intro through the preloader and
 * start page into the first mission. The other runs Program.Main twice, each run ending on "quit"
 * from console input, and expects the engine's random to give different draws afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootShowsIntroPreloaderAndStartPageAndPlayReachesTheFirstMission()
	{
		Play.Boot();
		// One frame is enough to reach the intro state, before the preloader takes over.
		Host.Step(GameHost.FrameTime);
		Assert.Equal(GameInterface.Intro, Play.State);
		Play.UntilState(GameInterface.Preload, 10);
		Play.UntilState(GameInterface.StartPage, 10);
		Host.Run(1);
		Assert.Contains("button PlayBtn", GameHost.Show());

		Play.ToWorlds(2);
		Play.Tap("NEXT"); // the welcome tutorial
		Host.Run(1);
		Play.Tap("CLOSE");
		Host.Run(1);
		Play.Tap("tapToEnterBtn");
		Host.Run(2);
		Play.Tap("uiMission(Clone)");
		Play.UntilState(GameInterface.IngamePage, 10);
		Assert.Equal("Level_1_1", Application.loadedLevelName);
		Assert.Contains("button pauseBtn", GameHost.Show());
		Assert.Empty(Host.Errors);
	}

	// The start seeds the engine's random from the clock (the tests' boots keep a fixed seed).
	[Fact]
	public void EachStartDrawsItsOwnRandomSequence()
	{
		int[] draws = new int[2];
		for (int i = 0; i < 2; i++)
		{
			// Each run gets "quit" as console input and a fresh temp data folder, so the second
			// run does not load the first run's save.
			Console.SetIn(new StringReader("quit\n"));
			Program.Main(new[] { "--data", Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid()) });
			draws[i] = UnityEngine.Random.Range(0, int.MaxValue);
		}
		Assert.NotEqual(draws[0], draws[1]);
	}
}
