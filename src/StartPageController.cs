/*
 * Drives the start page: it holds the page on the first frame of its enter clip until
 * PlayEnterAnim starts it, keeps the Play Games and Google Plus buttons mutually exclusive by
 * login state every frame, and manages a daily rewarded-video button. Once the enter clip has
 * reached its end, Update decides once whether the video is available now or must wait, then keeps
 * a countdown label refreshed until the wait runs out. UpdateLanguageFlag refreshes the cached
 * texts and the flag, and the On...Release handlers play a click and forward to GameInterface, the
 * ads, sound and Google services.
 */
using UnityEngine;

public class StartPageController : MonoBehaviour
{
    public GameObject GooglePlusButton = null;  
    public GameObject PlayGamesButton = null;
    public GameObject LanguageButton = null;
    /// <summary>
    /// Root of the reward widget; its child Button holds the UIButton and Button/Txt holds the
    /// label, and both are looked up by path on each use.
    /// </summary>
    public GameObject VideoRewardGo = null;
    private GameInterface interfaces;
    private GameManager gameManager;
    private string watchVideoStr;
    private string timeForWatchNextVideo;
    /// <summary>
    /// Set once the widget has been revealed, which ends the availability check in Update.
    /// </summary>
    private bool watchVideoShowed;
    /// <summary>
    /// True while the countdown fills the label; in that state Update rewrites the label every
    /// frame and UpdateLanguageFlag leaves it alone.
    /// </summary>
    private bool watchVideoHaveToWait;
	private Animation anim;

