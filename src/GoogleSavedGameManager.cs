using UnityEngine;
using ANMiniJSON;

// Keeps the player's progress in a Play Games saved-game snapshot. A snapshot loaded from the cloud
// goes to GameManager.AnalyzeGameSaved, which offers the choice when it differs from local progress.
public class GoogleSavedGameManager : SA_Singleton<GoogleSavedGameManager>
{
	private const string SNAPSHOT_NAME = "progress";

	private bool isReady = false;

	// True once the cloud copy has been checked, or at once offline.
	public bool IsReady { get { return isReady; } }

	public void Init()
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlaySavedGamesManager.instance.LoadSnapshot(SNAPSHOT_NAME, OnSnapshotLoaded);
		}
		else
		{
			isReady = true;
		}
	}

	public void SaveGame()
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlaySavedGamesManager.instance.CreateNewSnapshot(SNAPSHOT_NAME, Json.Serialize(PlayerData.GetGameProgress()));
		}
	}

	public void ShowSavedGamesUI(string title, int maxCount)
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlaySavedGamesManager.instance.ShowSavedGamesUI(title, maxCount, OnSnapshotLoaded);
		}
	}

	// data is null when there is no snapshot yet.
	private void OnSnapshotLoaded(string data)
	{
		if (data != null)
		{
			GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>().AnalyzeGameSaved(data);
		}
		isReady = true;
	}
}
