/*
 * Shows the avoid-weapons-hit tutorial popup: Awake caches the AnimationUnpausable on the
 * animationRoot child, and Start localizes the label and plays the enter clip. Once that clip has
 * finished, a tap closes the popup.
 */
using UnityEngine;

public class TutorialAvoidWeaponsHit : MonoBehaviour 
{
    private GameInterface gameInterface;

    private float showTime = -1;

    private AnimationUnpausable animationUnpausable;

    private void LocalizeTexts()
    {
        transform.FindChild("animationRoot/label").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_avoid_weapons_hit");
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
        // Ignores taps until the default clip ends; after that it plays a click, resumes the time
        // source if it is paused, and asks GameInterface to remove this popup.
        if (animationUnpausable.anim[animationUnpausable.anim.clip.name].normalizedTime < 1.0f)
        {
            return;
        }
        AudioManager.Instance.PlaySoundDuringPause("Click");

        if (TimeManager.Instance.TimeSource.IsPaused)
        {
            TimeManager.Instance.TimeSource.Resume();
        }

        gameInterface.RemoveTutorialAvoidWeaponsHitPopup();        
	}

	public void PlayEnterAnim()
    {
        animationUnpausable.PlayAnim("avoidHitInnocentsEnterAnim");

        AudioManager.Instance.PlaySoundDuringPause(("Whoosh4"));
        AudioManager.Instance.PlaySoundDuringPause("PopUp");
	}
}