	void Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
        gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		anim = GetComponent<Animation>();
	}

	void Start()
	{
		if (anim != null)
		{
			// Speed 0 plus Sample pins the page on the first frame of the enter clip until
			// PlayEnterAnim sets speed 1.
			anim["StartPageEnterAnim"].speed = 0;
			anim.Play("StartPageEnterAnim");
			anim.Sample();
		}

        UpdateLanguageFlag();
        watchVideoStr = Translator.Instance.GetText("daily_sp_watch_video");
        timeForWatchNextVideo = Translator.Instance.GetText("daily_sp_wait_video");
        VideoRewardGo.transform.FindChild("Button").GetComponent<UIButton>().State = UIButton.StateType.Disabled;
	}

    private void Update()
    {
        PlayGamesButton.SetActive(SA_Singleton<LoginManager>.instance.IsPlayerConnected);
        GooglePlusButton.SetActive(!PlayGamesButton.activeSelf);

        // normalizedTime reaches 1 only after the enter clip has finished, or at once when
        // PlayEnterAnim jumps to its end on later visits.
        if (!watchVideoShowed && anim["StartPageEnterAnim"].normalizedTime >= 1.0f)
        {
            System.TimeSpan timeRest = PlayerData.GetTimeForNextDailyVideoReward(PlayerData.DailyVideoRewardTime);

            // Under one second left counts as ready. With no rewarded video loaded, nothing
            // changes and watchVideoShowed stays false, so the check repeats next frame.
            if (timeRest.TotalSeconds < 1)
            {
                watchVideoHaveToWait = false;
                if (AdsManager.Instance.IsUnityAdsRewardedVideoReady())
                {
                    VideoRewardGo.transform.FindChild("Button/Txt").gameObject.GetComponent<UITextField>().text = watchVideoStr;
                    VideoRewardGo.GetComponent<Animation>().Play();
                    watchVideoShowed = true;
                    VideoRewardGo.transform.FindChild("Button").GetComponent<UIButton>().State = UIButton.StateType.Normal;
                }
            }
            else
            {
                // The widget appears with the wait text, while the button stays disabled from
                // Start.
                watchVideoHaveToWait = true;
                VideoRewardGo.transform.FindChild("Button/Txt").gameObject.GetComponent<UITextField>().text = timeForWatchNextVideo;
                VideoRewardGo.GetComponent<Animation>().Play();
                watchVideoShowed = true;
            }
        }

        if (watchVideoHaveToWait)
        {
            System.TimeSpan timeRest = PlayerData.GetTimeForNextDailyVideoReward(PlayerData.DailyVideoRewardTime);

            if (timeRest.TotalSeconds >= 1)
            {
                string timeLeft = string.Empty;
                // For example, 2 h 5 min left gives "2 hours 5 minutes " with translated units, 12
                // min gives "12 minutes", and under a minute gives the less_then_1m text.
                if (timeRest.Hours > 0)
                {
                    timeLeft = timeRest.Hours.ToString() + " " + Translator.Instance.GetText("hours") + " " + timeRest.Minutes.ToString() + " " + Translator.Instance.GetText("minutes") + " ";
                }
                else if (timeRest.Minutes > 0)
                {
                    timeLeft = timeRest.Minutes.ToString() + " " + Translator.Instance.GetText("minutes");
                }
                else
                {
                    timeLeft = Translator.Instance.GetText("less_then_1m");
                }
                VideoRewardGo.transform.FindChild("Button/Txt").gameObject.GetComponent<UITextField>().text = timeForWatchNextVideo + "\n" + timeLeft;
            }
            else
            {
                watchVideoHaveToWait = false;
                VideoRewardGo.transform.FindChild("Button/Txt").gameObject.GetComponent<UITextField>().text = watchVideoStr;
                VideoRewardGo.transform.FindChild("Button").GetComponent<UIButton>().State = UIButton.StateType.Normal;
            }
        }
    }

    private void OnVideoRewardRelease(UIButton button)
    {
        // Deactivating the widget first takes its button out of play while the ad runs.
        VideoRewardGo.SetActive(false);
        AdsManager.Instance.ShowUnityAdsDailyRewardedVideo();
    }

	private void OnPlayRelease(UIButton button)
	{		
        AudioManager.Instance.PlaySound("Click");
		interfaces.GoToWorldsPage ();
	}

    private void OnOptionsRelease(UIButton button)
    {
        interfaces.ShowSettingsPopupWithPause();
        AudioManager.Instance.PlaySoundDuringPause("Click");
    }

    private void OnPlayGamesRelease(UIButton button)
    {
        AudioManager.Instance.PlaySoundDuringPause("Click");
        interfaces.ShowGooglePlayGamesPopup();
    }
    private void OnGooglePlusRelease(UIButton button)
    {
        AudioManager.Instance.PlaySoundDuringPause("Click");
        // The connection result reaches the page through LoginManager, which Update polls to swap
        // the two buttons.
        SA_Singleton<GooglePlayConnection>.Instance.Connect();
    }

    private void OnTestSavedRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        SA_Singleton<GoogleSavedGameManager>.instance.ShowSavedGamesUI("cicci", 5);
    }

    private void OnTestSavedPopupRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        interfaces.ShowGoogleSavedGamesPopup(PlayerData.GetGameProgress());
    }

    private void OnTestSavedGameExampleRelease(UIButton button)
    {
        Application.LoadLevel("Preview");
    }

	private void OnQuitRelease(UIButton button)
	{
		interfaces.ShowQuitConfirmPopupWithPause();
        AudioManager.Instance.PlaySoundDuringPause("Click");
	}

    private void OnLanguageRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        interfaces.ShowLanguagePopup();
    }

    public void UpdateLanguageFlag()
    {       
        LanguageButton.transform.FindChild("flag").gameObject.GetComponent<LanguageFlag>().Setup(Translator.Instance.language);
        watchVideoStr = Translator.Instance.GetText("daily_sp_watch_video");
        timeForWatchNextVideo = Translator.Instance.GetText("daily_sp_wait_video");

        // Skipped during the countdown, when Update rebuilds the label each frame from the new
        // timeForWatchNextVideo.
        if (!watchVideoHaveToWait)
        {
            VideoRewardGo.transform.FindChild("Button/Txt").gameObject.GetComponent<UITextField>().text = watchVideoStr;
        }
    }

    private void PlayEnterAnim()
	{
        PlayGamesButton.SetActive(SA_Singleton<LoginManager>.instance.IsPlayerConnected);
        GooglePlusButton.SetActive(!PlayGamesButton.activeSelf);

		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim["StartPageEnterAnim"].speed = 1;
			anim.Play("StartPageEnterAnim");

			// Only the first visit plays the clip from the start; the flag on GameManager is
			// cleared so that later visits jump to the final pose.
			if(gameManager.firstTimeInStartPage)
			{
				gameManager.firstTimeInStartPage = false;
			}
			else
			{
				anim["StartPageEnterAnim"].normalizedTime = 1;
            }

            // Starts the off-game music only when another track is current, so returning to the
            // page does not restart it.
            if (!AudioManager.Instance.GetMusicName().Equals("Music_OffGame"))
            {
                AudioManager.Instance.PlayMusic("Music_OffGame", 1.0f);
            }
		}
	}

    public void PlayExitAnim()
	{
	}
	
	
}
