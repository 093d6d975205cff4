// The start: boots the game the way Unity's player would (scene `startup`), then runs frames of simulated time
// and reads one command a line from standard input (see GameHost). Option: --data <folder> sets the data folder
// (PlayerPrefs, saved games, stand-in settings), so a run can start clean. Random is seeded from the clock.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = null;
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--data") data = args[i + 1];
		GameHost.Boot(data, Environment.TickCount);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			if (!GameHost.Execute(line, Console.Out)) break;
		PlayerPrefs.Save();
		return 0;
	}
}
