using UnityEngine;

// Signs the player in to Play Games. PlayerId prefixes every PlayerPrefs key of the player's data.
public class LoginManager : SA_Singleton<LoginManager>
{
	private const string GUEST = "guest";

	private string playerId = GUEST;
	private bool isReady = false;

	public string PlayerId { get { return playerId; } }

	// True once sign-in has answered, signed in or not, so the boot can load the player's data.
	public bool IsReady { get { return isReady; } }

	public bool IsPlayerConnected { get { return GooglePlayConnection.instance.IsConnected; } }

	public void Init()
	{
		GooglePlayConnection.instance.ActionConnectionStateChanged += OnConnectionStateChanged;
		GooglePlayConnection.instance.Connect();
	}

	// Signing in, out or as someone else changes the account: the data follows the new id.
	private void OnConnectionStateChanged(bool connected)
	{
		string newPlayerId = connected ? GooglePlayConnection.instance.PlayerId : GUEST;
		if (!newPlayerId.Equals(playerId))
		{
			bool fromGuest = playerId.Equals(GUEST);
			playerId = newPlayerId;

			// The guest's progress goes to a player who has none on this device yet.
			if (fromGuest && PlayerPrefs.HasKey(GUEST + "lpt") && !PlayerPrefs.HasKey(playerId + "lpt"))
			{
				PlayerData.SwitchFromGuest();
			}

			// Before the boot is ready it loads the data itself, under the id it finds here.
			if (isReady)
			{
				GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>().OnChangeAccount(playerId);
			}
		}
		isReady = true;
	}
}
