/*
 * Shows ads through two providers: AdMob banners and interstitials via AndroidAdMobController, and
 * Unity Ads default and rewarded videos. Awake publishes the single instance, and Initialize must
 * then run to find the GameManager, record the start time, configure AdMob, subscribe the
 * interstitial events, preload one interstitial and both banners, and start Unity Ads. Callers ask
 * a CanShow method first and then call the matching Show method. Each show stamps its own
 * timestamp and the shared lastAdTimer, so every ad type is throttled both by its own gap and by
 * the common WaitTimeSinceLastAd gap.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    // common
    private const string UNITY_ADS_GAMEID = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Static, so switching ads off affects every CanShow check, whatever the instance.
    /// </summary>
    public static bool AdsEnabled = true;

    // for UnityAds
    private const string UNITY_ADS_DEFAULT_VIDEO = "defaultZone";
    private const string UNITY_ADS_REWARDED_VIDEO = "rewardedVideoZone";

    private const string MY_BANNERS_AD_UNIT_ID = "YOUR_ADMOB_BANNER_AD_UNIT_ID";

    private const string MY_INTERSTISIALS_AD_UNIT_ID = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";


    private static AdsManager instance;

    public static AdsManager Instance { get { return instance; } }

    private GameManager gameManager;

    public int SkipableVideoProbability = 50;

    public float WaitTimeSinceStart = 30f;
    /// <summary>
    /// Time of the latest ad of any kind, from TimeManager.GetTime. It starts at -1, so with
    /// WaitTimeSinceLastAd at 150 the first ad is blocked until GetTime reaches 149.
    /// </summary>
    private float lastAdTimer = -1f;
    /// <summary>
    /// Set from Time.realtimeSinceStartup in Initialize, so the startup delay is measured in real
    /// time, unlike the other gaps, which use TimeManager.GetTime.
    /// </summary>
    private float startGameTime = -1f;

    // intersitials
    public float WaitTimeSinceLastIntersitial = 30f;
    private float lastIntersitialTime = -1f;
    /// <summary>
    /// A percent chance compared with an integer roll of 0 to 99: 100 always passes, and 50 passes
    /// on rolls 0 to 49.
    /// </summary>
    public float IntersitialProbability = 100f;

    /// <summary>
    /// Ready and loading form a small cycle: LoadInterstitialAd sets loading, the loaded event
    /// swaps loading for ready, opening clears ready, closing starts a new load, and a failed load
    /// clears loading.
    /// </summary>
    private bool IsInterstisialsAdReady = false;
    private bool IsInterstisialsAdLoading = false;

    // bottom center banner
    public float WaitTimeSinceLastBottomCenterBanner = 30f;
    private float lastBannerBottomCenterTime = -1f;
    public float BannerBottomCenterProbability = 100f;
    private GoogleMobileAdBanner bannerBottomCenter;

    // upper center banner
    public float WaitTimeSinceLastUpperCenterBanner = 30f;
    private float lastBannerUpperCenterTime = -1f;
    public float BannerUpperCenterProbability = 100f;
    private GoogleMobileAdBanner bannerUpperCenter;

    public float WaitTimeSinceLastAd = 150f;

    /// <summary>
    /// Records whether ShowBannerUpperCenter was requested more recently than
    /// HideBannerUpperCenter. It is set even while the banner is still loading, so it does not mean
    /// the banner is on screen.
    /// </summary>
    private bool bannerUpperCenterActive = false;

    void OnDestroy()
    {
        // Clears the static reference so that Instance returns null once this object is gone.
        instance = null;
    }

    #region unityads

    // UNITY ADS
    public bool IsUnityAdsDefaultVideoReady()
    {
        // Requires both initialization and a ready placement; the Show methods below check only
        // IsReady.
        return Advertisement.isInitialized && Advertisement.IsReady(UNITY_ADS_DEFAULT_VIDEO);
    }

    public void ShowUnityAdsDefaultVideo()
    {
        Debug.Log("*** ShowUnityAdsDefaultVideo");
        if (Advertisement.IsReady(UNITY_ADS_DEFAULT_VIDEO))
        {
            ShowOptions options = new ShowOptions();
            options.gamerSid = UNITY_ADS_GAMEID;
            options.resultCallback = UnityAdsDefaultVideoResult;
            Advertisement.Show(UNITY_ADS_DEFAULT_VIDEO, options);

            // Stamps the interstitial and shared timers when the video starts, so it counts
            // against the interstitial gaps.
            NotifyIntersitialShown();
        }
    }

    private void UnityAdsDefaultVideoResult(ShowResult showResult)
    {
        // The timers are stamped again when the video ends, so the gaps are measured from the end
        // of the view.
        NotifyIntersitialShown();

        switch (showResult)
        {
            case ShowResult.Failed: Debug.Log("UnityAdsDefaultVideoResult Failed"); break;
            case ShowResult.Skipped: Debug.Log("UnityAdsDefaultVideoResult Skipped"); break;
            case ShowResult.Finished: Debug.Log("UnityAdsDefaultVideoResult Finished !!!"); break;
        }
    }

    public bool IsUnityAdsRewardedVideoReady()
    {
        return Advertisement.isInitialized && Advertisement.IsReady(UNITY_ADS_REWARDED_VIDEO);
    }

    public void ShowUnityAdsRewardedVideo()
    {
        Debug.Log("*** ShowUnityAdsRewardedVideo");
        if (Advertisement.IsReady(UNITY_ADS_REWARDED_VIDEO))
        {
            ShowOptions options = new ShowOptions();
            options.gamerSid = UNITY_ADS_GAMEID;
            options.resultCallback = UnityAdsRewardedVideoResult;
            Advertisement.Show(UNITY_ADS_REWARDED_VIDEO, options);
        }
    }

    /// <summary>
    /// Reports true to the GameManager only for Finished; Failed and Skipped both report false.
    /// Relies on Initialize having set gameManager.
    /// </summary>
    private void UnityAdsRewardedVideoResult(ShowResult showResult)
    {
        switch (showResult)
        {
            case ShowResult.Failed:
                Debug.Log("UnityAdsRewardedVideoResult Failed");
                gameManager.UnityAdsRewardedVideoResult(false);
                break;
            case ShowResult.Skipped:
                Debug.Log("UnityAdsRewardedVideoResult Skipped");
                gameManager.UnityAdsRewardedVideoResult(false);

                break;
            case ShowResult.Finished:
                Debug.Log("UnityAdsRewardedVideoResult Finished !!!");
                gameManager.UnityAdsRewardedVideoResult(true);
                break;
        }
    }

    public void ShowUnityAdsDailyRewardedVideo()
    {
        Debug.Log("*** ShowUnityAdsDailyRewardedVideo");
        if (Advertisement.IsReady(UNITY_ADS_REWARDED_VIDEO))
        {
            ShowOptions options = new ShowOptions();
            options.gamerSid = UNITY_ADS_GAMEID;
            options.resultCallback = UnityAdsRewardedDailyVideoResult;
            Advertisement.Show(UNITY_ADS_REWARDED_VIDEO, options);
        }
    }

    /// <summary>
    /// Works like the rewarded handler but reports through the GameManager's daily reward callback.
    /// </summary>
    private void UnityAdsRewardedDailyVideoResult(ShowResult showResult)
    {
        switch (showResult)
        {
            case ShowResult.Failed:
                Debug.Log("UnityAdsRewardedDailyVideoResult Failed");
                gameManager.UnityAdsRewardedDailyVideoResult(false);
                break;
            case ShowResult.Skipped:
                Debug.Log("UnityAdsRewardedDailyVideoResult Skipped");
                gameManager.UnityAdsRewardedDailyVideoResult(false);

                break;
            case ShowResult.Finished:
                Debug.Log("UnityAdsRewardedDailyVideoResult Finished !!!");
                gameManager.UnityAdsRewardedDailyVideoResult(true);
                break;
        }
    }

    #endregion

    #region intersitial
    /// <summary>
    /// Any failed gate returns false before the random roll: paused time, ads disabled, the
    /// real-time startup delay, the shared gap since any ad, then the interstitial gap. Example:
    /// with WaitTimeSinceLastIntersitial at 30 and the last interstitial at GetTime 100, every call
    /// before 130 returns false.
    /// </summary>
    public bool CanShowIntersitials()
    {
        if (TimeManager.Instance.TimeSource.IsPaused)
            return false;

        if (!AdsEnabled)
            return false;

        if (Time.realtimeSinceStartup - startGameTime < WaitTimeSinceStart)
            return false;

        if (TimeManager.GetTime - lastAdTimer < WaitTimeSinceLastAd)
            return false;

        if (TimeManager.GetTime - lastIntersitialTime < WaitTimeSinceLastIntersitial)
            return false;

        if (UnityEngine.Random.Range(0, 100) < IntersitialProbability)
            return true;

        return false;
    }

    /// <summary>
    /// Shows only an interstitial that has already loaded. Otherwise it requests a load unless one
    /// is pending, so this call shows nothing and a later call can show the ad once the loaded
    /// event arrives.
    /// </summary>
    public void ShowIntersitials()
    {
        if (IsInterstisialsAdReady)
        {
            ShowInterstitialAd();
            NotifyIntersitialShown();
        }
        else if (!IsInterstisialsAdLoading)
        {
            LoadInterstitialAd();
        }
    }

    private void NotifyIntersitialShown()
    {
        lastIntersitialTime = TimeManager.GetTime;
        lastAdTimer = TimeManager.GetTime;
    }

    #endregion

    #region banner bottom center
    /// <summary>
    /// Uses the same gates as CanShowIntersitials except the pause check, with the bottom banner's
    /// own timestamp and wait.
    /// </summary>
    public bool CanShowBottomCenterBanner()
    {
        if (!AdsEnabled)
            return false;

        if (Time.realtimeSinceStartup - startGameTime < WaitTimeSinceStart)
            return false;

        if (TimeManager.GetTime - lastAdTimer < WaitTimeSinceLastAd)
            return false;

        if (TimeManager.GetTime - lastBannerBottomCenterTime < WaitTimeSinceLastBottomCenterBanner)
            return false;

        if (UnityEngine.Random.Range(0, 100) < BannerBottomCenterProbability)
            return true;

        return false;
    }

    /// <summary>
    /// A banner that exists but has not finished loading is left alone, and one already on screen
    /// is not shown again or restamped. When the banner is null, a new one is created to show on
    /// load, and its loaded callback stamps the timers instead of this call.
    /// </summary>
    public void ShowBannerBottomCenter()
    {
        if (bannerBottomCenter != null)
        {
            if (bannerBottomCenter.IsLoaded)
            {
                if (!bannerBottomCenter.IsOnScreen)
                {
                    bannerBottomCenter.Show();
                    NotifyBannerBottomCenterShown(bannerBottomCenter);
                }
            }
        }
        else
        {
            CreateBannerBottomCenter(true);
        }
    }

    /// <summary>
    /// The parameter only matches the banner OnLoadedAction signature; it is not read.
    /// </summary>
    private void NotifyBannerBottomCenterShown(GoogleMobileAdBanner b)
    {
        lastBannerBottomCenterTime = TimeManager.GetTime;
        lastAdTimer = TimeManager.GetTime;
    }

    #endregion

    #region banner upper center
    /// <summary>
    /// Mirrors CanShowBottomCenterBanner, using the upper banner's timestamp, wait and probability.
    /// </summary>
    public bool CanShowUpperCenterBanner()
    {
        if (!AdsEnabled)
            return false;

        if (Time.realtimeSinceStartup - startGameTime < WaitTimeSinceStart)
            return false;

        if (TimeManager.GetTime - lastAdTimer < WaitTimeSinceLastAd)
            return false;

        if (TimeManager.GetTime - lastBannerUpperCenterTime < WaitTimeSinceLastUpperCenterBanner)
            return false;

        if (UnityEngine.Random.Range(0, 100) < BannerUpperCenterProbability)
            return true;

        return false;
    }

    public void ShowBannerUpperCenter()
    {
        if (bannerUpperCenter != null)
        {
            if (bannerUpperCenter.IsLoaded)
            {
                if (!bannerUpperCenter.IsOnScreen)
                {
                    bannerUpperCenter.Show();
                    NotifyBannerUpperCenterShown(bannerUpperCenter);
                }
            }
        }
        else
        {
            CreateBannerUpperCenter(true);
        }

        bannerUpperCenterActive = true;
    }
	/// <summary>
	/// Hides what is on screen but keeps both banner objects, so later Show calls can display them
	/// again without creating new ones.
	/// </summary>
	public void ClearAllBanners() { HideBannerBottomCenter(); HideBannerUpperCenter(); }

    public bool IsBannerUpperCenterActive()
    {
        return bannerUpperCenterActive;
    }

    private void NotifyBannerUpperCenterShown(GoogleMobileAdBanner b)
    {
        lastBannerUpperCenterTime = TimeManager.GetTime;
        lastAdTimer = TimeManager.GetTime;
    }

    #endregion

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Must run once after Awake and before any Show call or rewarded callback, since it sets
    /// gameManager and startGameTime.
    /// </summary>
    public void Initialize()
    {
        gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();

        startGameTime = Time.realtimeSinceStartup;

        // Always call it before any other methods.
        AndroidAdMobController.instance.Init(MY_BANNERS_AD_UNIT_ID);
        AndroidAdMobController.instance.SetInterstisialsUnitID(MY_INTERSTISIALS_AD_UNIT_ID);

        AndroidAdMobController.instance.AddKeyword("game");

        AndroidAdMobController.instance.TagForChildDirectedTreatment(false);

        AndroidAdMobController.instance.AddTestDevice("TEST_DEVICE_ID_1");
        AndroidAdMobController.instance.AddTestDevice("TEST_DEVICE_ID_2");
        AndroidAdMobController.instance.AddTestDevice("TEST_DEVICE_ID_3");

        // The handlers are attached before LoadInterstitialAd below, so the first load's events
        // update the ready and loading flags.
        AndroidAdMobController.Instance.OnInterstitialLoaded += OnInterstisialsLoaded;
        AndroidAdMobController.Instance.OnInterstitialOpened += OnInterstisialsOpen;
        AndroidAdMobController.Instance.OnInterstitialClosed += OnInterstisialsClose;
        AndroidAdMobController.Instance.OnInterstitialFailedLoading += OnInterstisialsFailedLoading;

        LoadInterstitialAd();
        // Both banners are created with showOnLoad false, so they load hidden and the first Show
        // call finds an object to display.
        CreateBannerBottomCenter(false);
        CreateBannerUpperCenter(false);

        // for UnityAds
        Advertisement.Initialize(UNITY_ADS_GAMEID, false);
    }

    private void LoadInterstitialAd()
    {
        AndroidAdMobController.instance.LoadInterstitialAd();
        // Cleared again by OnInterstisialsLoaded or OnInterstisialsFailedLoading.
        IsInterstisialsAdLoading = true;
    }

    private void ShowInterstitialAd()
    {
        AndroidAdMobController.instance.ShowInterstitialAd();
    }

    /// <summary>
    /// When showOnLoad is true, the loaded callback stamps the bottom banner timer and the shared
    /// timer, because the banner then appears without going through ShowBannerBottomCenter's own
    /// stamping.
    /// </summary>
    private void CreateBannerBottomCenter(bool showOnLoad)
    {
        bannerBottomCenter = AndroidAdMobController.instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.BANNER);

        bannerBottomCenter.ShowOnLoad = showOnLoad;

        if (showOnLoad)
        {
            bannerBottomCenter.OnLoadedAction = NotifyBannerBottomCenterShown;
        }
    }

    /// <summary>
    /// Hides only a loaded, on-screen banner; the object stays for reuse.
    /// </summary>
    private void HideBannerBottomCenter()
    {
        if (bannerBottomCenter != null)
        {
            if (bannerBottomCenter.IsLoaded)
            {
                if (bannerBottomCenter.IsOnScreen)
                {
                    bannerBottomCenter.Hide();
                }
            }
        }
    }

    private void RefreshBannerBottomCenter()
    {
        bannerBottomCenter.Refresh();
    }

    /// <summary>
    /// Needs a non-null banner; after it runs, the next ShowBannerBottomCenter call creates a fresh
    /// one.
    /// </summary>
    private void DestroyBannerBottomCenter()
    {
        AndroidAdMobController.instance.DestroyBanner(bannerBottomCenter.id);
        bannerBottomCenter = null;
    }

    void FailedLoadingAction(GoogleMobileAdBanner banner)
    {
        Debug.Log("FailedLoadingAction " + banner.id);
    }

    /// <summary>
    /// Same as creating the bottom banner, plus a failure callback that only logs the banner id.
    /// </summary>
    private void CreateBannerUpperCenter(bool showOnLoad)
    {
        bannerUpperCenter = AndroidAdMobController.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.BANNER);

        bannerUpperCenter.ShowOnLoad = showOnLoad;
        bannerUpperCenter.OnFailedLoadingAction = FailedLoadingAction;

        if (showOnLoad)
        {
            bannerUpperCenter.OnLoadedAction = NotifyBannerUpperCenterShown;
        }
    }

    private void HideBannerUpperCenter()
    {
        if (bannerUpperCenter != null)
        {
            if (bannerUpperCenter.IsLoaded)
            {
                if (bannerUpperCenter.IsOnScreen)
                {
                    bannerUpperCenter.Hide();
                }
            }
        }

        // Cleared even when the banner was null or not on screen.
        bannerUpperCenterActive = false;
    }

    private void RefreshBannerUpperCenter()
    {
        bannerUpperCenter.Refresh();
    }

    private void DestroyBannerUpperCenter()
    {
        AndroidAdMobController.instance.DestroyBanner(bannerUpperCenter.id);
        bannerUpperCenter = null;
    }

    private void OnInterstisialsLoaded()
    {
        IsInterstisialsAdReady = true;
        IsInterstisialsAdLoading = false;
    }

    private void OnInterstisialsOpen()
    {
        IsInterstisialsAdReady = false;
    }

    private void OnInterstisialsClose()
    {
        // Closing starts the next load at once, so a later ShowIntersitials can find an ad ready.
        LoadInterstitialAd();
    }

    // A failed load clears the flag, so a later ShowIntersitials requests a new one.
    private void OnInterstisialsFailedLoading()
    {
        IsInterstisialsAdLoading = false;
    }

    private void OnInAppRequest(string e)
    {   // Confirm inapp request
        // Records the in-app request as resolved successfully with the AdMob controller.
        AndroidAdMobController.instance.RecordInAppResolution(GADInAppResolution.RESOLUTION_SUCCESS);
    }
}
