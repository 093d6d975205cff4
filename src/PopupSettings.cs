/*
 * A settings popup that toggles sound and music and opens credits or the how-to-play tutorial.
 * Each toggle flips the AudioManager flag and then updates a pair of on/off objects, so exactly
 * one of each pair is active. OnEnable runs the same setup, so the icons match the audio settings
 * each time the popup is activated. Back closes the popup and resumes time if pausing is set.
 */
using UnityEngine;

public class PopupSettings : MonoBehaviour
{
    private GameInterface gameInterface;

    public GameObject soundOnGo;
    public GameObject soundOffGo;

    public GameObject musicOnGo;
    public GameObject musicOffGo;
    /// <summary>
    /// Set by the opener. When true, Back resumes the time source after closing.
    /// </summary>
    [System.NonSerialized]
    public bool pausing;
    private AnimationUnpausable animationUnpausable;

    private void LocalizeTexts()
    {
		transform.FindChild("animationRoot/titleTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("settings_title");
		transform.FindChild("animationRoot/soundBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("sound");
		transform.FindChild("animationRoot/musicBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("music");
		transform.FindChild("animationRoot/helpBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play");
		transform.FindChild("animationRoot/creditsBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("credits");
		transform.FindChild("animationRoot/backBtn/Txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("back");
	}

    private void Awake()
    {
        this.animationUnpausable = transform.FindChild("animationRoot").gameObject.GetComponent<AnimationUnpausable>();
    }

    private void Start()
    {
        this.gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
        LocalizeTexts();
    }

    private void OnSoundRelease(UIButton button)
    {
        // The flag flips before the icons are updated, and the click is played after the change.
        AudioManager.Instance.SoundsEnabled = !AudioManager.Instance.SoundsEnabled;
        SetupSoundBtn();
        AudioManager.Instance.PlaySoundDuringPause("Click");
    }

    private void OnMusicRelease(UIButton button)
    {
        AudioManager.Instance.MusicEnabled = !AudioManager.Instance.MusicEnabled;
        SetupMusicBtn();
        AudioManager.Instance.PlaySoundDuringPause("Click");
    }

    private void OnBackRelease(UIButton button)
    {            
		AudioManager.Instance.PlaySoundDuringPause("Click");
        this.gameInterface.RemoveSettingsPopup();
        if (pausing)
        {
            TimeManager.Instance.TimeSource.Resume();
        }
    }

    private void OnCreditsRelease(UIButton button)
    {
		AudioManager.Instance.PlaySoundDuringPause("Click");
        // Credits and the tutorial open without closing this popup or resuming time.
        this.gameInterface.ShowCreditsPopup();
    }

    private void OnHowToPlayRelease(UIButton button)
    {
        AudioManager.Instance.PlaySoundDuringPause("Click");
        this.gameInterface.ShowTutorial(GameManager.TutorialType.HOW_TO_PLAY);
    }

    private void OnEnable()
    {
        // Runs on every activation, so the icons follow changes made to AudioManager elsewhere.
        SetupSoundBtn();
        SetupMusicBtn();
    }

    private void SetupSoundBtn()
    {
        // On and off are set from the same flag, so exactly one of the two objects is active.
        this.soundOnGo.SetActive(AudioManager.Instance.SoundsEnabled);
        this.soundOffGo.SetActive(!AudioManager.Instance.SoundsEnabled);        
    }

    private void SetupMusicBtn()
    {
        this.musicOnGo.SetActive(AudioManager.Instance.MusicEnabled);
        this.musicOffGo.SetActive(!AudioManager.Instance.MusicEnabled);
    }
    
    public void PlayEnterAnim()
    {
        animationUnpausable.PlayAnim("popupAnim");

		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
    }
}
