/*
 * Saves the playback time of whichever clip is playing when OnPauseAnim is called, and
 * OnResumeAnim replays that clip from the saved time at speed 1.
 */
using UnityEngine;

public class AnimationResumable : MonoBehaviour {
	private Animation anim;
	private string animName;
	
	private float timeBeforDisable = -1.0f;
	
	void Awake() {
		anim = GetComponent<Animation>().animation;
	}
	
	public void OnPauseAnim() {
		// The -1 marks that nothing was playing, so a later OnResumeAnim does nothing.
		timeBeforDisable = -1.0f;
		
		if(anim != null && anim.isPlaying) {
			foreach(AnimationState state in anim) if(anim.IsPlaying(state.name)) animName = state.name;
			// Stores the time of the clip that is playing.
			timeBeforDisable = anim[ animName ].time;
		}
	}
	
	public void OnResumeAnim() {
		if( timeBeforDisable >= 0 ) {
			anim[ animName ].speed = 1;
			anim[ animName ].time = timeBeforDisable;
			anim.Play(animName);
		}
	}
}
