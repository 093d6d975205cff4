/*
 * Popup that lets the player choose between local and cloud saved progress, showing the two side
 * by side. The opener must fill localGame and cloudGame before PlayEnterAnim. PlayEnterAnim reads
 * the timestamp, coins, score, shurikens, stars, lifes and boss flags out of each dictionary
 * through PlayerData's extractors. Choosing local saves the current PlayerData under the player id
 * and then calls the saved-game manager's SaveGame. Choosing cloud loads cloudGame into
 * PlayerData, then calls SaveGame, then returns to the start page. Both choices remove the popup
 * and, when pausing is set, resume time until it is no longer paused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupGoogleSavedGames : MonoBehaviour 
{
	private GameInterface gameInterface;
	private GameManager gameManager;
	private AnimationUnpausable animationUnpausable;
	[System.NonSerialized]
	public bool pausing = false;
	/// <summary>
	/// Cloud progress as key/value text. It must be set before PlayEnterAnim, and OnCloudRelease
	/// also loads it into PlayerData.
	/// </summary>
	[System.NonSerialized]
	public Dictionary<string, string> cloudGame;
	/// <summary>
	/// Local progress as key/value text. It is only read for display.
	/// </summary>
	[System.NonSerialized]
	public Dictionary<string, string> localGame;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((TextMesh)(transform.FindChild("animationRoot/Title").gameObject.GetComponent(typeof(TextMesh)))).text = Translator.Instance.GetText("cloud_popup_title");
		((UITextField)(transform.FindChild("animationRoot/Text").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("cloud_popup_descr");
        ((UITextField)(transform.FindChild("animationRoot/TextWarning").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("cloud_popup_warning");

        ((UITextField)(transform.FindChild("animationRoot/CLOUD/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("cloud");
		((UITextField)(transform.FindChild("animationRoot/LOCAL/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("local");
		
		((UITextField)(transform.FindChild("animationRoot/CLOUD/CoinsTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("coins") + ":";
		((UITextField)(transform.FindChild("animationRoot/CLOUD/StarsTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("stars") + ":";
		((UITextField)(transform.FindChild("animationRoot/CLOUD/ShurikensTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("shurikens") + ":";
		((UITextField)(transform.FindChild("animationRoot/CLOUD/ScoreTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("score") + ":";
		((UITextField)(transform.FindChild("animationRoot/CLOUD/BossesTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("bosses") + ":";
		((UITextField)(transform.FindChild("animationRoot/CLOUD/LifesTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("lifes") + ":";
		
		((UITextField)(transform.FindChild("animationRoot/LOCAL/CoinsTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("coins") + ":";
		((UITextField)(transform.FindChild("animationRoot/LOCAL/StarsTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("stars") + ":";
		((UITextField)(transform.FindChild("animationRoot/LOCAL/ShurikensTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("shurikens") + ":";
		((UITextField)(transform.FindChild("animationRoot/LOCAL/ScoreTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("score") + ":";
		((UITextField)(transform.FindChild("animationRoot/LOCAL/BossesTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("bosses") + ":";
		((UITextField)(transform.FindChild("animationRoot/LOCAL/LifesTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("lifes") + ":";
	}
	
	private void Awake()
	{
		animationUnpausable = (transform.FindChild("animationRoot").gameObject.GetComponent(typeof(AnimationUnpausable)) as AnimationUnpausable);
	}
	
	// Use this for initialization
	private void Start () 
	{
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent(typeof(GameInterface)) as GameInterface;
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent(typeof(GameManager)) as GameManager;
		
		LocalizeTexts();
	}
	
	private void OnLocalRelease(UIButton button)
	{
		AudioManager.Instance.PlaySoundDuringPause("Click");
		gameInterface.RemoveGoogleSavedGamesPopup();
		
		// The current in-memory progress is written under the connected player's id first, and
		// SaveGame is called after that.
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
		
		if(pausing)
		{
			// Loops until IsPaused reports false instead of calling Resume once, so time ends up
			// running however many Resume calls that takes.
			while(TimeManager.Instance.TimeSource.IsPaused)
			{
                TimeManager.Instance.TimeSource.Resume();
			}
		}
	}
	
	private void OnCloudRelease(UIButton button)
	{
		// Cloud progress replaces the in-memory PlayerData before SaveGame, so the next save holds
		// the cloud state rather than the local one.
		PlayerData.LoadSavedGameProgress(cloudGame);
		
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
		
		AudioManager.Instance.PlaySoundDuringPause("Click");
		gameInterface.RemoveGoogleSavedGamesPopup();
		
		if(pausing)
		{
			while(TimeManager.Instance.TimeSource.IsPaused)
			{
                TimeManager.Instance.TimeSource.Resume();
			}
		}

        // After the progress is swapped, the player returns to the start page: from in-game
        // through the game manager, otherwise by setting the interface state directly.
        if (gameInterface.State == GameInterface.IngamePage)
        {
            gameManager.ReturnToStartPageFromIngame();
        }
        else
        {
            gameInterface.State = GameInterface.StartPage;
        }
	}

	public void PlayEnterAnim()
	{
		animationUnpausable.PlayAnim("popupAnim");
		
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		// After the sounds, both columns are filled from their dictionaries. DateTime.Parse and
		// int.Parse throw on text they cannot read, so the timestamp and stars entries must hold
		// parseable values. Stars show as done over total, so "7" with a total of 30 becomes
		// "7/30".
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
		
		((UITextField)(transform.FindChild("animationRoot/LOCAL/Timestamp").gameObject.GetComponent(typeof(UITextField)))).text = 
			DateTime.Parse(PlayerData.ExtractLastPlayTime(localGame)).ToString("dd-MM-yyyy HH:mm");
		((UITextField)(transform.FindChild("animationRoot/LOCAL/CoinsValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractCoins(localGame);
		((UITextField)(transform.FindChild("animationRoot/LOCAL/ScoreValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractScore(localGame);
		((UITextField)(transform.FindChild("animationRoot/LOCAL/ShurikensValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractShurikensOwned(localGame);
		((UITextField)(transform.FindChild("animationRoot/LOCAL/StarsValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			(int.Parse(PlayerData.ExtractStarsDone(localGame))).ToString() + "/" + WorldConfiguration.Instance.TotalStars.ToString();
		((UITextField)(transform.FindChild("animationRoot/LOCAL/LifesValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractLifes(localGame).ToString();
		// Each boss icon is shown only when that boss, 1 or 2, is recorded as done in the local
		// copy.
		transform.FindChild("animationRoot/LOCAL/BossIco1").gameObject.SetActive(PlayerData.ExtractBossDone(localGame, 1));
		transform.FindChild("animationRoot/LOCAL/BossIco2").gameObject.SetActive(PlayerData.ExtractBossDone(localGame, 2));
		
		((UITextField)(transform.FindChild("animationRoot/CLOUD/Timestamp").gameObject.GetComponent(typeof(UITextField)))).text = 
			DateTime.Parse(PlayerData.ExtractLastPlayTime(cloudGame)).ToString("dd-MM-yyyy HH:mm");
		((UITextField)(transform.FindChild("animationRoot/CLOUD/CoinsValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractCoins(cloudGame);
		((UITextField)(transform.FindChild("animationRoot/CLOUD/ScoreValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractScore(cloudGame);
		((UITextField)(transform.FindChild("animationRoot/CLOUD/ShurikensValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractShurikensOwned(cloudGame);
		((UITextField)(transform.FindChild("animationRoot/CLOUD/StarsValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			(int.Parse(PlayerData.ExtractStarsDone(cloudGame))).ToString() + "/" + WorldConfiguration.Instance.TotalStars.ToString();
		((UITextField)(transform.FindChild("animationRoot/CLOUD/LifesValue").gameObject.GetComponent(typeof(UITextField)))).text = 
			PlayerData.ExtractLifes(cloudGame).ToString();
		// The same boss flags, read from the cloud copy.
		transform.FindChild("animationRoot/CLOUD/BossIco1").gameObject.SetActive(PlayerData.ExtractBossDone(cloudGame, 1));
		transform.FindChild("animationRoot/CLOUD/BossIco2").gameObject.SetActive(PlayerData.ExtractBossDone(cloudGame, 2));
	}
	
	public void PlayExitAnim()
	{
		((UINineSlice)transform.FindChild("animationRoot/bg").GetComponent(typeof(UINineSlice))).enabled = false;
	}
}
