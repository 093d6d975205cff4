/*
 * Asks the player to confirm restarting the current mission. Start finds the interface and game
 * manager by tag and then localizes the texts. Yes resumes a paused time source and calls
 * GameManager.RestartMission. No closes the popup through GameInterface and resumes time only when
 * the opener set pausing.
 */
using UnityEngine;

public class PopupRestartConfirm : MonoBehaviour
{
    private GameInterface gameInterface;
    private GameManager gameManager;
    private AnimationUnpausable animationUnpausable;

    [System.NonSerialized]
    public bool pausing;

    private void LocalizeTexts()
    {
		transform.FindChild("animationRoot/titleTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("restart_confirm_title");
		transform.FindChild("animationRoot/yesBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("yes");
		transform.FindChild("animationRoot/noBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("no");
        transform.FindChild("animationRoot/confirmTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("restart_descr");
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
        // Yes plays no click sound, unlike No. The time source is resumed before the restart, so
        // the mission does not begin paused.
        if (TimeManager.Instance.TimeSource.IsPaused)
        {
            TimeManager.Instance.TimeSource.Resume();
        }

        this.gameManager.RestartMission();
    }

    private void OnNoRelease(UIButton button)
    {         
		AudioManager.Instance.PlaySoundDuringPause("Click");
        this.gameInterface.RemoveRestartConfirmPopup();

        // The opener sets pausing, so time is resumed only when it was paused for this popup.
        if (pausing)
        {
            TimeManager.Instance.TimeSource.Resume();
        }
    }

    public void PlayEnterAnim()
    {
		animationUnpausable.PlayAnim ("popupAnim");

		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
    }
}
