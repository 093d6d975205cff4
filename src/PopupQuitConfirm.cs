/*
 * Asks the player to confirm quitting: the current level when the in-game page is showing,
 * otherwise the whole application. The description depends on the bonusLevel and standardLevel
 * flags, which must be set before Start calls LocalizeTexts. Yes resumes a paused time source,
 * then in-game either costs a life or marks the mission as played, before GameManager.OnLevelQuit
 * runs. No closes whichever popup variant matches the mission and resumes time only when pausing
 * is set. The other handlers call PlayerData reset, WorldConfiguration unlock methods, or add
 * coins.
 */
using UnityEngine;

public class PopupQuitConfirm : MonoBehaviour
{
    private GameInterface gameInterface;
    private GameManager gameManager;
    private AnimationUnpausable animationUnpausable;

    /// <summary>
    /// bonusLevel is checked first, so if both flags are set the bonus text wins. If neither is
    /// set, the quit-game text is used.
    /// </summary>
    public bool bonusLevel;
    public bool standardLevel;
    /// <summary>
    /// When set, No resumes the time source after closing the popup.
    /// </summary>
    [System.NonSerialized]
    public bool pausing;

    private void LocalizeTexts()
    {
		transform.FindChild("animationRoot/titleTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("quit_confirm_title");
		transform.FindChild("animationRoot/yesBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("yes");
		transform.FindChild("animationRoot/noBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("no");
        if (bonusLevel)
        {
            transform.FindChild("animationRoot/confirmTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("quit_bonuslevel_descr");
        }
        else if (standardLevel)
        {
			transform.FindChild ("animationRoot/confirmTxt").gameObject.GetComponent<UITextField> ().text = Translator.Instance.GetText ("quit_standardlevel_descr");
        }
        else
        {
            transform.FindChild("animationRoot/confirmTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("quit_game_descr");
        }
	}

    private void Awake()
    {
        this.animationUnpausable = transform.FindChild("animationRoot").gameObject.GetComponent<AnimationUnpausable>();
    }

    private void Start()
    {
        this.gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
        this.gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
        LocalizeTexts();
    }
    
    private void OnYesRelease(UIButton button)
    {
		AudioManager.Instance.PlaySoundDuringPause("Click");

        // Time is resumed before any level handling, so OnLevelQuit and Application.Quit run with
        // the time source unpaused.
        if (TimeManager.Instance.TimeSource.IsPaused)
        {
            TimeManager.Instance.TimeSource.Resume();
        }

        if (this.gameInterface.State == GameInterface.IngamePage)
        {
            // This local hides the public field. A mission counts as standard when it is DEFAULT,
            // or a BONUS_BOSS not yet passed; a passed bonus boss goes down the non-standard
            // branch.
            bool standardLevel = false;
            WorldConfiguration.Mission currentMission = WorldConfiguration.CurrentMission;
            if (currentMission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT)
            {
                standardLevel = true;
            }
            else if (currentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS && !currentMission.passed)
            {
                standardLevel = true;
            }

            if (standardLevel)
            {
                // No life is taken when the game is already over for lack of energy.
                if (gameManager.GameOverType != GameManager.GameOverTypes.Energy)
                {
                    this.gameManager.LostLife();
                }
            }
            else
            {
                // Non-standard missions cost no life; they are only recorded as played for the
                // current world and mission ids.
                WorldConfiguration.Instance.NotifyMissionPlayed(WorldConfiguration.CurrentWorldId, WorldConfiguration.CurrentMissionId);
            }            

            this.gameManager.OnLevelQuit();
        }
        else
        {
            Application.Quit();
        }
    }

    private void OnNoRelease(UIButton button)
    { 
		AudioManager.Instance.PlaySoundDuringPause("Click");

        if (this.gameInterface.State == GameInterface.IngamePage)
        {
            bool standardLevel = false;
            WorldConfiguration.Mission currentMission = WorldConfiguration.CurrentMission;
            if (currentMission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT)
            {
                standardLevel = true;
            }
            else if (currentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS && !currentMission.passed)
            {
                standardLevel = true;
            }

            // The same standard test chooses which popup variant to remove: the standard-level
            // one, the plain one for MINIGAME_LAUNCH missions, or the bonus-level one for all
            // other missions.
            if (standardLevel)
            {
                this.gameInterface.RemoveQuitConfirmStandardLevelPopup();
            }
            else if (currentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
            {
                this.gameInterface.RemoveQuitConfirmPopup();
            }
            else
            {
                this.gameInterface.RemoveQuitConfirmBonusLevelPopup();
            }
        }
        else
        {
            this.gameInterface.RemoveQuitConfirmPopup();
        }

        // Unlike Yes, which checks IsPaused, No resumes only when the opener set pausing.
        if (pausing)
        {
            TimeManager.Instance.TimeSource.Resume();
        }
    }

    private void OnResetRelease(UIButton button)
    {
        PlayerData.Reset();
    }

    private void OnUnlockLevelBonusRelease(UIButton button)
    {
        WorldConfiguration.Instance.UnlockLevelBonusCheat();             
    }

	private void OnUnlockLevelsRelease(UIButton button)
	{
        WorldConfiguration.Instance.UnlockLevelsCheat();        
    }

	private void OnUnlockWorldsRelease(UIButton button)
	{
        WorldConfiguration.Instance.UnlockWorldsCheat();        
    }

    private void OnAddCoinsRelease(UIButton button)
    {
        // Both Coins and CoinsEarn go up by 100, and the data is saved at once under the logged-in
        // player id.
        PlayerData.Coins += 100;
        PlayerData.CoinsEarn += 100;
        PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
    }

    public void PlayEnterAnim()
    {
		animationUnpausable.PlayAnim ("popupAnim");

		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
    }
}
