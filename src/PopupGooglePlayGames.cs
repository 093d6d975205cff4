/*
 * Shows a rankings popup with leaderboard, achievement, logout and close buttons. Start localises
 * the labels and places each icon just past its label's text. The leaderboard and achievement
 * handlers share lastRequestTimer as a one-second debounce, which OnApplicationFocus also
 * refreshes when the app regains focus; close and logout ignore taps within half a second of it.
 * Closing goes through gameInterface and resumes time only when the opener set pausing. Update
 * closes the popup on its own once the player is no longer connected, and closeRequest, cleared by
 * PlayEnterAnim, stops that from repeating every frame.
 */
using UnityEngine;
using System.Collections;

public class PopupGooglePlayGames : MonoBehaviour 
{
	public UIButton CloseButton;
	
	private GameInterface gameInterface;
	private AnimationUnpausable animationUnpausable;
	/// <summary>
	/// Set once a close has been issued, so Update's auto-close fires only once per showing.
	/// </summary>
	private bool closeRequest;
	/// <summary>
	/// Set by whoever opens the popup; when true, closing or logging out resumes the time source.
	/// </summary>
	[System.NonSerialized]
	public bool pausing = false;
	/// <summary>
	/// Realtime of the last leaderboard or achievement request, or of regaining focus. Starting at
	/// -1 lets the first tap pass: a tap at 0.5 gives 0.5 - (-1) = 1.5, which is over the
	/// one-second window.
	/// </summary>
	private float lastRequestTimer = -1;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((UITextField)(transform.FindChild("animationRoot/Title").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("game_rankings");

        TextMesh l = (transform.FindChild("animationRoot/Leaderboards/Txt").gameObject.GetComponent(typeof(TextMesh))) as TextMesh;
        l.text = Translator.Instance.GetText("leaderboards");
        TextMesh a = (transform.FindChild("animationRoot/Achievements/Txt").gameObject.GetComponent(typeof(TextMesh))) as TextMesh;
        a.text = Translator.Instance.GetText("achievements");
        ((TextMesh)(transform.FindChild("animationRoot/Close/Txt").gameObject.GetComponent(typeof(TextMesh)))).text = Translator.Instance.GetText("close");

        Transform leaderboardIcon = transform.FindChild("animationRoot/Leaderboards/UI_GooglePlayLeaderboards");
        // Places the icon right of the label using an estimate of the text width. For a
        // 12-character label, 12 * 0.35 * 0.5 + 0.5 = 2.6 units past the label's local x.
        leaderboardIcon.localPosition = new Vector3(l.transform.localPosition.x + (l.text.Length * 0.35f * 0.5f) + 0.5f, leaderboardIcon.localPosition.y, leaderboardIcon.localPosition.z);

        Transform achievementIcon = transform.FindChild("animationRoot/Achievements/UI_GooglePlayAchievements");
        achievementIcon.localPosition = new Vector3(a.transform.localPosition.x + (a.text.Length * 0.35f * 0.5f) + 0.5f, achievementIcon.localPosition.y, achievementIcon.localPosition.z);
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

    private void OnLeaderboardsRelease(UIButton button)
	{
        // Uses unscaled realtime, so the guard still works while game time is paused. A second tap
        // within one second of the last request, or of regaining focus, is dropped.
        if (Time.realtimeSinceStartup - lastRequestTimer <= 1f)
        {
            return;
        }

        lastRequestTimer = Time.realtimeSinceStartup;
		AudioManager.Instance.PlaySoundDuringPause("Click");

        Debug.Log("********** ShowLeaderBoard ");
        SA_Singleton<LeaderboardsManager>.instance.ShowLeaderBoard(LeaderboardsManager.LEADERBOARD_NAME);
    }

    private IEnumerator ShowLeaderboardUI()
    {
        yield return new WaitForSeconds(0.25f);
        SA_Singleton<LeaderboardsManager>.instance.ShowLeaderBoard(LeaderboardsManager.LEADERBOARD_NAME);
    }

    private void OnAchievementsRelease(UIButton button)
	{
        if (Time.realtimeSinceStartup - lastRequestTimer <= 1f)
        {
            return;
        }

        lastRequestTimer = Time.realtimeSinceStartup;
		AudioManager.Instance.PlaySoundDuringPause("Click");

        Debug.Log("********** ShowAchievementsUI ");
        SA_Singleton<AchievementsManager>.instance.ShowAchievementsUI();
	}

    private IEnumerator ShowAchievementsUI()
    {
        yield return new WaitForSeconds(0.25f);
        SA_Singleton<AchievementsManager>.instance.ShowAchievementsUI();
    }

    private void OnLogoutRelease(UIButton button)
	{
        // The window here is only half a second and the timestamp is not updated, so close and
        // logout are blocked only briefly after a request or a return to the app.
        if (Time.realtimeSinceStartup - lastRequestTimer < 0.5f)
        {
            return;
        }

		// closeRequest is set in the same call right after the disconnect, so Update's
		// disconnected check does not trigger a second close.
		SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
		closeRequest = true;
		AudioManager.Instance.PlaySoundDuringPause("Click");
		gameInterface.RemoveGooglePlayGamesPopup();
		if(pausing)
		{
            TimeManager.Instance.TimeSource.Resume();
		}
	}
	
	private void OnCloseRelease(UIButton button)
	{
        if (Time.realtimeSinceStartup - lastRequestTimer < 0.5f)
        {
            return;
        }

		closeRequest = true;
		AudioManager.Instance.PlaySoundDuringPause("Click");
		gameInterface.RemoveGooglePlayGamesPopup();
		if(pausing)
		{
            TimeManager.Instance.TimeSource.Resume();
		}
	}

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // Refreshing the timer on regained focus makes every handler's guard ignore taps that
            // land just as the app comes back.
            lastRequestTimer = Time.realtimeSinceStartup;
        }
    }
	
	private void Update()
	{
        // Polled every frame. If OnCloseRelease returns early because of its half-second guard,
        // closeRequest stays false and the close is retried on the next frame.
        if (SA_Singleton<LoginManager>.instance.IsPlayerConnected == false && !closeRequest)
        {
            OnCloseRelease(CloseButton);
        }
	}

	public void PlayEnterAnim()
	{
		// Re-arms Update's auto-close for this showing.
		closeRequest = false;
		
		animationUnpausable.PlayAnim("popupAnim");
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
	}
	
	public void PlayExitAnim()
	{
		((UINineSlice)transform.FindChild("animationRoot/bg").GetComponent(typeof(UINineSlice))).enabled = false;
	}
}
