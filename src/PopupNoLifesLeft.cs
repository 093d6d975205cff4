/*
 * Popup telling the player no lifes are left, driven by one animation clip. StopAnimEvent pauses
 * the clip, and RemoveMeEvent ends it by removing the popup. Close only acts while the clip is
 * paused, resuming it so it can play on to removal. Without an AnimationUnpausable, pausing and
 * resuming are done by setting the clip speed. The free-life button is shown at Start only if a
 * rewarded video is ready.
 */
using UnityEngine;

public class PopupNoLifesLeft : MonoBehaviour 
{
	private GameInterface gameInterface;
	private Animation anim;
	private AnimationUnpausable animUnpausable;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((UITextField)(transform.FindChild("TheMasterBaloon/TEXT1").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("popup_no_life_left");
		
		((UITextField)(transform.FindChild("TheMasterBaloon/btClose/CLOSE").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("close");
		((UITextField)(transform.FindChild("TheMasterBaloon/FreeLife/FreeLifeButton/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("get_a_free_life");
	}
	
	private void Awake()
	{
		anim = (gameObject.GetComponent(typeof(Animation)) as Animation);
		animUnpausable = (gameObject.GetComponent(typeof(AnimationUnpausable)) as AnimationUnpausable);
	}
	
	// Use this for initialization
	private void Start () 
	{
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent(typeof(GameInterface)) as GameInterface;
		
		LocalizeTexts();
		
		// Checked once at Start, so the button does not appear later if a video becomes ready
		// afterwards.
		transform.FindChild("TheMasterBaloon/FreeLife").gameObject.SetActive(AdsManager.Instance.IsUnityAdsRewardedVideoReady());
	}
	
	private void OnFreeLifeRelease(UIButton button)
	{
		AdsManager.Instance.ShowUnityAdsRewardedVideo();
		
		// Hides the pressed button so the video cannot be requested twice from this popup.
		button.gameObject.SetActive(false);
	}
	
	private void OnCloseRelease(UIButton button)
	{
		// Taps while the clip is still playing do nothing, not even the click sound.
		if(animUnpausable != null)
		{
			if(animUnpausable.IsPaused)
			{
				AudioManager.Instance.PlaySoundDuringPause("Click");
				
				animUnpausable.ResumeAnim();
			}
		}
		else if(anim[anim.clip.name].speed <= 0)
		{
			AudioManager.Instance.PlaySoundDuringPause("Click");
			
			anim[anim.clip.name].speed = 1; //resume the animation
		}
	}
	
	private void StopAnimEvent()
	{
		if(animUnpausable != null)
		{
			animUnpausable.PauseAnim();
		}
		else
		{
			anim[anim.clip.name].speed = 0; //pauses the animation
		}
	}
	
	/// <summary>
	/// Disables the balloon's nine-slice, then asks gameInterface to remove the popup.
	/// </summary>
	private void RemoveMeEvent()
	{
		((UINineSlice)transform.FindChild("TheMasterBaloon").GetComponent(typeof(UINineSlice))).enabled = false;
		gameInterface.RemoveNoLifesLeftPopup();
	}

	public void PlayEnterAnim()
	{
		// The clip is looked up by name from the plain Animation component, and
		// AnimationUnpausable plays it.
		animUnpausable.PlayAnim(anim.clip.name);
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
	}
}
