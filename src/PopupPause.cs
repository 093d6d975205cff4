/*
 * Pause menu. Each button plays a click and opens another popup through gameInterface, except
 * Resume, which resumes the time source if it is paused. PlayEnterAnim runs Setup before the
 * animation, so the restart button's state is recomputed from the current lifes and mission every
 * time the menu is shown.
 */
using UnityEngine;

public class PopupPause : MonoBehaviour 
{
	public UIButton restartBtn;
	
	private GameInterface gameInterface;
	private AnimationUnpausable animationUnpausable;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((UITextField)(transform.FindChild("animationRoot/titleTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("gamepaused_title");
		((UITextField)(transform.FindChild("animationRoot/resumeBtn/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("resume");
		((UITextField)(transform.FindChild("animationRoot/settingsBtn/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("settings");
		((UITextField)(transform.FindChild("animationRoot/quitBtn/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("quit");
		((UITextField)(transform.FindChild("animationRoot/restartBtn/normal/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("restart");
		((UITextField)(transform.FindChild("animationRoot/restartBtn/disabled/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("restart");
	}
	
	private void Awake()
	{
		animationUnpausable = (transform.FindChild("animationRoot").gameObject.GetComponent(typeof(AnimationUnpausable)) as AnimationUnpausable);

	}
	
	// Use this for initialization
	private void Start () 
	{
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent(typeof(GameInterface)) as GameInterface;
		
		LocalizeTexts();
	}
	
	private void Setup()
	{
		WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;
		bool restartEnabled = true;
		// Restart is disabled with one life or fewer: Lifes = 1 disables it whatever the mission.
		// It is also disabled for breakable, window and minigame missions, and for a boss mission
		// already passed.
		if(PlayerData.Lifes <= 1)
		{
			restartEnabled = false;
		}
		else if(mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES 
           || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS 
           || mission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
		{
			restartEnabled = false;
		}
		else if(mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS && 
              mission.passed == true)
		{
			restartEnabled = false;
		}
		// Only the button's visual and interaction state changes; OnRestartRelease itself has no
		// check.
		restartBtn.State = restartEnabled ? UIButton.StateType.Normal : UIButton.StateType.Disabled;
	}
	
	private void OnResumeRelease(UIButton button)
	{
		AudioManager.Instance.PlaySoundDuringPause("Click");
		
		// Only the time source is resumed here; this handler does not remove the popup.
		if(TimeManager.Instance.TimeSource.IsPaused)
		{
			TimeManager.Instance.TimeSource.Resume();
		}
	}
	
	private void OnQuitRelease(UIButton button)
	{
		AudioManager.Instance.PlaySoundDuringPause("Click");
		
		bool standardLevelExit = false;
		WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;
		// Default missions and boss missions not yet passed count as standard levels. Minigame
		// launches get the plain quit confirm. Every other case, including breakable and window
		// bonuses and passed boss missions, gets the bonus-level confirm.
		if(mission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT)
		{
			standardLevelExit = true;
		}
		else if(mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS)
		{
			if(mission.passed == false)
			{
				standardLevelExit = true;
			}
		}
		
		if(standardLevelExit)
		{
			gameInterface.ShowQuitConfirmStandardLevelPopup();
		}
        else if (mission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
        {
            gameInterface.ShowQuitConfirmPopup();
        }
		else
		{
			gameInterface.ShowQuitConfirmBonusLevelPopup();
		}
	}
	
	private void OnSettingsRelease(UIButton button)
	{
		AudioManager.Instance.PlaySoundDuringPause("Click");
		
		gameInterface.ShowSettingsPopup();
	}
	
	private void OnRestartRelease(UIButton button)
	{
		AudioManager.Instance.PlaySoundDuringPause("Click");
		
		gameInterface.ShowRestartConfirmPopup();
	}

	public void PlayEnterAnim()
	{
		// Setup runs first so the restart button already has its state when the popup animates in.
		Setup();
		
		animationUnpausable.PlayAnim("popupAnim");
		
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
	}
}
