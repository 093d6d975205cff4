using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	static int State { get { return GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>().State; } }

	// Runs frames until the interface reaches the state, for at most the given simulated seconds.
	static void RunUntil(int state, float seconds)
	{
		for (float t = 0; t < seconds && State != state; t += GameHost.FrameTime) Host.Step(GameHost.FrameTime);
		Assert.Equal(state, State);
	}

	[Fact]
	public void BootShowsIntroPreloaderAndStartPageAndPlayOpensTheWorlds()
	{
		GameHost.Boot(Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid()));
		Host.Step(GameHost.FrameTime);
		Assert.Equal(GameInterface.Intro, State);
		RunUntil(GameInterface.Preload, 10);
		RunUntil(GameInterface.StartPage, 10);
		Host.Run(1);
		Assert.Contains("button PlayBtn", GameHost.Show());

		Assert.True(GameHost.Tap("PlayBtn"));
		RunUntil(GameInterface.WorldsPage, 5);
		Assert.Empty(Host.Errors);
	}
}
