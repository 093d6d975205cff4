/*
 * Moves a character along a list of waypoints with a state machine and an Animator. It waits,
 * appears at the first waypoint, pauses, walks to each next waypoint and pauses again, then leaves
 * after the last one. Each frame, Update clears moveVector, lets the current state's Exec method
 * set it, then applies it scaled by frame time, smooths the rotation and feeds Speed, Hit and
 * Wounded to the Animator. A first hit while the game is Playing reports an innocent hit to the
 * camera object and switches to Dead. Once the death animation ends, it notifies GameManager and
 * unspawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeishaController : FSM_
{
	/// <summary>
	/// Static, so it is shared by every instance; SpawnEnter reads it to pick the Stay2 idle
	/// animation over Stay.
	/// </summary>
	public static bool IsLevelBonusWindow = false;

	public float speed = 1.5f;
	private Entity entity;
	public GameObject hitFx;
	public GameObject deathFx;
	public Collider enemyCollider;
	List<GameObject> wayPointList = null;
	/// <summary>
	/// Index into wayPointList, starting at 0 as the spawn point. MovingExec reads index-1, so
	/// Moving is only entered after StoppedExec has raised it to at least 1.
	/// </summary>
	int currenWayPoint;
	
	/// <summary>
	/// Set on the first Update only, so OnEnable and OnDisable change State only after Start has
	/// registered the states.
	/// </summary>
	bool	initialized = false;
	bool	wounded		= false;
	/// <summary>
	/// Holds -1 when idle; set to the hit time in OnHit and reset to -1 by Update 0.25 s later.
	/// </summary>
	float	hitTime		= 0.0f;
	Vector3	moveVector;
	bool	watchCam	= false;
	GameObject camRef;
	float	stopTime		= 0.0f;
	float	stateEnterTime	= 0.0f;
	bool	firstFrame		= true;
	Quaternion prevRot;
	/// <summary>
	/// Horizontal velocity per second, before deltaTime scaling; drives the Speed parameter and
	/// entity.SpeedVector.
	/// </summary>
	Vector3 speedVector		= new Vector3(0.0f,0.0f,0.0f);
	float	enemySpeed		=	0.0f;

	GameManager gameManager = null;

	// states handling
	public static int Void		= -100;
	public static int Spawn		= 1;
	public static int Moving	= 2;
	public static int Stopped	= 3;
	public static int Unspawn	= 4;
	public static int WaitForSpawn = 5;
	public static int Dead      = 6;


	// gfx names
	static private int gfxStay1State	= Animator.StringToHash("GeishaLocomotionLayer.Stay");
	static private int gfxStay2State	= Animator.StringToHash("GeishaLocomotionLayer.Stay2");
	static private int gfxHitState		= Animator.StringToHash("GeishaLocomotionLayer.InnocentDeath");

	
	// components
	Health health;
	Animator anim;
	AnimatorStateInfo locomotioState;
	bool		hitAnimFlag		= false;
	string		runAudioSourceId;
	AudioSource	runAudioSource	= null;
	SkinnedMeshRenderer skinnedMeshRenderer;

	Vector3 stoppedPos;
	
	// Use this for initialization
	private void Start()
	{
		camRef = GameObject.FindGameObjectWithTag("MainCamera");

		AddState( Void, null, null, null );

		AddState( WaitForSpawn, "WaitForSpawnEnter", "WaitForSpawnExec", "WaitForSpawnExit" );
		AddState( Spawn,		"SpawnEnter",        "SpawnExec",        "SpawnExit"        );
		AddState( Moving,		"MovingEnter",       "MovingExec",       "MovingExit"       );
		AddState( Stopped,		"StoppedEnter",      "StoppedExec",      "StoppedExit"      );
		AddState( Dead,		    "DeadEnter",         "DeadExec",         "DeadExit"         );
		AddState( Unspawn,		"UnspawnEnter",      "UnspawnExec",      "UnspawnExit"      );

		anim = GetComponent<Animator>();

		State = WaitForSpawn;
	}

	private void Awake()
	{
		base.Awake();
		anim = GetComponent<Animator>();
		entity = GetComponent<Entity>();

		locomotioState = anim.GetCurrentAnimatorStateInfo(0);
		skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

		health = GetComponent<Health>();

		currenWayPoint = 0;

		GameObject obj = GameObject.FindGameObjectWithTag("gameManagers");
		if(obj!=null)
		{
			gameManager = obj.GetComponent<GameManager>();

		}
	}


	/// <summary>
	/// Resets per-spawn data so a re-enabled object starts at waypoint 0, unwounded and invisible
	/// until SpawnEnter turns the mesh back on.
	/// </summary>
	private void OnEnable()
	{
		firstFrame = true;
		health.Reset();

		currenWayPoint = 0;
		wounded        = false;
		hitTime        = -1;

		skinnedMeshRenderer.enabled = false;

		anim.SetFloat ( "Speed", 0.0f );
		anim.SetBool  ( "Hit",   false );
		anim.SetBool  ( "Wounded", false );

		hitAnimFlag = false;

		if(initialized)
			State = WaitForSpawn;
	}

	private void OnDisable()
	{
		if(initialized)
			State = Void;
	}

	// Update is called once per frame
	void Update()
	{
		// The first frame only marks initialization, so the state machine starts running on the
		// next frame.
		if(!initialized)
		{
			initialized = true;
			return;
		}

		if(!anim)
			return;

		// Cleared every frame and set only by MovingExec and StoppedExec; any other state leaves
		// the character in place.
		moveVector = new Vector3(0.0f, 0.0f, 0.0f);

		if(!entity.IsActive)
			return;

		UpdateFSM( TimeManager.GetTime );

		// UpdateFSM can deactivate the entity through Finished, so the check is repeated before
		// moving.
		if(!entity.IsActive)
			return;

		if(hitTime>0)
		{
			if(TimeManager.GetTime - hitTime >= 0.25f)
				hitTime = -1;
		}

		// Example: MovingExec at speed 1.5 gives a magnitude of 1.5, so UpdateAnimations sends
		// Speed = Clamp01(1.5 * 0.4) = 0.6.
		speedVector = new Vector3( moveVector.x, 0.0f, moveVector.z );

		moveVector *= Time.deltaTime;

		transform.position += moveVector;

		if(watchCam)
		{
			Vector3 p =	camRef.transform.position - transform.position;
			p.y = 0;
			transform.LookAt( transform.position + p );
		}

		// The first frame copies the rotation directly, so the smoothing below does not start from
		// a stale rotation.
		if(firstFrame)
		{
			prevRot		= transform.rotation;
			firstFrame	= false;
		}
		else
		{
			// At a delta time of 0.02 s the factor is 0.15, so each frame closes 15% of the
			// remaining turn.
			prevRot = Quaternion.Lerp (prevRot, transform.rotation, TimeManager.GetDeltaTime * 7.5f);
			transform.rotation = prevRot;
		}

		UpdateAnimations();

		entity.SpeedVector = speedVector;
	}

	void UpdateAnimations()
	{
		if(State == Void)
			return;

		if(State == WaitForSpawn)
			return;

		locomotioState = anim.GetCurrentAnimatorStateInfo(0);

		bool hit = false;

		float speed = 0.0f;

		if(State == Moving)
			speed = Mathf.Clamp01( speedVector.magnitude * 0.4f );

		if(State == Spawn || State == Unspawn)
			hitAnimFlag = false;

		// Once the Animator has entered the hit state, the Hit flag is dropped so the hit
		// animation is not requested again.
		if(hitAnimFlag && locomotioState.nameHash == gfxHitState)
			hitAnimFlag = false;
		
		hit = hitAnimFlag;

		anim.SetFloat ("Speed", speed);
		anim.SetBool  ("Hit", hit);
		anim.SetBool  ("Wounded", wounded);
	}

	void OnHit( Health.HitData hitData )
	{
	    if(!initialized)
			return;

		if (gameManager.GameState != GameManager.GameStates.Playing) 
			return;

		// Only the first hit reports to the camera and enters Dead; later hits only refresh
		// hitTime, the hit flag and the effect.
		if(!wounded)
		{
			Health.HitData hd = new Health.HitData();
			hd.pos			  = transform.position;
			hd.hitDamageValue = 1;
			hd.hitBy		  = Health.HitBy.INNOCENT_HIT;
			camRef.SendMessage( "OnHit", hd, SendMessageOptions.DontRequireReceiver );
		    State = Dead;
		}
		
		wounded = true;
		hitTime = TimeManager.GetTime;

		hitAnimFlag = true;

		if(hitFx!=null)
		{
			ParticleSystem ps = Object.Instantiate(hitFx.renderer.particleSystem, hitData.pos, Quaternion.identity) as ParticleSystem;
			ps.Play();
			Object.Destroy(ps.gameObject, 4.0f);
		}
	}

	/// <summary>
	/// Resets the Animator to the Stay idle so the next spawn starts from it, then deactivates and
	/// unspawns the entity.
	/// </summary>
	void Finished()
	{
		anim.Play(gfxStay1State, 0);

		entity.IsActive = false;
		entity.UnSpawn();
	}



	void WaitForSpawnEnter(float time)
	{
	}

	/// <summary>
	/// Spawning waits until the Animator has left the hit state, so a new spawn never begins during
	/// the death animation.
	/// </summary>
	void WaitForSpawnExec(float time)
	{
		anim.speed = 1.0f;
		locomotioState = anim.GetCurrentAnimatorStateInfo(0);

		bool hitAnim = (locomotioState.nameHash == gfxHitState);

		if(!hitAnim)
			State = Spawn;
	}

	void WaitForSpawnExit(float time)
	{
	}

	void SpawnEnter( float time )
	{
		stateEnterTime = time;
		watchCam       = true;

		// SpawnExit turns the collider back on when the state changes to Stopped at the end of
		// this method.
		enemyCollider.enabled = false;

		EnemyWayPointDescr edw = wayPointList[currenWayPoint].GetComponent< EnemyWayPointDescr >();
		if( edw != null && edw.spawnSmokeEffect != null )
		{
			ParticleSystem ps = Object.Instantiate( edw.spawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity) as ParticleSystem;

			ps.Play();
			Object.Destroy(ps.gameObject, 4.0f);
		}

		anim.Play( IsLevelBonusWindow ? gfxStay2State : gfxStay1State, 0);

		skinnedMeshRenderer.enabled = true;
		State = Stopped;
	}

	void SpawnExec( float time )
	{
	}

	void SpawnExit(float time)
	{
		enemyCollider.enabled = true;
	}


	void DeadEnter( float time )
	{
		enemyCollider.enabled = false;
		stateEnterTime        = time;
		enemySpeed            = 0.0f;
	}

	void DeadExec(float time)
	{
		// Uses the state info UpdateAnimations read last frame; a normalizedTime of 1 or more
		// means the hit animation has played through once.
		if(locomotioState.nameHash == gfxHitState)
		{
			if(locomotioState.normalizedTime >= 1.0f)
			{
				if(deathFx!=null)
				{
					ParticleSystem ps = Object.Instantiate(deathFx.renderer.particleSystem, transform.position + Vector3.up*1.25f, Quaternion.identity) as ParticleSystem;
					ps.Play();
					Object.Destroy(ps.gameObject, 4.0f);

					AudioManager.Instance.Play3DSound( gameObject, "NinjaPuff", false );
				}

				gameManager.NotifyEnemyDead( gameObject );

				// Leaving Dead first lets DeadExit restore the collider before Finished
				// deactivates the entity.
				State = Void;
				Finished();
			}
		}
	}

	void DeadExit(float time)
	{
		enemyCollider.enabled = true;
	}



	
	void UnspawnEnter( float time )
	{
		stateEnterTime        = time;
		watchCam			  = true;

		enemyCollider.enabled = false;

		Finished();	
	}

	void UnspawnExec( float time )
	{
	}

	void UnspawnExit(float time)
	{
	}


	

	void MovingEnter( float time )
	{
		stateEnterTime        = time;
		watchCam			  = false;


		runAudioSourceId = AudioManager.Instance.Play3DSound( gameObject, "NinjaRun", true );
		runAudioSource   = AudioManager.Instance.Get3DSoundAudioSource( runAudioSourceId );

		MovingExec( time );
	}

	void MovingExec( float time )
	{
		Vector3 targetPos       = wayPointList[currenWayPoint].transform.position;
		Vector3 prevTargetPos   = wayPointList[currenWayPoint-1].transform.position;


		// v is the direction from the previous waypoint to the target, and p points from the
		// character to the target. A dot product of zero or less means the target has been reached
		// or passed. Example: previous (0,0,0), target (10,0,0), character at (10.2,0,0) gives p =
		// (-0.2,0,0) and a dot of -0.2, so the state becomes Stopped.
		Vector3 v               = targetPos - prevTargetPos;
		v.y                     = 0;
		v.Normalize();

		Vector3 p               = targetPos - transform.position;
		p.y                     = 0;
		
		float res               = Vector3.Dot( p, v );

		if(res<=0)
		{
			State = Stopped;
			return;
		}

		transform.LookAt( transform.position + p );

		// Example: enemySpeed 1.5 gives 3.0 when wounded and 0.45 while the hit animation plays;
		// pitch is then 3.0 * 0.38 = 1.14.
		float localSpeed        = enemySpeed * ( wounded ? 2.0f : 1.0f ) * ( locomotioState.nameHash == gfxHitState ? 0.15f : 1.0f );

		moveVector              = p.normalized * localSpeed;

		// While the Stay idle animation is still playing at the start of a walk, movement runs at
		// 40%.
		if(locomotioState.nameHash == gfxStay1State)
			moveVector *= 0.4f;

		if(runAudioSource != null)
			runAudioSource.pitch = localSpeed * 0.38f;

	}

	void MovingExit(float time)
	{
		if(AudioManager.Instance != null)
			AudioManager.Instance.Free3DSound( runAudioSourceId );
	}


	void StoppedEnter( float time )
	{
		stoppedPos			  = transform.position;

		stateEnterTime        = time;
		stopTime              = 0.0f;
		
		// The waypoint's own speed, if positive, replaces the inspector speed for the next walk.
		// Its stopTime sets the pause, which is zero when wounded so the character moves on at
		// once.
		enemySpeed            = speed;

		EnemyWayPointDescr edw = wayPointList[currenWayPoint].GetComponent< EnemyWayPointDescr >();
		if(edw != null)
		{
			if(edw.speed>0)
				enemySpeed = edw.speed;
			
			stopTime = edw.stopTime;
			
			if(wounded)
			{
				stopTime = 0.0f;
			}
		}

		if(!wounded)
			watchCam = true;

		// With no pause, Exec runs now, so the next state is chosen in the same frame.
		if(stopTime <= 0.0f)
            StoppedExec( time );	
	}

	void StoppedExec( float time )
	{
		Vector3 p =	stoppedPos - transform.position;
		p.y = 0;

		// If the character is pushed more than 0.25 units from where it stopped, it drifts back at
		// 10% of enemySpeed.
		if( p.magnitude > 0.25f )
		{
			moveVector = p.normalized * enemySpeed * 0.1f;
		}

		// Example: with stopTime 2, the character leaves once more than 2 seconds have passed
		// since StoppedEnter.
		if( time - stateEnterTime > stopTime )
		{
			// The last waypoint ends the route with Unspawn; otherwise the index advances before
			// Moving reads it.
			if( currenWayPoint < wayPointList.Count - 1 )
			{
				++currenWayPoint;
				State = Moving;
			}
			else
            {
				State = Unspawn;	
			}
		}
	}
	
	void StoppedExit( float time )
	{
	}


	public int CurrenWayPoint 
	{
		get{ return currenWayPoint; }
	}
	
	/// <summary>
	/// Must be assigned before spawning, with at least one entry, since SpawnEnter and StoppedEnter
	/// index it directly.
	/// </summary>
	public List<GameObject> WayPointList 
	{
		set
		{ 
			wayPointList = value;
		}

		get{ return wayPointList; }
	}
}
