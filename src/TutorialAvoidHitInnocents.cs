/*
 * Shows the avoid-hitting-innocents tutorial popup: Start localizes its label and plays the enter
 * clip with two sounds. A tap closes the popup once the clip has finished, resuming the
 * TimeManager time source first if it is paused.
 */
using UnityEngine;

public class TutorialAvoidHitInnocents : MonoBehaviour 
{
    private GameInterface gameInterface;

    private float showTime = -1;

	private AnimationUnpausable animationUnpausable;

    private void LocalizeTexts()
    {
        transform.FindChild("animationRoot/label").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_avoid_hit_innocents");
    }

	void Awake()
	{
		animationUnpausable = transform.FindChild("animationRoot").gameObject.GetComponent<AnimationUnpausable>();
	}

    // Use this for initialization
	void Start()
	{
        gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();

        LocalizeTexts();
		PlayEnterAnim();
	}

	void OnTapRelease(UIButton button)
	{
		// Taps count only once the component's default clip reaches normalizedTime 1; earlier taps
		// are ignored without a sound.
		if(animationUnpausable.anim[animationUnpausable.anim.clip.name].normalizedTime < 1.0f)
		{
			return;
		}
        AudioManager.Instance.PlaySoundDuringPause("Click");

		if(TimeManager.Instance.TimeSource.IsPaused)
		{
			TimeManager.Instance.TimeSource.Resume();
		}

        gameInterface.RemoveTutorialAvoidHitInnocentsPopup();        
	}

	public void PlayEnterAnim()
    {		
		animationUnpausable.PlayAnim("avoidHitInnocentsEnterAnim");
		
		AudioManager.Instance.PlaySoundDuringPause(("Whoosh4"));
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
	}
}
