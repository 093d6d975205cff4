/*
 * Popup telling the player there are not enough coins, driven by one animation clip. StopAnimEvent
 * pauses the clip and RemoveMeEvent removes the popup. Close resumes the clip only while it is
 * paused, so the clip plays on to removal. Without an AnimationUnpausable, the clip speed is set
 * to 0 or 1 instead.
 */
using UnityEngine;

public class PopupNotEnoughCoins : MonoBehaviour 
{
	private GameInterface gameInterface;
	private Animation anim;
	private AnimationUnpausable animUnpausable;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((UITextField)(transform.FindChild("TheMasterBaloon/TEXT1").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("popup_not_enough_coins");
		
		((UITextField)(transform.FindChild("TheMasterBaloon/btClose/CLOSE").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("close");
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
	}
	
	private void OnCloseRelease(UIButton button)
	{
		// A tap while the clip is still playing is ignored, with no click sound.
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
			// Speed 0 holds the clip on its current frame until OnCloseRelease sets it back to 1.
			anim[anim.clip.name].speed = 0; //pauses the animation
		}
	}
	
	/// <summary>
	/// Disables the balloon's nine-slice before gameInterface removes the popup.
	/// </summary>
	private void RemoveMeEvent()
	{
		((UINineSlice)transform.FindChild("TheMasterBaloon").GetComponent(typeof(UINineSlice))).enabled = false;
		gameInterface.RemoveNotEnoughCoinsPopup();
	}

	public void PlayEnterAnim()
	{
		animUnpausable.PlayAnim(anim.clip.name);
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
	}
}
