using UnityEngine;


public class SwordWeaponTrailController : MonoBehaviour 
{
	public float trailTime = 1f;			//how long the main trail will last
	public float timeToTweenTo = 1f;		//how quickly to tween the values
	public float tweenSpeed = 1f;			//how quickly to tween the values
	public float fadeOutTime = .9f;		//The last part of the trail will fade out (can fade in aswell)
	public float fadeInTime;			//The first part of the trail will fade in


	private WeaponTrail trail;
	private bool following;
	private float lastT;
	bool firstTime;
	
	private float stopFollowingTime;

	
	void Awake()
	{
		trail = gameObject.GetComponent<WeaponTrail>();

		following = false;
		// -1 means no stop is pending; the check below relies on game time being positive.
		stopFollowingTime = -1;
	}

	public void StopWeaponTrail()
	{
		// Following continues after the stop until fadeOutTime has elapsed, so the fade still gets
		// drawn.
		stopFollowingTime = TimeManager.GetTime;
		trail.FadeOut( fadeOutTime );
	}

	public void StartWeaponTrail()
	{
		following = true;
		
		stopFollowingTime = -1;

		trail.SetTime( 0.1f, .8f, tweenSpeed );
		
		trail.StartTrail( trailTime, fadeInTime );


		// Starts just behind the current time so the catch-up loop runs at least once.
		lastT = TimeManager.GetTime - 0.0001f;
		
		firstTime = true;
		Update();
	}
	
	void Update () {
		if ( !following )
		{
			return;
		}
		
		if ( stopFollowingTime > 0f )
		{
			if ( TimeManager.GetTime - stopFollowingTime >= fadeOutTime )
			{
				stopFollowingTime = -1;
				following = false;
			}
		}
		
		if(firstTime)
		{
			firstTime = false;
		}
		
		// Steps the trail in fixed 0.0033 s increments up to the current time; a 0.0167 s frame
		// gives about 5 iterations.
		while ( lastT < TimeManager.GetTime )
		{
			if ( trail.time > 0 )
			{
				trail.Itterate(lastT);	 
			}
			else
			{
				trail.ClearTrail();
			}
			
			lastT += .0033f;
		}
		
		trail.UpdateTrail( lastT, TimeManager.GetDeltaTime );
	}
}
