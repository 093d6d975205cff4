using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootShowsIntroPreloaderAndStartPageAndPlayOpensTheWorlds()
	{
		Play.Boot();
		Host.Step(GameHost.FrameTime);
		Assert.Equal(GameInterface.Intro, Play.State);
		Play.UntilState(GameInterface.Preload, 10);
		Play.UntilState(GameInterface.StartPage, 10);
		Host.Run(1);
		Assert.Contains("button PlayBtn", GameHost.Show());

		Play.Tap("PlayBtn");
		Play.UntilState(GameInterface.WorldsPage, 5);
		Assert.Empty(Host.Errors);
	}
}
