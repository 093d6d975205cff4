// Stands in for the "Android Native" plugin: SA_Singleton, the Play Games connection, achievements,
// leaderboards and saved games (kept per player in files under the data folder), the share intent and
// the native +1 button. Sign-in always succeeds as a stand-in player whose id is a setting. What the device
// would show outside the game (the Play Games screens, the share sheet) is one line on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	// The one in the scene, else a new one on its own object that outlives scene loads.
	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if (_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	public static T Instance { get { return instance; } }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	// Setting: the id the stand-in player signs in with (environment variable STANDIN_PLAYER_ID).
	public static string StandInPlayerId { get; set; } = Environment.GetEnvironmentVariable("STANDIN_PLAYER_ID") ?? "standin_player";

	public bool IsConnected { get; private set; }
	// Null while nobody is signed in.
	public string PlayerId { get; private set; }

	public event Action<bool> ActionConnectionStateChanged;

	public void Connect()
	{
		IsConnected = true;
		PlayerId = StandInPlayerId;
		if (ActionConnectionStateChanged != null) ActionConnectionStateChanged(true);
	}

	public void Disconnect()
	{
		IsConnected = false;
		PlayerId = null;
		if (ActionConnectionStateChanged != null) ActionConnectionStateChanged(false);
	}

	// The signed-in player's folder of service state.
	internal static string PlayerFolder()
	{
		string folder = Path.Combine(Application.persistentDataPath, "PlayGames", instance.PlayerId);
		Directory.CreateDirectory(folder);
		return folder;
	}
}

// Achievements and leaderboards of the signed-in player.
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public void UnlockAchievement(string achievementId)
	{
		if (!IsAchievementUnlocked(achievementId))
			File.AppendAllLines(AchievementsFile(), new[] { achievementId });
	}

	public bool IsAchievementUnlocked(string achievementId)
	{
		return UnlockedAchievements().Contains(achievementId);
	}

	public void ShowAchievementsUI()
	{
		Console.WriteLine("Play Games stand-in: achievements unlocked: " + string.Join(", ", UnlockedAchievements()));
	}

	// A board keeps the player's best score.
	public void SubmitScore(string leaderboardId, long score)
	{
		if (score > GetScore(leaderboardId))
			File.WriteAllText(ScoreFile(leaderboardId), score.ToString());
	}

	public long GetScore(string leaderboardId)
	{
		string file = ScoreFile(leaderboardId);
		return File.Exists(file) ? long.Parse(File.ReadAllText(file)) : 0;
	}

	public void ShowLeaderBoard(string leaderboardId)
	{
		Console.WriteLine("Play Games stand-in: leaderboard " + leaderboardId + ": best score " + GetScore(leaderboardId));
	}

	private static string[] UnlockedAchievements()
	{
		string file = AchievementsFile();
		return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
	}

	private static string AchievementsFile()
	{
		return Path.Combine(GooglePlayConnection.PlayerFolder(), "achievements.txt");
	}

	private static string ScoreFile(string leaderboardId)
	{
		return Path.Combine(GooglePlayConnection.PlayerFolder(), "leaderboard_" + leaderboardId + ".txt");
	}
}

// Saved-game snapshots of the signed-in player, one file each. Answers come at once.
public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
	public void CreateNewSnapshot(string name, string data)
	{
		File.WriteAllText(SnapshotFile(name), data);
	}

	// Answers null when there is no such snapshot.
	public void LoadSnapshot(string name, Action<string> onLoaded)
	{
		string file = SnapshotFile(name);
		onLoaded(File.Exists(file) ? File.ReadAllText(file) : null);
	}

	// The player picks the newest of the listed snapshots; null when there is none.
	public void ShowSavedGamesUI(string title, int maxNumberOfSavedGames, Action<string> onPicked)
	{
		string newest = new DirectoryInfo(GooglePlayConnection.PlayerFolder()).GetFiles("snapshot_*.json")
			.OrderByDescending(f => f.LastWriteTimeUtc).Take(maxNumberOfSavedGames).Select(f => f.FullName).FirstOrDefault();
		Console.WriteLine("Play Games stand-in: " + title + ": " + (newest ?? "no saved games"));
		onPicked(newest != null ? File.ReadAllText(newest) : null);
	}

	private static string SnapshotFile(string name)
	{
		return Path.Combine(GooglePlayConnection.PlayerFolder(), "snapshot_" + name + ".json");
	}
}

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, Texture2D image, string packageNamePattern)
	{
		Console.WriteLine("Share stand-in: " + caption + ": " + message);
	}
}

public enum AN_PlusBtnSize { SIZE_STANDARD }

public enum AN_PlusBtnAnnotation { ANNOTATION_NONE }

// The native +1 button: shown on creation, it keeps its place and visibility. There is no screen to
// press it on: Press (the player's +1 on the last button created) raises ButtonClicked while it shows.
public class AN_PlusButton
{
	public static AN_PlusButton Last { get; private set; }
	public bool IsShowing { get; private set; }
	public int X { get; private set; }
	public int Y { get; private set; }

	public event Action ButtonClicked;

	public AN_PlusButton(string url, AN_PlusBtnSize size, AN_PlusBtnAnnotation annotation)
	{
		IsShowing = true;
		Last = this;
	}

	public void Press()
	{
		if (IsShowing && ButtonClicked != null) ButtonClicked();
	}

	public void Show() { IsShowing = true; }

	public void Hide() { IsShowing = false; }

	public void SetPosition(int x, int y)
	{
		X = x;
		Y = y;
	}
}
