using UnityEngine;


//used as a container for the generated points
class TronTrailSection
{
	public Vector3 point;
	public Vector3 upDir;
	public float time;

	public TronTrailSection()
	{}
	
	public TronTrailSection( Vector3 p, float t )
	{
		point = p;
		time = t;
	}
}

/// <summary>
/// Single use: StopWeaponTrail detaches this object and destroys it.
/// </summary>
public class WeaponTrailController : MonoBehaviour 
{
	public float trailTime = 1f;			//how long the main trail will last
	public float timeToTweenTo = 1f;		//how quickly to tween the values
	public float tweenSpeed = 1f;			//how quickly to tween the values

	public float fadeOutTime = .9f;		//The last part of the trail will fade out (can fade in aswell)
	public float fadeInTime;			//The first part of the trail will fade in
	
	
	private WeaponTrail trail;
	private bool following;
	private float lastT;
	
	public void StopWeaponTrail()
	{
		//move the weapon trail forward slightly to compensate for threat animations not playing to the very end
		gameObject.transform.position += gameObject.transform.forward * 0.25f;
		
		// Reparented to the level root so the fading trail stays where it was instead of following
		// the weapon.
		gameObject.transform.parent = LevelRoot.Instance.transform;
		trail.FadeOut( fadeOutTime ); 
		// Destroyed 0.1 s after the fade ends, e.g. 0.9 + 0.1 = 1.0 s with the defaults.
		Destroy( gameObject, fadeOutTime + 0.1f );
	}
	
	//Function called to reset the trail and start following
	public void StartWeaponTrail()
	{
		following = true;
		
		trail.SetTime( 0.1f, .8f, tweenSpeed );
		trail.StartTrail( trailTime, fadeInTime );
		
		//update manually once to get back into trail mode quickly
		lastT = TimeManager.GetTime - 0.0001f;
		
		firstTime = true;
		Update();
	}
	
	void Awake()
	{
		trail = gameObject.GetComponent<WeaponTrail>();
		// Rotating about the local forward axis leaves forward unchanged, so the 0.25 push in
		// StopWeaponTrail keeps its direction.
		transform.Rotate( Vector3.forward, 90f, Space.Self );
		following = false;
	}
	
	//Manually update the weapon trail in fixed time steps regardless of frame rate
	
	bool firstTime;
	void Update () 
	{
		// following is never reset in this class, so iteration runs until the object is destroyed.
		if ( !following )
			return;

		if(firstTime)
		{
			firstTime = false;
		}
		
		// Each pass advances lastT by 0.0033 s, so it ends at or just past the current time.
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
