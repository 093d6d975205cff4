using System;
using System.IO;
using UnityEngine;
using Xunit;

// Drives the game the way a player does, through the example's host.
public static class Play
{
	public static GameInterface Interface { get { return GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>(); } }
	public static GameManager Manager { get { return GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>(); } }
	public static int State { get { return Interface.State; } }

	// Boots with a fresh data folder (or the given one, to keep a previous run's data).
	public static string Boot(string dataPath = null)
	{
		dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
		GameManager.GameStarted = false; // statics the previous boot in this process left set
		Scroller.ScrollersInputEnabled = true;
		GameHost.Boot(dataPath);
		return dataPath;
	}

	// Runs frames until the condition holds, for at most the given simulated seconds.
	public static void Until(Func<bool> done, float seconds, string what)
	{
		for (float t = 0; t < seconds && !done(); t += GameHost.FrameTime) Host.Step(GameHost.FrameTime);
		Assert.True(done(), "not reached: " + what);
	}

	public static void UntilState(int state, float seconds = 15)
	{
		Until(() => State == state, seconds, "interface state " + state + " (now " + State + ")");
	}

	public static void Tap(string button)
	{
		Assert.True(GameHost.Tap(button), "no button " + button);
	}

	// Starts the mission the way the worlds page does and runs until its gameplay starts.
	public static GameManager Mission(int world, int mission)
	{
		Until(() => GameManager.GameStarted, 100, "game started");
		WorldConfiguration.CurrentWorldId = world;
		WorldConfiguration.CurrentMissionId = mission;
		Interface.StartMission();
		GameManager gameManager = Manager;
		Until(() => gameManager.GameState == GameManager.GameStates.Playing, 100, "gameplay");
		return gameManager;
	}

	// A fresh data folder holding saved data: the signed-in player's values (keys after the player id, in order, the
	// welcome and swipe tutorials already seen first) and the minigame offer already over.
	public static string Saved(params (string key, int value)[] saved)
	{
		Host.Reset();
		Host.DataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
		string pid = GooglePlayConnection.StandInPlayerId;
		PlayerPrefs.SetInt(pid + "tut_welcome", 1);
		PlayerPrefs.SetInt(pid + "tut_swipe", 1);
		PlayerPrefs.SetInt("minigame_played", 5);
		foreach ((string key, int value) in saved)
			PlayerPrefs.SetInt(pid + key, value);
		PlayerPrefs.Save();
		return Host.DataPath;
	}

	// Plays from the start page to the worlds page and lets it settle for the given seconds.
	public static void ToWorlds(float settle = 0)
	{
		Tap("PlayBtn");
		UntilState(GameInterface.WorldsPage, 5);
		Host.Run(settle);
	}

	// Boots and reaches the start page.
	public static string ToStartPage(string dataPath = null)
	{
		dataPath = Boot(dataPath);
		UntilState(GameInterface.StartPage, 20);
		Host.Run(1);
		return dataPath;
	}
}
