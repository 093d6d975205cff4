using UnityEngine;

// The game's leaderboard on Play Games, for the signed-in player.
public class LeaderboardsManager : SA_Singleton<LeaderboardsManager>
{
	public const string LEADERBOARD_NAME = "leaderboard_total_score";

	// The service needs no set-up: the board belongs to whoever is signed in.
	public void Init()
	{
	}

	public void ShowLeaderBoard(string leaderboardName)
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlayManager.instance.ShowLeaderBoard(leaderboardName);
		}
	}

	public void SubmitScore(string leaderboardName, int score)
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlayManager.instance.SubmitScore(leaderboardName, score);
		}
	}
}
