/*
 * Plays an Animation clip by setting its time from real time rather than game time, so playback
 * does not depend on Time.timeScale. The clip's own speed is held at zero, and Update samples the
 * clip each frame. PlayAnim starts a run, and PauseAnim and ResumeAnim hold and shift that run.
 * Listed events fire as playback passes their times.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationUnpausable : MonoBehaviour {
	[System.Serializable]
	public class myAnimEvent {
		public string functionName;
		public float time;
		public string parameters;
	}
	
	public Animation anim;
	public List< myAnimEvent > animE;
	
	private string animName;
	private float animLength;
	private float lengthInv;
	
	private float startTime = -1;
	private float pausedTime = -1;
	private bool paused = false;
	private float prevFrame = 0;

	private AnimationEvent[] animEvents;

	public void PlayAnim( string _animName) {
		if( anim.GetClip(_animName) == null ) {
			Debug.LogError("clip " + _animName + " doesn't exist " + name);
		}
		animName = _animName;
		startTime = Time.realtimeSinceStartup;
		anim[animName].speed = 0.0f;
		anim[animName].time = 0.0f;
		
		anim.Play (animName);
		anim.Sample();
		
		animLength = anim[animName].length;
		lengthInv = 1.0f / animLength;
		
		paused = false;
		prevFrame = 0.0f;
	}
	
	void Start () {
	}
	
	public bool IsPaused {
		get {
			return paused;
		}
	}
	
	public void PauseAnim() {
		if(startTime < 0)
			return;
		
		if(paused)
			return;

		paused = true;
		pausedTime = Time.realtimeSinceStartup;
	}
	
	public void ResumeAnim() {
		if(startTime < 0)
			return;
		
		if(!paused)
			return;
		
		paused = false;
		
		// Moving the start later by the paused span keeps the elapsed play time unchanged: if
		// paused at 2.0s and resumed at 5.0s, the start moves 3.0s later.
		startTime += Time.realtimeSinceStartup - pausedTime;
	}
	
	void Update () {
		if(startTime > 0) {
			if(paused) {
				return;
			}				
			float t = (Time.realtimeSinceStartup - startTime) * lengthInv;
			if(t > 1.0f) {
				t = 1.0f;
				startTime = -1;
			}
			
			anim[animName].time = t * animLength;
			anim.Sample();
			
			int numAnimEvents = animE.Count;
			for(int i=0; i<numAnimEvents; i++) {
				myAnimEvent e = animE[ i ];
				
				// Each event fires in the frame whose interval from the previous sampled time,
				// exclusive, to the current time, inclusive, contains its time.
				if(e.time > prevFrame && e.time <= t * animLength) {
					(anim.gameObject).SendMessage(e.functionName, e.parameters);
				
					anim[animName].time = e.time;
				}
			}
			
			prevFrame = t * animLength;
		}
		
	
	}
}
