/*
 * Drives one enemy along a list of waypoint objects with a state machine whose states Start
 * registers by name as Enter/Exec/Exit handlers, and which Update runs every frame through
 * UpdateFSM. The Exec handlers only set moveVector as a velocity. Update then scales it by the
 * frame time, moves the transform and smooths the rotation, and UpdateAnimations turns the current
 * state and the hit, shoot, jump and unspawn flags into Animator parameters. EnemyWayPointDescr
 * components on the waypoints choose the spawn style, speed, pause, shot, jump, teleport and loop.
 * Hits arrive through OnHit, animation events fire the shots, and Finished hands the entity back
 * through entity.UnSpawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyController : FSM_ {
	/// <summary>
	/// State ids passed to AddState and assigned to State. Void is registered with empty handler
	/// names, and Finished and OnDisable put the machine in it.
	/// </summary>
	public static int Void = -100;
	public static int Spawn = 1;
	public static int Moving = 2;
	public static int Stopped = 3;
	public static int Jump = 4;
	public static int GoToPlayer = 5;
	public static int Attack = 6;
	public static int Dead = 7;
	public static int Unspawn = 8;
	public static int WaitForSpawn = 9;
	public static int Teleport = 10;

	/// <summary>
	/// Animator state hashes in layer.state form. The code compares them with the nameHash of the
	/// cached AnimatorStateInfo values to tell which clip a layer is playing, and passes some of
	/// them to anim.Play.
	/// </summary>
	private static int gfxSpawnState = Animator.StringToHash("LocomotionLayer.Spawn");
	private static int gfxStayState = Animator.StringToHash("LocomotionLayer.Stay");
	private static int gfxLandState = Animator.StringToHash("LocomotionLayer.Atterraggio");
	private static int gfxShotState = Animator.StringToHash("ShootLayer.Lancio");
	private static int gfxShotEmptyState = Animator.StringToHash("ShootLayer.Empty");
	private static int gfxShotMirrorState = Animator.StringToHash("ShootLayer.LancioDx");
	private static int gfxRotatingState = Animator.StringToHash("RotatingLayer.BodyRotation");//rotating layer (cambio direzione di corsa)
	private static int gfxHitState = Animator.StringToHash("HitLayer.Subita");
	private static int gfxDieState = Animator.StringToHash("FinishLayer.Morte");
	private static int gfxUnspawnState = Animator.StringToHash("FinishLayer.Unspawn");
	
	public GameObject hitFx;
	public GameObject deathFx;
	public GameObject teleportFx;
	public Collider enemyCollider;

	Entity entity;

	private List<GameObject> wayPointList;
	/// <summary>
	/// Index into wayPointList of the waypoint being approached or stood at. Awake and OnEnable
	/// reset it to 0.
	/// </summary>
	private int currenWayPoint;
	/// <summary>
	/// Index of the waypoint just left, -1 until StoppedExec or TeleportExec first advances. Moving
	/// and Jump index the list with it, and they are only entered after such an advance.
	/// </summary>
	private int prevWayPoint;

	public float speed = 1.5f;

	private bool initialized;

	/// <summary>
	/// Game time of the last hit, or -1. Update clears it 0.25 s after the hit.
	/// </summary>
	private float hitTime;
	/// <summary>
	/// Hit direction scaled by damage times 2, so a dir of (1,0,0) with damage 3 gives (6,0,0).
	/// DeadEnter turns it into the horizontal knock-back velocity.
	/// </summary>
	private Vector3 hitVector;
	private Vector3 hitDir;
	/// <summary>
	/// Horizontal part of the last hit direction. DeadExec faces the body away from it while dying,
	/// and a zero value leaves the rotation as it is.
	/// </summary>
	private Vector3 hitDirFlat = new Vector3();

	/// <summary>
	/// Velocity in units per second written by the current state's Exec. Update zeroes it before
	/// UpdateFSM and then applies it scaled by Time.deltaTime.
	/// </summary>
	private Vector3 moveVector;

	/// <summary>
	/// When true, Update turns the enemy about the Y axis to face the main camera after the state
	/// has moved it.
	/// </summary>
	private bool watchCam;
	private GameObject camRef;

	private EnemyWayPointDescr.Weapon shootWeapon;
	/// <summary>
	/// Game time at which the next shot is armed, or -1 for none. When that time is reached,
	/// Stopped, Moving or Jump sets shootAnimFlag and resets this value.
	/// </summary>
	private float shootTime;

	/// <summary>
	/// Seconds to stay in Stopped or Teleport before advancing, copied from the current waypoint.
	/// With 0 the state advances as soon as any time has passed.
	/// </summary>
	private float stopTime;

	private float stateEnterTime;

	/// <summary>
	/// Set by OnEnable so that the next Update takes the current rotation as the smoothing start
	/// instead of lerping from an old one.
	/// </summary>
	private bool firstFrame;
	private Quaternion prevRot;

	/// <summary>
	/// Horizontal velocity before frame scaling. It drives the Speed parameter and is published to
	/// entity.SpeedVector.
	/// </summary>
	Vector3 speedVector;
	/// <summary>
	/// Horizontal knock-back velocity while dead, decayed toward zero each frame in DeadExec.
	/// </summary>
	Vector3 deadVel = new Vector3();

	/// <summary>
	/// Position captured on entering Stopped or Teleport. Those states pull the enemy back toward
	/// it when it drifts more than 0.25 units away.
	/// </summary>
	private Vector3 stoppedPos;

	public int CurrenWayPoint {
		get {
			return currenWayPoint;
		} 
	}

    public int PrevWayPoint
    {
        get
        {
            return prevWayPoint;
        }
    }
	
	/// <summary>
	/// Gets or sets the way points.
	/// THIS SET METHOD MUST BE USED AFTER LOADING A NEW LEVEL
	/// </summary>
	/// <value>
	/// The way point list.
	/// </value>
	public List<GameObject> WayPointList {
		get { 
			return wayPointList; 
		}
		set {
			wayPointList = value;
		}
	}

	/// <summary>
	/// Speed used by the current state. It is speed by default, the waypoint's speed when that is
	/// positive, four times speed in GoToPlayer and Attack, and 0 when dead.
	/// </summary>
	float enemySpeed;

	/// <summary>
	/// Launch velocity from CalculateJumpSpeed, then integrated with gravity on each Jump frame and
	/// used as the move velocity.
	/// </summary>
	private Vector3 jumpSpeed;

	private GameManager gameManager;
	private Health health;

	private EnemyShurikenLauncher enemyShurikenLauncher;
	private EnemyBombLauncher enemyBombLauncher;

	Animator anim;

	AnimatorStateInfo locomotioState;
	AnimatorStateInfo shootState;
	AnimatorStateInfo faceState;
	AnimatorStateInfo hitState;
	AnimatorStateInfo finishState;

	//state flag (API for animations)
	bool hitAnimFlag;
	bool shootAnimFlag;
	bool jumpAnimFlag;
	/// <summary>
	/// Sent as JumpLoopAnim: 0 by default, and 1 when the waypoint the jump starts from asks for
	/// JUMP2.
	/// </summary>
	int jumpLoopAnimType;
	bool unspawnAnimFlag;
	/// <summary>
	/// True while stopped at a waypoint whose next leg is a jump. UpdateAnimations then turns off
	/// the Face parameter.
	/// </summary>
	bool willJump;

	string runAudioSourceId;		//persistent run audio source
	AudioSource runAudioSource;	//run audio source (this audio source is private to each enemy: in no way could it be aliased)

	SkinnedMeshRenderer[] skinnedMeshRenderers;

	float jumpCoeff;	//controls jump speed

	/// <summary>
	/// Highest y reached in the current jump, starting from the -100 marker. JumpExec uses it as
	/// the top of the landing blend.
	/// </summary>
	float jumpHeight;

	/// <summary>
	/// Lets the landing sound play only once per jump.
	/// </summary>
	bool landSndDone;

	/// <summary>
	/// Solves the launch velocity that reaches target exactly timeToTarget seconds later under
	/// Physics.gravity. The horizontal speed is distance over time, and the vertical speed is y/t +
	/// g·t/2. From (0,0,0) to (3,0,4) in 1 s with g of 9.81, xz is 5, so the result is (3, 4.905,
	/// 4). JumpEnter always passes a positive time.
	/// </summary>
	private static Vector3 CalculateJumpSpeed(Vector3 origin, Vector3 target, float timeToTarget) {
		Vector3 toTarget = target - origin;
		Vector3 toTargetXZ = toTarget;
		toTargetXZ.y = 0;
		
		float y = toTarget.y;
		float xz = toTargetXZ.magnitude;
		
		float t = timeToTarget;
		float v0y = y / t + 0.5f * Physics.gravity.magnitude * t;
		float v0xz = xz / t;
		
		Vector3 result = toTargetXZ.normalized;
		result *= v0xz;
		result.y = v0y;

		return result;
	}


	/// <summary>
	/// Caches the components and the Animator layer infos; UpdateAnimations refreshes those infos
	/// every frame. gameManager stays null if no object carries the gameManagers tag.
	/// </summary>
	void Awake () {
		base.Awake();

		//cache for performances
		anim = GetComponent<Animator>();
		enemyShurikenLauncher = GetComponent<EnemyShurikenLauncher>();
		enemyBombLauncher = GetComponent<EnemyBombLauncher>();
		entity = GetComponent<Entity>();
		locomotioState = anim.GetCurrentAnimatorStateInfo(0);
		shootState = anim.GetCurrentAnimatorStateInfo(2);
		hitState = anim.GetCurrentAnimatorStateInfo(3);
		finishState = anim.GetCurrentAnimatorStateInfo(4);
		skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		health = GetComponent<Health>();

		currenWayPoint = 0;
		prevWayPoint = -1;

		GameObject gm = GameObject.FindGameObjectWithTag("gameManagers");
		if(gm != null) {
			gameManager = gm.GetComponent<GameManager>();
		}
	}

	/// <summary>
	/// Registers every state with its handler names and then enters WaitForSpawn. OnEnable and
	/// OnDisable switch states only after the first Update, so this is the first state of a new
	/// instance.
	/// </summary>
	void Start(){
		camRef = GameObject.FindGameObjectWithTag("MainCamera");

		AddState(Void, string.Empty, string.Empty, string.Empty);
		AddState(WaitForSpawn, "WaitForSpawnEnter", "WaitForSpawnExec", "WaitForSpawnExit");
		AddState(Spawn, "SpawnEnter", "SpawnExec", "SpawnExit");
		AddState(Moving, "MovingEnter", "MovingExec", "MovingExit");
		AddState(Stopped, "StoppedEnter", "StoppedExec", "StoppedExit");
		AddState(Jump, "JumpEnter", "JumpExec", "JumpExit");
		AddState(GoToPlayer, "GoToPlayerEnter", "GoToPlayerExec", "GoToPlayerExit");
		AddState(Attack, "AttackEnter", "AttackExec", "AttackExit");
		AddState(Dead, "DeadEnter", "DeadExec", "DeadExit");
		AddState(Unspawn, "UnspawnEnter", "UnspawnExec", "UnspawnExit");
		AddState(Teleport, "TeleportEnter", "TeleportExec", "TeleportExit");
		
		//get cached value to avoid crash when new enemy is activated
		anim = GetComponent<Animator>();

		State = WaitForSpawn;
	}

	//called from animation
	void ShootShurikenLeft() {
		ShootShuriken(true);
	}

	void ShootShurikenRight() {
		ShootShuriken(false);
	}

	/// <summary>
	/// Fires one projectile at a point in front of the camera. It does so only while a shot is
	/// armed, the game is in Playing with weapons enabled and no KUNAI_STORM special, and neither
	/// the hit clip nor the death clip is playing. NINJA_RED enemies, and waypoints set to BOMB,
	/// throw a bomb aimed 4 units ahead of the camera. All others throw a shuriken aimed slightly
	/// below the camera and 0.7 units ahead of it.
	/// </summary>
	void ShootShuriken(bool left) {
		if(!enabled) {
			return;
		}

		if(!shootAnimFlag) {
			return;
		}

		if(gameManager.GameState != GameManager.GameStates.Playing) {
			return;
		}

		if(!gameManager.GetGameCamera().WeaponsEnabled) {
			return;
		}

		if(gameManager.SpecialWeapon == Inventory.SCROLL_CATEGORY.KUNAI_STORM) {
			return;
		}

		if(hitState.nameHash == gfxHitState || finishState.nameHash == gfxDieState) {
			return;
		}

		if(entity.Category == EntityManager.EntityCategory.NINJA_RED || shootWeapon == EnemyWayPointDescr.Weapon.BOMB) {
			enemyBombLauncher.PrepareBomb(left);
			enemyBombLauncher.LaunchBomb(camRef.transform.TransformPoint(new Vector3(0, 0, 4.0f)));
		}
		else {
			enemyShurikenLauncher.PrepareShuriken(left);
			enemyShurikenLauncher.LaunchShuriken(camRef.transform.TransformPoint(new Vector3(0, -0.275f, 0.7f)));
		}

		// Disarming here means that a second animation event in the same throw does nothing until
		// StoppedExec, MovingExec or JumpExec arms a new shot.
		shootAnimFlag = false;
	}

	void Update() {
		// The first Update after creation only sets initialized, so the state machine starts one
		// frame later.
		if(!initialized) {
			initialized = true;
			return;
		}

		if(!anim) {
			return;
		}

		moveVector = Vector3.zero;

		// Inactive entities skip movement and animation entirely.
		if(!entity.IsActive) {
			return;
		}
		
		UpdateFSM(TimeManager.GetTime);
		
		// The state that just ran may have called Finished and deactivated the entity, so nothing
		// else runs this frame.
		if(!entity.IsActive) {
			return;
		}

		if(hitTime > 0) {
			if(TimeManager.GetTime - hitTime >= 0.25f) {
				hitTime = -1;
			}
		}

		// Captured before frame scaling, so Speed and entity.SpeedVector are in units per second.
		speedVector = new Vector3(moveVector.x, 0, moveVector.z);
		moveVector *= Time.deltaTime;
		transform.position += moveVector;

		//turn to camera
		if(watchCam) {
			Vector3 look = camRef.transform.position - transform.position;
			look.y = 0;
			transform.LookAt(transform.position + look);
		}

		//simil slerp
		if(firstFrame) {
			prevRot = transform.rotation;
			firstFrame = false;
		}
		else {
			prevRot = Quaternion.Lerp(prevRot, transform.rotation, TimeManager.GetDeltaTime * 7.5f);
			transform.rotation = prevRot;
		}

		UpdateAnimations();

		//check death (if someone else killed enemy through collider, we must update internal state machine variable - used for animations)
		if(State != Dead && health.Dead) {
			State = Dead;
		}

		entity.SpeedVector = speedVector;
	}

	//set anim parameters (externalities are changed only here)
	void UpdateAnimations() {
		// Refreshes the per-layer AnimatorStateInfo caches and writes all Animator parameters from
		// the state and the flags. The state handlers run before this in Update, so they read the
		// layer states of the previous frame. Nothing is written in Void or WaitForSpawn.
		if (State == Void) {
			return;
		}
		
		if (State == WaitForSpawn) {
			return;
		}

		locomotioState = anim.GetCurrentAnimatorStateInfo(0);
		shootState = anim.GetCurrentAnimatorStateInfo(2);
		faceState = anim.GetCurrentAnimatorStateInfo(3);
		hitState = anim.GetCurrentAnimatorStateInfo(4);
		finishState = anim.GetCurrentAnimatorStateInfo(5);

		//torsion (shuriken throw direction)
		bool torsion = false;
		float angle = 0;
		
		//face (camera direction)
		bool face = false;
		float faceAngle = 0;
		float faceRotation = 0;

		//default
		bool hit = false;
		bool die = false;
		bool shoot = false;
		bool jump = false;

		//run speed
		float r = 0;
		if(State == Moving || State == GoToPlayer || State == Attack) {
			// Speed grows with horizontal speed: 1.5 units/s gives 0.24, and it reaches 1 at 6.25
			// units/s. Other states send 0.
			r = Mathf.Clamp01(speedVector.magnitude * 0.16f);
		}

		//disable state
		if (State == Dead) {
			die = true;
			hitAnimFlag = false;
			shootAnimFlag = false;
			jumpAnimFlag = false;
			unspawnAnimFlag = false;
		}
		else {
			if (State == Spawn || State == Unspawn) {
				hitAnimFlag = false;
				shootAnimFlag = false;
				jumpAnimFlag = false;
			}
		}

		//state flag (API for animations)
		jump = jumpAnimFlag;
		// A pending hit is dropped once the hit or death clip is already playing, so Hit is not
		// held on.
		if(hitAnimFlag) {
			if(hitState.nameHash == gfxHitState || finishState.nameHash == gfxDieState) {
				hitAnimFlag = false;
			}
		}
		hit = hitAnimFlag;
		shoot = shootAnimFlag && gameManager.GameState == GameManager.GameStates.Playing;

		//this flag indicates that animator is in shooting state
		torsion = shootState.nameHash == gfxShotState || shootState.nameHash == gfxShotMirrorState;

		//control face parameter
		face = torsion || (locomotioState.nameHash != gfxSpawnState);
		// Face is turned off in Jump, and while waiting at a jump start, whatever the shot or
		// spawn state.
		if(State == Stopped && willJump) {
			face = false;
		} 
		else if(State == Jump) {
			face = false;
		} 

		//calculate camera angle and face angle

        Vector3 playerForward = camRef.transform.position - transform.position;
        playerForward.y = 0;
        playerForward.Normalize();

        Vector3 pelvisForward = transform.forward;
        pelvisForward.y = 0;
        
        faceAngle = Vector3.Angle(playerForward, pelvisForward);
        // The up component of the cross product gives the side, and a positive value negates the
        // angle. The angle is then scaled by 90 degrees into -1..1, so 45 degrees gives ±0.5.
        float dotSign = Vector3.Dot(Vector3.Cross(playerForward, pelvisForward), Vector3.up);
        if (dotSign > 0) faceAngle = -faceAngle;

        
        faceAngle = Mathf.Clamp(faceAngle/90.0f, -1.0f, 1.0f);
		// FaceRotation is twice the face angle. During the BodyRotation clip a negative angle is
		// instead scaled by 0.85: -0.5 gives -0.425 there and -1 elsewhere.
		if(face) {
			if((faceState.nameHash).Equals(gfxRotatingState)) {
				if(faceAngle < 0) {
					faceRotation = faceAngle * 0.85f;
				}
				else {
					faceRotation = faceAngle * 2.0f;
				}
			} else {
				faceRotation = faceAngle * 2.0f;
			}
		}

        angle = faceAngle;

		anim.SetFloat("Speed", r);
		anim.SetBool("Jump", jump);
		anim.SetBool("Hit", hit);
		anim.SetBool("Die", die);
		anim.SetBool("Shot", shoot);
		anim.SetBool("Unspawn", unspawnAnimFlag);

		anim.SetBool("Torsion", torsion);
		anim.SetFloat("TorsionRotation", angle);
		anim.SetBool("Face", face);
		anim.SetFloat("FaceRotation", faceRotation);
		anim.SetInteger("JumpLoopAnim", jumpLoopAnimType);
	}
	
	/// <summary>
	/// Resets the enemy for reuse: health, waypoint indices, hit timer, launchers and Animator
	/// parameters, with the meshes hidden until SpawnEnter shows them. Once initialized is set, the
	/// machine also goes back to WaitForSpawn.
	/// </summary>
	void OnEnable() {
		firstFrame = true;
		health.Reset();

		currenWayPoint = 0;
		prevWayPoint = -1;

		hitTime = -1;

		foreach(SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
			skinnedMeshRenderer.enabled = false;
		}

		enemyShurikenLauncher.enabled = false;
		enemyBombLauncher.enabled = false;
		
		//default all variables
		anim.SetFloat("Speed", 0);
		// Landing 1 is the same value JumpExit restores. JumpExec changes it only during a
		// descent.
		anim.SetFloat("Landing", 1.0f);
		anim.SetBool("Jump", false);
		anim.SetInteger("JumpLoopAnim", 0);
		
		anim.SetFloat("TorsionRotation", 0);
		anim.SetBool("Torsion", false);
		anim.SetFloat("FaceRotation", 0);
		anim.SetBool("Face", false);
		anim.SetBool("Hit", false);
		anim.SetBool("Die", false);
		anim.SetBool("Shot", false);

		hitAnimFlag = false;
		shootAnimFlag = false;
		jumpAnimFlag = false;
		unspawnAnimFlag = false;

		//update animator state
		if(initialized) {
			State = WaitForSpawn;
		}
	}

	/// <summary>
	/// Putting the machine in Void means a later OnEnable starts again from WaitForSpawn.
	/// </summary>
	void OnDisable() {
		enemyShurikenLauncher.enabled = false;
		enemyBombLauncher.enabled = false;

		if(initialized) {
			State = Void;
		}
	}

	//hit
	void OnHit(Health.HitData hitData) {
		// Ignored before the first Update and outside Playing. It stores the hit time, the scaled
		// knock-back vector and the direction, raises the hit flag and cancels any armed shot. It
		// then shows hitFx at the hit point for 4 s and, unless the enemy is dead, plays a voice
		// sound chosen by enemy category.
		if(!initialized) {
			return;
		}

		if(gameManager.GameState != GameManager.GameStates.Playing) {
			return;
		}

		hitTime = TimeManager.GetTime;
		hitVector = hitData.dir * hitData.hitDamageValue * 2.0f;

		hitAnimFlag = true;
		
		hitDir = hitData.dir;

		//if enemy is throwing shurikens, do cancel to prevent multiple shuriken spawn in the air
		shootAnimFlag = false;

		if(hitFx != null) {
			ParticleSystem psAux = Instantiate(hitFx.renderer.particleSystem, hitData.pos, Quaternion.identity) as ParticleSystem;
			psAux.Play();
			Destroy(psAux.gameObject, 4.0f);
		}

		if(State != Dead) {
			hitDirFlat = new Vector3(hitDir.x, 0, hitDir.z);
			string soundName = "NinjaOuch";
			if(entity.Category == EntityManager.EntityCategory.KUNOICI1 || 
			   entity.Category == EntityManager.EntityCategory.KUNOICI2) {
				soundName = "KunoichiHit";
			}
			AudioManager.Instance.Play3DSound(gameObject, soundName, false);
		}
	}

	private void Die() {
		State = Dead;
	}

	/// <summary>
	/// Sets Void and deactivates the entity before UnSpawn. This is why Update stops right after
	/// UpdateFSM in the frame this runs.
	/// </summary>
	private void Finished() {
		State = Void;
		entity.IsActive = false;   // entity can be pooled
		entity.UnSpawn();
	}

	#region WaitForSpawn state
	private void WaitForSpawnEnter(float time) {
	
	}
	
	private void WaitForSpawnExec(float time) {
		//default condition: this condition is valid for collada dynamically loaded from resources, because animator cannot play spawn animation on a freshly loaded entity 
		//(the mecanim system needs some time for bone mapping)
		anim.speed = 1;

		//ensure that entity can shoot (all enemy except kunoichi)
		shootState = anim.GetCurrentAnimatorStateInfo(2);
		hitState = anim.GetCurrentAnimatorStateInfo(4);	//discard status
		// Spawn waits while the shoot layer is out of its empty state or the hit layer is in its
		// hit state.
		bool wait = !(shootState.nameHash == gfxShotEmptyState);
		wait = wait || hitState.nameHash == gfxHitState;

		if(!wait) {
			State = Spawn;
		}
	}

	private void WaitForSpawnExit(float time) {
	
	}
	#endregion

	//spawn entity
	#region Spawn state

	private void SpawnEnter(float time) {
		// Counted as spawned once per entry into Spawn.
		gameManager.EnemySpawned++;

		shootAnimFlag = false;
		shootTime = -1;

		stateEnterTime = time;
		watchCam = true;

		// The collider stays off until SpawnExit, so the enemy cannot be hit through it during the
		// spawn.
		enemyCollider.enabled = false;

		// A waypoint with spawAnim NONE skips the spawn animation: the locomotion layer jumps to
		// Stay and the state goes straight to Stopped.
		bool instantSpawn = false;
		EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(wayPointData != null) {
			if(wayPointData.spawAnim == EnemyWayPointDescr.SpawnAnim.NONE) {
				instantSpawn = true;
			}
			
			//smoke effect can sit only on enemy spawn waypoint
			if(wayPointData.spawnSmokeEffect != null) {
				ParticleSystem psAux = Instantiate(wayPointData.spawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity) as ParticleSystem;
				psAux.Play();
				Destroy(psAux.gameObject, 4.0f);
			}
		}

		if(instantSpawn) {
			anim.Play(gfxStayState, 0);
			
			foreach(SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
				skinnedMeshRenderer.enabled = true;
			}

			State = Stopped;
		}
		else {
			foreach(SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
				skinnedMeshRenderer.enabled = true;
			}

			AudioManager.Instance.Play3DSound(gameObject, "NinjaJump", false);
		}
	}
	
	/// <summary>
	/// Ends when the locomotion layer's Spawn clip reaches normalizedTime 1, or at once when that
	/// layer is not in the Spawn clip.
	/// </summary>
	private void SpawnExec(float time) {
		bool spawnEnd = false;

		if(locomotioState.nameHash == gfxSpawnState) {
			if(locomotioState.normalizedTime >= 1) {
				spawnEnd = true;
			}
		}
		else {
			spawnEnd = true;
		}

		if(spawnEnd) {
			State = Stopped;
		}
	}

	private void SpawnExit(float time) {
		enemyCollider.enabled = true;
	}

	#endregion

	#region Unspawn state

	/// <summary>
	/// Mirrors SpawnEnter: the collider goes off and the optional smoke plays. When the waypoint's
	/// unspawAnim is NONE, Finished runs at once. Otherwise the Unspawn flag is raised with a
	/// sound, and UnspawnExec waits for the clip.
	/// </summary>
	private void UnspawnEnter(float time) {
		stateEnterTime = time;
		watchCam = true;
		
		enemyCollider.enabled = false;
		
		bool instantUnspawn = false;
		EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(wayPointData != null) {
			if(wayPointData.unspawAnim == EnemyWayPointDescr.UnspawnAnim.NONE) {
				instantUnspawn = true;
			}
			
			//smoke effect can sit only on enemy unspawn waypoint
			if(wayPointData.unspawnSmokeEffect != null) {
				ParticleSystem psAux = Instantiate(wayPointData.unspawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity) as ParticleSystem;
				psAux.Play();
				Destroy(psAux.gameObject, 4.0f);
			}
		}

		if(instantUnspawn) {
			Finished();
		}
		else {

			this.unspawnAnimFlag = true;
			
			AudioManager.Instance.Play3DSound(gameObject, "NinjaJump", false);
		}
	}
	
	/// <summary>
	/// Waits for the finish layer to play the Unspawn clip to its end. Until that clip starts, the
	/// enemy stays in this state.
	/// </summary>
	private void UnspawnExec(float time) {
		bool animEnd = false;
		
		if(finishState.nameHash == gfxUnspawnState) {
			if(finishState.normalizedTime >= 1) {
				animEnd = true;
			}
		}

		if(animEnd) {
			Finished();
		}
	}
	
	private void UnspawnExit(float time) {
		this.unspawnAnimFlag = false;
	}
	
	#endregion

	//moving state
	#region Moving state

	private void MovingEnter(float time) {
		stateEnterTime = time;
		watchCam = false;

		// Starts a looping run sound and keeps its id, so MovingExec can set its pitch and
		// MovingExit can free it.
		runAudioSourceId = AudioManager.Instance.Play3DSound(gameObject, "NinjaRun", true);
		runAudioSource = AudioManager.Instance.Get3DSoundAudioSource(runAudioSourceId); 
	}

	private void MovingExec(float time) {
		if(shootTime >= 0) {
			if(time >= shootTime) {
				shootTime = -1;
				shootAnimFlag = true;
			}
		}
		
		// The leg direction runs from the previous waypoint to the next. The enemy stops once the
		// remaining offset no longer points along it, that is, when it has reached or passed the
		// waypoint. With a leg of (1,0,0) and a remaining offset of (-0.1,0,0) the dot product is
		// -0.1, and the state switches to Stopped.
		Vector3 nextPos = wayPointList[currenWayPoint].transform.position;
		Vector3 diff1 = nextPos - wayPointList[prevWayPoint].transform.position;
		diff1.y = 0;
		diff1.Normalize();
		
		Vector3 diff2 = nextPos - transform.position;
		diff2.y = 0;
		
		if(Vector3.Dot(diff2, diff1) <= 0) {
			State = Stopped;
		}
		else {
            transform.LookAt(transform.position + diff2);

			float moveSpeed = enemySpeed;
			// While the hit clip plays, movement slows to 15% of normal. The run pitch follows the
			// speed: 1.5 gives 0.57.
			if(hitState.nameHash == gfxHitState){
				moveSpeed *= 0.15f;
			}

			moveVector = diff2.normalized * moveSpeed;  
			if(runAudioSource != null) {
				runAudioSource.pitch = moveSpeed * 0.38f;
			}
		}
	}
	
	private void MovingExit(float time) {
		if(AudioManager.Instance != null) {
			AudioManager.Instance.Free3DSound(runAudioSourceId);
		}
		
		//prevent perpetual throw of shuriken
		shootTime = -1;
	}

	#endregion

	//jump state
	#region Jump state

	private void JumpEnter(float time) {
		// Takes the jump time and loop clip from the waypoint being left. A jumpCoeff of 0 or less
		// there keeps 1 second.
		stateEnterTime = time;
		watchCam = false;

		jumpLoopAnimType = 0;

		jumpCoeff = 1.0f;
		EnemyWayPointDescr wayPointData = wayPointList[prevWayPoint].GetComponent<EnemyWayPointDescr>();
		if(wayPointData != null) {
			if(wayPointData.jumpCoeff > 0) {
				jumpCoeff = wayPointData.jumpCoeff;
			}
			
			if(wayPointData.jumpAnim == EnemyWayPointDescr.JumpAnim.JUMP2) {
				jumpLoopAnimType = 1;
			}
		}

		// The trajectory always starts from the previous waypoint's position, not from the current
		// transform position.
		jumpSpeed = CalculateJumpSpeed(wayPointList[prevWayPoint].transform.position, wayPointList[currenWayPoint].transform.position, jumpCoeff);

		jumpAnimFlag = true;

		jumpHeight = -100;	//invalid

		AudioManager.Instance.Play3DSound(gameObject, "NinjaJump", false);

		landSndDone = false;
	}
	
	private void JumpExec(float time) {
		//check MAX height
		if(transform.position.y > jumpHeight) {
			jumpHeight = transform.position.y;
		}

		//shoot check
		if(shootTime >= 0) {
			if(time >= shootTime) {
				shootTime = -1;
				shootAnimFlag = true;
			}
		}
		
		//time is expired -> WORKAROUND: since floating point is not deterministic, rounding error may occur
		if(time - stateEnterTime >= jumpCoeff) {
			// After jumpCoeff seconds the enemy is snapped to the target's height and moves for
			// this last frame with a unit-length velocity along the leg.
			moveVector = (wayPointList[currenWayPoint].transform.position - wayPointList[prevWayPoint].transform.position).normalized;
			transform.position = new Vector3(transform.position.x, wayPointList[currenWayPoint].transform.position.y, transform.position.z);
			State = Stopped;
		}
		else {

			// The velocity is integrated with TimeManager.GetDeltaTime, while Update applies it
			// with Time.deltaTime.
			jumpSpeed = jumpSpeed + Physics.gravity * TimeManager.GetDeltaTime;
            transform.LookAt(transform.position + new Vector3(jumpSpeed.x, 0f, jumpSpeed.z).normalized);
			
			if(jumpSpeed.y < 0) {
				//deactivate 'jump' flag at curve bottom, to allow landing animation
				jumpAnimFlag = false;

				// Landing is the fraction of the fall done from the apex to the target height,
				// clamped to 0..1. An apex of 5, a current height of 3 and a target of 1 give 0.5.
				float landing = (jumpHeight - transform.position.y) / (jumpHeight - wayPointList[currenWayPoint].transform.position.y);
				landing = Mathf.Clamp01(landing);
				anim.SetFloat("Landing", landing);

				//[EMERGENCY] force landing animation to be played immediately after jump state
				if(locomotioState.nameHash == gfxLandState) {
					anim.Play(gfxLandState, 0, Mathf.Lerp(locomotioState.normalizedTime, landing, TimeManager.GetDeltaTime));	//NOTE: in some cases jump(2) transition is not smooth
					
					// The landing sound fires once, when more than 90% of the fall is done.
					if(!landSndDone && landing > 0.9f) {
						AudioManager.Instance.Play3DSound(gameObject, "NinjaLanding", false);
						
						landSndDone = true;
					}
				}
			}

			moveVector = jumpSpeed;
		}
	}
	
	private void JumpExit(float time) {
		shootTime = -1;

		//force 'jump' flag off
		jumpAnimFlag = false;

		//prevent animation 'breaking' when enemy is interrupted while doing jump loop anim
		anim.SetFloat("Landing", 1.0f);
	}

	#endregion

	//teleport state
	#region Teleport state

	private void TeleportEnter(float time) {
		// Vanishes at the old spot and moves at once to the current waypoint: effect, hidden
		// meshes, collider off, new position, then speed and pause from that waypoint. stoppedPos
		// becomes the new position, so TeleportExec holds the enemy there.
		stateEnterTime = time;

		shootTime = -1;
		stopTime = 0;
		enemySpeed = speed;

		//spawn effect
		if(teleportFx != null) {
			ParticleSystem psAux = Instantiate(teleportFx.renderer.particleSystem, transform.position + Vector3.up * 1.25f, Quaternion.identity) as ParticleSystem;
			psAux.Play();
			Destroy(psAux.gameObject, 4.0f);
		}

		foreach(SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
			skinnedMeshRenderer.enabled = false;
		}

		enemyCollider.enabled = false;

		transform.position = wayPointList[currenWayPoint].transform.position;

		stoppedPos = transform.position;

		//custom data
		EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(wayPointData != null) {
			if(wayPointData.speed > 0) {
				enemySpeed = wayPointData.speed;
			}
			
			stopTime = wayPointData.stopTime;
		}

		entity.NotifyStartTeleport();

		watchCam = true;

		AudioManager.Instance.Play3DSound(gameObject, "Teleport", false);
	}
	
	private void TeleportExec(float time) {
		Vector3 diff = stoppedPos - transform.position;
		diff.y = 0;
		// Drift beyond 0.25 units is pulled back at a tenth of enemySpeed.
		if(diff.magnitude > 0.25f) {
			moveVector = diff.normalized * enemySpeed * 0.1f;  
		}

		// After stopTime the enemy reappears with sound, meshes, collider and effect, then leaves
		// as StoppedExec does. Unlike StoppedExec there is no waypoint loop, so on the last
		// waypoint it unspawns.
		if(time - stateEnterTime > stopTime) {

			AudioManager.Instance.Play3DSound(gameObject, "Teleport", false);

			foreach(SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers) {
				skinnedMeshRenderer.enabled = true;
			}

			enemyCollider.enabled = true;

			//spawn effect
			if(teleportFx != null) {
				ParticleSystem psAux = Instantiate(teleportFx.renderer.particleSystem, transform.position + Vector3.up * 1.25f, Quaternion.identity) as ParticleSystem;
				psAux.Play();
				Destroy(psAux.gameObject, 4.0f);
			}
			
			// As in StoppedExec, the waypoint teleported to becomes the previous one, so a following
			// Moving or Jump starts from it.
			if(currenWayPoint < wayPointList.Count - 1) {
				EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
				prevWayPoint = currenWayPoint;
				currenWayPoint++;

				int state = Moving;
				if(wayPointData != null) {
					if(wayPointData.jump) {
						state = Jump;
					}
					else {
						if(wayPointData.teleport) {
							state = Teleport;
						}
					}
				}
				State = state;
			}
			else {
				State = Unspawn;
			}
		}
	}
	
	private void TeleportExit(float time) {
		entity.NotifyEndTeleport();
	}
	
	#endregion

	//stopped state
	#region Stopped state

	private void StoppedEnter(float time) {
		// Reads from the current waypoint whether the next leg is a jump, the speed, the pause and
		// an optional shot delay. A shootTime of 0.5 entered at 10 s arms a shot at 10.5 s. A
		// negative waypoint shootTime schedules no shot.
		stoppedPos = transform.position;
		stateEnterTime = time;

		shootTime = -1;
		stopTime = 0;
		enemySpeed = speed;

		willJump = false;
		
		EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(wayPointData != null) {
			willJump = wayPointData.jump;
			
			if(wayPointData.speed > 0) {
				enemySpeed = wayPointData.speed;
			}
			
			stopTime = wayPointData.stopTime;

			if(wayPointData.shootTime >= 0) {
				shootTime = time + wayPointData.shootTime;
				shootWeapon = wayPointData.weapon;
				enemyShurikenLauncher.enabled = true;
			}
		}

		watchCam = true;
	}
	
	private void StoppedExec(float time) {
		Vector3 diff = stoppedPos - transform.position;
		diff.y = 0;
		if(diff.magnitude > 0.25f) {
			moveVector = diff.normalized * enemySpeed * 0.1f;  
		}

		if(shootTime >= 0) {
			if(time >= shootTime) {
				shootTime = -1;
				shootAnimFlag = true;
			}
		}

		// After the pause the enemy moves on by the kind set on the waypoint it stands at: a jump
		// first, then a teleport, and otherwise Moving.
		if(time - stateEnterTime > stopTime) {

            if (currenWayPoint < wayPointList.Count - 1) {
				EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
				prevWayPoint = currenWayPoint;
				currenWayPoint++;

				int state = Moving;
				if(wayPointData != null) {
					if(wayPointData.jump) {
						state = Jump;
					}
					else {
						if(wayPointData.teleport) {
							state = Teleport;
						}
					}
				}
				State = state;
			}
			else {
				EnemyWayPointDescr wayPointData = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
				if(wayPointData != null && wayPointData.waypointLoopId >= 0) {
					prevWayPoint = currenWayPoint;
					currenWayPoint = wayPointData.waypointLoopId;

					int state = Moving;
					if(wayPointData != null) {
						if(wayPointData.jump) {
							state = Jump;
						}
						else {
							if(wayPointData.teleport) {
								state = Teleport;
							}
						}
					}
					State = state;
				}
				else {
					State = Unspawn;
				}
			}
		}
	}
	
	private void StoppedExit(float time) {
		willJump = false;
	}

	#endregion

	#region GoToPlayer state

	private void GoToPlayerEnter(float time) {
		stateEnterTime = time;
		
		watchCam = true;
		enemySpeed = speed * 4;
	}

	/// <summary>
	/// Runs toward a point 3 units in front of the camera and switches to Stopped within 0.5 units
	/// of it.
	/// </summary>
	private void GoToPlayerExec(float time) {
		Vector3 nextPos = camRef.transform.position + camRef.transform.forward * 3.0f;

		Vector3 diff = nextPos - transform.position;
		diff.y = 0;

		if(diff.magnitude < 0.5f) {
			State = Stopped;
		}
		else {
            transform.LookAt(transform.position + diff);
			moveVector = diff.normalized * enemySpeed;
		}
	}

	private void GoToPlayerExit(float time) {

	}
	#endregion

	#region Attack state

	private void AttackEnter(float time) {
		stateEnterTime = time;
		
		watchCam = true;
		enemySpeed = speed * 4;
	}
	
	/// <summary>
	/// Follows the same chase as GoToPlayerExec.
	/// </summary>
	private void AttackExec(float time) {
		Vector3 nextPos = camRef.transform.position + camRef.transform.forward * 3.0f;
		
		Vector3 diff = nextPos - transform.position;
		diff.y = 0;
		
		if(diff.magnitude < 0.5f) {
			State = Stopped;
		}
		else {
            transform.LookAt(transform.position + diff);
			moveVector = diff.normalized * enemySpeed;
		}
	}
	
	private void AttackExit(float time) {
		
	}

	#endregion

	#region Dead state

	/// <summary>
	/// Turns the collider off, counts the kill and updates the HUD counter. rayTime starts at 1, so
	/// DeadExec casts its first ground ray once game time exceeds 1.2 s. Until a ray hits,
	/// groundPos stays at height 0. The knock-back is 1.05 times the last hit vector, flattened.
	/// </summary>
	private void DeadEnter(float time) {
		enemyCollider.enabled = false;

		stateEnterTime = time;
		enemySpeed = 0;

		groundPos = Vector3.zero;
		rayTime = 1.0f;

		deadVel = hitVector * 1.05f;
		deadVel.y = 0;

		gameManager.EnemyKilled++;

		gameManager.hudPageController.UpdateEnemiesCounter(gameManager.EnemyKilled);
	}

	#region Input data for Dead gizmo

	/// <summary>
	/// Ground point found by DeadExec, and the time of its last ray.
	/// </summary>
	Vector3 groundPos;
	float rayTime;

	#endregion

	private void DeadExec(float time) {
		// A ray is cast at most every 0.2 s, from 1 unit above the enemy straight down for up to
		// 100 units. It tests every layer except the listed enemy, trigger and projectile layers,
		// and its hit point raised by 0.04 becomes groundPos.
		if(rayTime > 0 && time - rayTime > 0.2f) {
			rayTime = time;
			
			//NOTE: must ignore enemy and trigger layer - used only ground
			int mask = 1 << LayerMask.NameToLayer("enemy") | 1 << LayerMask.NameToLayer("trigger") | 1 << LayerMask.NameToLayer("shuriken") | 1 << LayerMask.NameToLayer("kunai") | 1 << LayerMask.NameToLayer("bomb") | 1 << LayerMask.NameToLayer("enemyShuriken");
			mask = ~mask;

			RaycastHit groundHit;
			if(Physics.Raycast(transform.position + Vector3.up, Vector3.down, out groundHit, 100, mask)) {
				groundPos = groundHit.point + Vector3.up * 0.04f;
			}
		}
		
		if (hitDirFlat.magnitude > 0) {
			transform.LookAt(transform.position - hitDirFlat * 10);
		}

		//die anim end
		if(finishState.nameHash == gfxDieState) {
			if(finishState.normalizedTime >= 1) {
				if(deathFx != null) {
					ParticleSystem psAux = Instantiate(deathFx.renderer.particleSystem, transform.position + Vector3.up * 1.25f, Quaternion.identity) as ParticleSystem;
					psAux.Play();

					Destroy(psAux.gameObject, 4.0f);

					AudioManager.Instance.Play3DSound(gameObject, "NinjaPuff", false);
				}

				//enemy killed statistics
				gameManager.NotifyEnemyDead(gameObject);

				State = Void;	//wait: DEATH
				Finished();
			}
		}

		//add physically-based movement (bounce)
		float deltaTime = TimeManager.GetDeltaTime;
		// The knock-back loses 10·dt of itself each frame, which is 20% per frame at a dt of 0.02.
		deadVel = deadVel + (Vector3.zero - deadVel) * deltaTime * 10.0f;

		// The downward speed grows with the time spent dead at twice gravity. The body is held at
		// groundPos once it reaches it.
		moveVector += 2f * Physics.gravity * (time - stateEnterTime) + deadVel;

		if(transform.position.y <= groundPos.y) {
			transform.position = new Vector3(transform.position.x, groundPos.y, transform.position.z);
			moveVector.y = 0;
		}
	}
	
	/// <summary>
	/// Restores the collider that DeadEnter switched off.
	/// </summary>
	private void DeadExit(float time) {
		enemyCollider.enabled = true;
	}
	#endregion
}
