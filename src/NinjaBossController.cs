/*
 * Drives a boss enemy along a list of waypoints with a finite-state machine built on FSM_. Start
 * registers each state id with the names of its enter, exec and exit methods. Each Update after
 * the first calls UpdateFSM with the game clock, then applies the velocity that the active exec
 * method wrote into moveVector. A spawn runs WaitForSpawn, then Spawn or Intro, then alternates
 * Stopped with Moving, Jump or Teleport as each waypoint's EnemyWayPointDescr dictates, and ends
 * in Unspawn after the last waypoint. A dead Health sends it to Dead, which either removes it or
 * lets it stand up and unspawn, while UpdateAnimations turns state and flags into Animator
 * parameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NinjaBossController : FSM_ {
	
	/// <summary>
	/// State ids passed to AddState and assigned to State; Void is the idle state with no handlers
	/// and is used after death and on disable.
	/// </summary>
	public static int Void	= -100;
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
	public static int Intro = 11;
	
	/// <summary>
	/// Hashes of full "Layer.State" paths, compared against AnimatorStateInfo.nameHash to learn
	/// which clip a layer is playing; they must match the Animator controller's layer and state
	/// names exactly.
	/// </summary>
	private static int gfxIntroState			= Animator.StringToHash("LocomotionLayer.Intro");
	private static int gfxSpawnState			= Animator.StringToHash("LocomotionLayer.Spawn");
	private static int gfxStayState				= Animator.StringToHash("LocomotionLayer.Stay");
	private static int gfxLandState				= Animator.StringToHash("LocomotionLayer.Atterraggio");
	private static int gfxJumpState				= Animator.StringToHash("LocomotionLayer.Salto Plastico");
	private static int gfxJumpLoop0State		= Animator.StringToHash("LocomotionLayer.Loop Caduta");
	private static int gfxJumpLoop1State		= Animator.StringToHash("LocomotionLayer.Salto Capriola");
	private static int gfxShotState				= Animator.StringToHash("ShootLayer.Lancio");
	private static int gfxShotEmptyState		= Animator.StringToHash("ShootLayer.Empty");
	private static int gfxShotMirrorState		= Animator.StringToHash("ShootLayer.LancioDx");
	private static int gfxRotatingState			= Animator.StringToHash("RotatingLayer.BodyRotation");
	private static int gfxHitState				= Animator.StringToHash("HitLayer.Subita");
	private static int gfxDieState				= Animator.StringToHash("FinishLayer.Morte");
	private static int gfxUnspawnState			= Animator.StringToHash("FinishLayer.Unspawn");
	private static int gfxStandUpState			= Animator.StringToHash("FinishLayer.StandUp");
	
	public GameObject hitFx;
	public GameObject deathFx;
	public GameObject teleportFx;
	public Collider enemyCollider;
	public GameObject currenWayPointForDebug;
	public ParticleSystem aureaFx;
	
	/// <summary>
	/// Index into WayPointList of the waypoint being approached or stood on; it is reset to 0 on
	/// enable and advanced only when a stop or teleport ends.
	/// </summary>
	public int CurrenWayPoint { get { return currenWayPoint; } }
	
	public float speed = 1.5f;
	
	private Entity entity;
	
	private List<GameObject> wayPointList;
	public List<GameObject> WayPointList { get { return wayPointList; } set { wayPointList = value; } }
	
	private int currenWayPoint;
	
	/// <summary>
	/// Stays false for the first Update, which only sets it; OnEnable, OnDisable and OnHit skip
	/// their state changes until then.
	/// </summary>
	private bool initialized;
	
	/// <summary>
	/// Time of the last hit, or -1 for none; Update clears it 0.25 s after the hit.
	/// </summary>
	private float hitTime;
	
	/// <summary>
	/// Hit direction scaled by twice the damage, kept so DeadEnter can turn it into a knockback.
	/// </summary>
	private Vector3 hitVector;
	private Vector3 hitDirFlat = Vector3.zero;
	private Vector3 hitDir;
	
	/// <summary>
	/// Per-frame velocity in units per second: cleared at the start of each Update, set by the exec
	/// methods, then multiplied by deltaTime and added to the position.
	/// </summary>
	private Vector3 moveVector;
	
	private bool watchCam;
	private GameObject camRef;
	
	private EnemyWayPointDescr.Weapon shootWeapon;
	/// <summary>
	/// Absolute game time at which the next shot is armed, or -1 when none is pending.
	/// </summary>
	private float shootTime;
	private float stopTime;
	
	private float stateEnterTime;
	
	private bool firstFrame;
	private Quaternion prevRot;
	
	private Vector3 speedVector;
	
	private float enemySpeed;
	
	private GameManager gameManager;
	private Health health;
	private EnemyShurikenLauncher enemyShurikenLauncher;
	private EnemyBombLauncher enemyBombLauncher;
	
	private Animator anim;
	private AnimatorStateInfo locomotioState;
	private AnimatorStateInfo shootState;
	private AnimatorStateInfo faceState;
	private AnimatorStateInfo hitState;
	private AnimatorStateInfo finishState;
	
	private bool hitAnimFlag;
	private bool shootAnimFlag;
	private bool jumpAnimFlag;
	/// <summary>
	/// Sent as the "JumpLoopAnim" integer: 0 by default, 1 when the waypoint asks for JUMP2.
	/// </summary>
	private int jumpLoopAnimType;
	private bool unspawnAnimFlag;
	
	private string runAudioSourceId;
	private AudioSource runAudioSource;
	
	private SkinnedMeshRenderer[] skinnedMeshRenderers;
	
	private bool introDone;
	
	private float jumpCoeff;
	private Vector3 jumpSpeed;
	private float jumpHeight;
	private bool landSndDone;
	
	/// <summary>
	/// Anchor position that Stopped and Teleport pull the body back towards when it drifts more
	/// than 0.25 units.
	/// </summary>
	private Vector3 stoppedPos;
	
	private bool canStandUp;

	/// <summary>
	/// Time of the last ground raycast in Dead; groundPos is the floor height the falling body is
	/// clamped to.
	/// </summary>
	private float rayTime;
	private Vector3 groundPos;
	private Vector3 deadVel = Vector3.zero;

	/// <summary>
	/// Returns the launch velocity that carries a body from origin to target in timeToTarget
	/// seconds under Physics.gravity: horizontal speed is distance over time, and vertical speed is
	/// y/t + g·t/2. For example, origin (0,0,0), target (3,0,4), t = 1 and g = 9.81 give (3, 4.905,
	/// 4). A t of zero divides by zero.
	/// </summary>
	private static Vector3 CalculateJumpSpeed(Vector3 origin, Vector3 target, float timeToTarget) {
		
		Vector3 toTarget = target - origin;
			
		Vector3 toTargetXZ = toTarget;
		toTargetXZ.y = 0f;
		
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
	/// Caches components and the GameManager found by the "gameManagers" tag; gameManager stays
	/// null when no such object exists.
	/// </summary>
	void Awake() {
		
		base.Awake();
		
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
		
		GameObject gameManagerGo = GameObject.FindGameObjectWithTag("gameManagers");
		
		if (gameManagerGo != null) {
			gameManager = gameManagerGo.GetComponent<GameManager>();
		}
	}
	
	// Use this for initialization
	void Start () {
		
		camRef = GameObject.FindGameObjectWithTag("MainCamera");
		
		// Void has no handlers, so setting State to Void leaves the enemy inert until OnEnable
		// moves it back to WaitForSpawn.
		AddState(Void, null, null, null);
		AddState(WaitForSpawn, "WaitForSpawnEnter", "WaitForSpawnExec", "WaitForSpawnExit");
		AddState(Spawn, "SpawnEnter", "SpawnExec", "SpawnExit");
		AddState(Intro, "IntroEnter", "IntroExec", "IntroExit");
		AddState(Moving, "MovingEnter", "MovingExec", "MovingExit");
		AddState(Stopped, "StoppedEnter", "StoppedExec", "StoppedExit");
		AddState(Jump, "JumpEnter", "JumpExec", "JumpExit");
		AddState(GoToPlayer, "GoToPlayerEnter", "GoToPlayerExec", "GoToPlayerExit");
		AddState(Attack, "AttackEnter", "AttackExec", "AttackExit");
		AddState(Dead, "DeadEnter", "DeadExec", "DeadExit");
		AddState(Unspawn, "UnspawnEnter", "UnspawnExec", "UnspawnExit");
		AddState(Teleport, "TeleportEnter", "TeleportExec", "TeleportExit");
		
		// Prendo i riferimenti
		anim = GetComponent<Animator>();
		
		// This is the first state assignment after the states exist; OnEnable runs before Start in
		// Unity and therefore cannot set it on the first enable.
		State = WaitForSpawn;
	}
	
	void ShootShurikenLeft() {
		
		ShootShuriken(true);
	}
	
	void ShootShurikenRight() {
		
		ShootShuriken(false);
	}
	
	/// <summary>
	/// Launches one projectile from the left or right hand, but only while a shot is armed, the
	/// game is playing, weapons are enabled, KUNAI_STORM is not active and the enemy is neither in
	/// the hit nor the die clip. The aim point sits in front of the camera: 4 units ahead for a
	/// bomb, 0.7 ahead and slightly below for a shuriken.
	/// </summary>
	void ShootShuriken(bool left) {
		
		if (enabled == false) return;
		if (shootAnimFlag == false) return;
		
		if (gameManager.GameState != GameManager.GameStates.Playing) return;
		if (gameManager.GetGameCamera().WeaponsEnabled == false) return;
		if (gameManager.SpecialWeapon == Inventory.SCROLL_CATEGORY.KUNAI_STORM) return;
		
		if (hitState.nameHash == gfxHitState || finishState.nameHash == gfxDieState) return;
		
		if (shootWeapon == EnemyWayPointDescr.Weapon.BOMB) {
			
			enemyBombLauncher.PrepareBomb(left);
			
			enemyBombLauncher.LaunchBomb(camRef.transform.TransformPoint(new Vector3(0f, 0f, 4f)));
		}
		else {
			
			enemyShurikenLauncher.PrepareShuriken(left);
			
			enemyShurikenLauncher.LaunchShuriken(camRef.transform.TransformPoint(new Vector3(0f, -0.275f, 0.7f)));
		}
		
		// Disarming here means one armed shot yields at most one projectile.
		shootAnimFlag = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		// The first Update only sets the flag, so the state machine begins running one frame after
		// Start.
		if (!initialized) {
			initialized = true;
			return;
		}
		
		if (!anim) return;
		
		moveVector = Vector3.zero;
		
		// Exec methods run before UpdateAnimations refreshes the layer snapshots, so they see the
		// Animator state from the previous frame.
		UpdateFSM(TimeManager.GetTime);
		
		if (entity.IsActive == false) return;
		
		if (hitTime > 0f) {
			
			// Expires the hit marker 0.25 s after OnHit.
			if (TimeManager.GetTime - hitTime >= 0.25f) {
				
				hitTime = -1f;
			}
		}
		
		// The horizontal velocity is captured before scaling by deltaTime; it feeds the "Speed"
		// parameter and entity.SpeedVector.
		speedVector = new Vector3(moveVector.x, 0f, moveVector.z);
		
		moveVector *= Time.deltaTime;
		transform.position += moveVector;
		
		// Turns to face the camera horizontally whenever the current state has set watchCam.
		if (watchCam) {
			
			Vector3 camDir = camRef.transform.position - transform.position;
			camDir.y = 0f;
			
			transform.LookAt(transform.position + camDir);
		}
		
		// The rotation is not smoothed on the first frame after enable, so the body does not swing
		// in from its old facing; after that it eases towards the target at a rate of 7.5 times
		// the frame time.
		if (firstFrame) {
			
			prevRot = transform.rotation;
			firstFrame = false;
		}
		else {
		
			prevRot = Quaternion.Lerp(prevRot, transform.rotation, TimeManager.GetDeltaTime * 7.5f);
			transform.rotation = prevRot;
		}
		
		// Aggiorno le variabili di animazione
		UpdateAnimations();
		
		// controllo la morte dovuta ad altre cause
		if (State != Dead && State != Void && State != Unspawn && health.Dead == true) {
			
			State = Dead;
		}
		
		entity.SpeedVector = speedVector;
	}
	
	/// <summary>
	/// Reads each Animator layer and derives the parameters: speed, jump, hit, die, shoot, unspawn,
	/// torsion and face. Nothing is sent in Void or WaitForSpawn.
	/// </summary>
	private void UpdateAnimations() {
		
		if (State == Void) return;
		
		if (State == WaitForSpawn) return;
		
		locomotioState = anim.GetCurrentAnimatorStateInfo(0);
		shootState = anim.GetCurrentAnimatorStateInfo(2);
		faceState = anim.GetCurrentAnimatorStateInfo(3);
		hitState = anim.GetCurrentAnimatorStateInfo(4);
		finishState = anim.GetCurrentAnimatorStateInfo(5);
		
		bool torsion = false;
		float torsionValue = 0f;
		bool face = false;
		float faceValue = 0f;
		bool jump = false;
		bool hit = false;
		bool die = false;
		bool shoot = false;
		
		float speed = 0f;
		
		if (State == Moving || State == GoToPlayer || State == Attack) {
			
			// Normalises horizontal speed against 6.25: Moving at 1.5 gives 0.24, and GoToPlayer
			// at 6 gives 0.96.
			speed = Mathf.Clamp01(speedVector.magnitude * (1f / 6.25f));
		}
		
		// Dead and Spawn/Unspawn clear the one-shot flags, so a stale hit, shot or jump cannot
		// fire during those clips.
		if (State == Dead) {
			
			die = true;
			
			hitAnimFlag = false;
			shootAnimFlag = false;
			jumpAnimFlag = false;
			unspawnAnimFlag = false;
		}
		else if (State == Spawn || State == Unspawn) {
			
			hitAnimFlag = false;
			shootAnimFlag = false;
			jumpAnimFlag = false;
		}
		
		jump = jumpAnimFlag;
		
		if (hitAnimFlag == true) {
			
			// The hit flag is consumed once the hit or die clip has started, so "Hit" is true only
			// until the Animator reacts.
			if (hitState.nameHash == gfxHitState || finishState.nameHash == gfxDieState) {
				
				hitAnimFlag = false;
			}
		}
		
		hit = hitAnimFlag;
		shoot = shootAnimFlag && gameManager.GameState == GameManager.GameStates.Playing;
		
		torsion = (shootState.nameHash == gfxShotState || shootState.nameHash == gfxShotMirrorState);
		
		// The face rotates towards the camera while throwing, or whenever the locomotion layer is
		// not in an intro, spawn, land or jump clip.
		face = torsion || !(
						locomotioState.nameHash == gfxIntroState || 
						locomotioState.nameHash == gfxSpawnState ||
						locomotioState.nameHash == gfxLandState ||
						locomotioState.nameHash == gfxJumpState ||
						locomotioState.nameHash == gfxJumpLoop0State || 
						locomotioState.nameHash == gfxJumpLoop1State);
		
		Vector3 camDir = camRef.transform.position - transform.position;
		camDir.y = 0f;
		camDir.Normalize();
		
		Vector3 forward = transform.forward;
		forward.y = 0f;
		
		// Signed angle between the flat camera direction and facing, mapped to -1..1 by dividing
		// by 90. For example, camera ahead on +Z and facing +X give a cross with positive y, so
		// -90° becomes -1.
		float angle = Vector3.Angle(camDir, forward);
		
		if (Vector3.Cross(camDir, forward).y > 0f) {
		
			angle = -angle;
		}
		
		angle = Mathf.Clamp(angle / 90f, -1f, 1f);
		
		if (face) {
			
			if (faceState.nameHash.Equals(gfxRotatingState)) {
				
				// While the rotating layer is active, negative turns are damped to 0.85 and
				// positive ones doubled; the -1 example becomes -0.85 here and -2 otherwise.
				faceValue = angle < 0f ? (angle * 0.85f) : (angle * 2f);
			}
			else {
				
				faceValue = angle * 2f;
			}
		}

		torsionValue = angle;
		
		anim.SetFloat("Speed", speed);
		anim.SetBool("Jump", jump);
		anim.SetBool("Hit", hit);
		anim.SetBool("Die", die);
		anim.SetBool("Shot", shoot);
		anim.SetBool("Unspawn", unspawnAnimFlag);
		anim.SetBool("Torsion", torsion);
		anim.SetFloat("TorsionRotation", torsionValue);
		anim.SetBool("Face", face);
		anim.SetFloat("FaceRotation", faceValue);
		anim.SetInteger("JumpLoopAnim", jumpLoopAnimType);
	}
	
	/// <summary>
	/// Resets health, waypoint, hit state, visibility, launchers and all Animator parameters so a
	/// pooled enemy starts clean; the meshes stay hidden until SpawnEnter shows them.
	/// </summary>
	void OnEnable() {
		
		firstFrame = true;
		health.Reset();
		
		currenWayPoint = 0;
		
		hitTime = -1f;
		
		foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers) {
			renderer.enabled = false;
		}

		enemyShurikenLauncher.enabled = false;
		enemyBombLauncher.enabled = false;
		
		anim.SetFloat("Speed", 0f);
		anim.SetFloat("Landing", 1f);
		anim.SetBool("Jump", false);
		anim.SetInteger("JumpLoopAnim", 0);
		anim.SetFloat("TorsionRotation", 0f);
		anim.SetBool("Torsion", false);
		anim.SetFloat("FaceRotation", 0f);
		anim.SetBool("Face", false);
		anim.SetBool("Hit", false);
		anim.SetBool("Die", false);
		anim.SetBool("Shot", false);
		anim.SetBool("CanStandUp", false);
		
		hitAnimFlag = false;
		shootAnimFlag = false;
		jumpAnimFlag = false;
		unspawnAnimFlag = false;
		
		if (initialized) {
		
			State = WaitForSpawn;
		}
	}
	
	/// <summary>
	/// Disables both launchers and parks the machine in Void once it has been initialized.
	/// </summary>
	void OnDisable() {
		
		// blocco il lanciatore shuriken
		enemyShurikenLauncher.enabled = false;
		enemyBombLauncher.enabled = false;
		
		if (initialized) {
			
			State = Void;
		}
	}
	
	/// <summary>
	/// Records the hit for the hit animation and later knockback, cancels any armed shot, spawns
	/// the hit particles for 4 s and, if not already dead, plays a category-specific hurt sound. It
	/// is ignored before initialization or outside the Playing state.
	/// </summary>
	private void OnHit(Health.HitData hitData) {
		
		if (!initialized) return;
		
		if (gameManager.GameState != GameManager.GameStates.Playing) return;
		
		hitTime = TimeManager.GetTime;
		
		// For example, dir (1,0,0) and damage 1 give hitVector (2,0,0).
		hitVector = hitData.dir * hitData.hitDamageValue;
		hitVector *= 2f;
		
		hitAnimFlag = true;
		
		hitDir = hitData.dir;
		
		shootAnimFlag = false;
		
		// faccio apparire la particella sangue
		if (hitFx != null) {
			
			ParticleSystem ps = (ParticleSystem)Instantiate(hitFx.renderer.particleSystem, hitData.pos, Quaternion.identity);
			
			ps.Play();
			
			Destroy(ps.gameObject, 4f);
		}
		
		if (State != Dead) {
		
			// voce nemico colpito
			hitDirFlat = new Vector3(hitDir.x, 0f, hitDir.z);
			
			string sndHit;
			
			if (entity.Category == EntityManager.EntityCategory.NINJA_BOSS) {
				sndHit = "NinjaBoss_Hit";
			}
			else {
				sndHit = "KunoichiHit";
			}
			
			AudioManager.Instance.Play3DSound(gameObject, sndHit);
		}
	}
	
	void Die() {
		
		State = Dead;
	}
	
	/// <summary>
	/// Marks the entity inactive and hands it back through UnSpawn; both instant and animated
	/// unspawns end here.
	/// </summary>
	void Finished() {
		
		entity.IsActive = false;
		entity.UnSpawn();
	}
	
	#region WaitForSpawnEnter (float time)
	void WaitForSpawnEnter(float time) {

	}
	#endregion
	
	#region WaitForSpawnExec (float time)
	/// <summary>
	/// Holds the spawn until the shoot layer is back at its empty state and the hit clip has ended,
	/// so the previous use of this object is fully reset.
	/// </summary>
	void WaitForSpawnExec(float time) {
		
		anim.speed = 1f;
		
		shootState = anim.GetCurrentAnimatorStateInfo(2);
		hitState = anim.GetCurrentAnimatorStateInfo(4);
		
		bool wait = shootState.nameHash != gfxShotEmptyState;
		wait = wait || hitState.nameHash == gfxHitState;
		
		if (!wait) {
			
			State = Spawn;
		}
	}
	#endregion
	
	#region WaitForSpawnExit (float time)
	void WaitForSpawnExit(float time) {

	}
	#endregion
	
	#region SpawnEnter (float time)
	/// <summary>
	/// Counts the spawn, hides nothing but shows the meshes and disables the collider until
	/// SpawnExit. It then picks one of three paths: the intro on the first boss spawn, an instant
	/// Stopped when the waypoint's spawn animation is NONE, or otherwise stays in Spawn with a jump
	/// sound.
	/// </summary>
	void SpawnEnter(float time) {
		gameManager.EnemySpawned++;
		
		shootAnimFlag = false;
		shootTime = -1f;
		
		stateEnterTime = time;
		
		watchCam = true;
		
		enemyCollider.enabled = false;
		
		// currenWayPoint is 0 here, so the first waypoint is the spawn point.
		currenWayPointForDebug = wayPointList[currenWayPoint];
		
		bool instantSpawn = false;
		
		EnemyWayPointDescr wayPointDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		
		if (wayPointDescr != null) {
			
			if (wayPointDescr.spawAnim == EnemyWayPointDescr.SpawnAnim.NONE) {
			
				instantSpawn = true;
			}
			
			if (wayPointDescr.spawnSmokeEffect != null) {
				
				ParticleSystem ps = (ParticleSystem)Instantiate(wayPointDescr.spawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity);
				
				ps.Play();
				
				Destroy(ps.gameObject, 4f);
			}
		}
		
		// faccio lo show
		foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers) {
			renderer.enabled = true;
		}
		
		bool playIntro = false;
		
		// se è il primo sbirro che spawna durante una fight con l'ultimo boss, via la con l'intro
		if (LevelBossManager.Instance != null && LevelBossManager.Instance.FirstBossSpawn == true) {
			
			// The flag is cleared so only one spawn per fight plays the intro.
			LevelBossManager.Instance.FirstBossSpawn = false;
			playIntro = true;
		}
		
		if (playIntro) {
			
			anim.Play(gfxIntroState, 0);
			State = Intro;
		}
		else if (instantSpawn) {
			
			anim.Play(gfxStayState, 0);
			State = Stopped;
		}
		else {
			
			// il salto
			AudioManager.Instance.Play3DSound(gameObject, "NinjaJump");
		}
	}
	#endregion
	
	#region SpawnExec (float time)
	/// <summary>
	/// Leaves Spawn once the Spawn clip reaches normalizedTime 1; any other locomotion clip counts
	/// as finished right away.
	/// </summary>
	void SpawnExec(float time) {
		
		bool changeState = false;
		
		if (locomotioState.nameHash == gfxSpawnState) {
			
			if (locomotioState.normalizedTime >= 1f) {
				
				changeState = true;
			}
		}
		else {
			
			changeState = true;
		}
		
		if (changeState) {
			
			State = Stopped;
		}
	}
	#endregion
	
	#region SpawnExit (float time)
	void SpawnExit(float time) {
		
		// The collider stays off for the whole spawn animation and comes back when Spawn is left
		// by any path.
		enemyCollider.enabled = true;
	}
	#endregion
	
	#region IntroEnter (float time)
	void IntroEnter(float time) {
		
		stateEnterTime = time;
		
		watchCam = true;
		
		introDone = false;
		
		enemyCollider.enabled = true;
	}
	#endregion
	
	#region IntroExec (float time)
	/// <summary>
	/// Two phases: first wait to see the intro clip playing, then move to Stopped on the first
	/// frame it is no longer playing.
	/// </summary>
	void IntroExec(float time) {
		
		if (locomotioState.nameHash == gfxIntroState) {
			
			introDone = true; 
		}
		else if (introDone) {
			State = Stopped;
		}
	}
	#endregion
	
	#region IntroExit (float time)
	void IntroExit(float time) {
		
	}
	#endregion
	
	#region UnspawnEnter (float time)
	/// <summary>
	/// Disables the collider and finishes immediately when the waypoint's unspawn animation is
	/// NONE; otherwise it raises the unspawn flag and waits for the clip.
	/// </summary>
	void UnspawnEnter(float time) {
		
		stateEnterTime = time;
		
		watchCam = true;
		
		enemyCollider.enabled = false;
		
		bool instantUnspawn = false;
		
		EnemyWayPointDescr wayPointDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		
		if (wayPointDescr != null) {
			
			if (wayPointDescr.unspawAnim == EnemyWayPointDescr.UnspawnAnim.NONE) {
				
				instantUnspawn = true;
			}
			
			if (wayPointDescr.unspawnSmokeEffect != null) {
				
				ParticleSystem ps = (ParticleSystem)Instantiate(wayPointDescr.unspawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity);
				
				ps.Play();
				
				Destroy(ps.gameObject, 4f);
			}
		}
		
		// Coming from Dead always plays the unspawn animation, whatever the waypoint says.
		if (PrevState == Dead) {
			
			instantUnspawn = false;
		}
		
		if (instantUnspawn) {
			
			// sono finito
			Finished();
		}
		else {
			
			unspawnAnimFlag = true;
			
			// il salto
			AudioManager.Instance.Play3DSound(gameObject, "NinjaJump");
		}
	}
	#endregion
	
	#region UnspawnExec (float time)
	void UnspawnExec(float time) {
		
		bool terminate = false;
		
		// Finishes only when the finish layer is in the Unspawn clip and has played through once.
		if (finishState.nameHash == gfxUnspawnState && finishState.normalizedTime >= 1f) {
			
			terminate = true;
		}
		
		if (terminate) {

			Finished();
		}
	}
	#endregion
	
	#region UnspawnExit (float time)
	void UnspawnExit(float time) {
		
		// fermo l'animazione perche e bloccata
		unspawnAnimFlag = false;
	}
	#endregion
	
	#region MovingEnter (float time)
	void MovingEnter(float time) {
		
		stateEnterTime = time;
		
		watchCam = false;
		
		// The id of the looping run sound is kept so MovingExit can free it.
		runAudioSourceId = AudioManager.Instance.Play3DSound(gameObject, "NinjaRun", true);
		runAudioSource = AudioManager.Instance.Get3DSoundAudioSource(runAudioSourceId);
	}
	#endregion
	
	#region MovingExec (float time)
	/// <summary>
	/// Moves in a straight line from the previous waypoint towards the current one, arming any
	/// pending shot on time.
	/// </summary>
	void MovingExec(float time) {
		
		if (shootTime >= 0f && time >= shootTime) {
		
			shootTime = -1f;
			shootAnimFlag = true;
		}
		
		// controllo la distanza dalla fine della strada
		Vector3 destination = wayPointList[currenWayPoint].transform.position;
		
		// Indexing currenWayPoint - 1 is safe because Moving is entered only after StoppedExec or
		// TeleportExec has advanced the index past 0.
		Vector3 wayDir = destination - wayPointList[currenWayPoint - 1].transform.position;
		wayDir.y = 0f;
		wayDir.Normalize();

		Vector3 moveDir = destination - transform.position;
		moveDir.y = 0f;
		
		// controllo il passaggio da dietro
		if (Vector3.Dot(moveDir, wayDir) <= 0f) {
			
			State = Stopped;
		}
		else {
		
			transform.LookAt(transform.position + moveDir);
			
			// During the hit clip the run slows to 15 % of enemySpeed.
			float moveSpeed = (enemySpeed * (hitState.nameHash == gfxHitState ? 0.15f : 1f));
			moveVector = moveDir.normalized * moveSpeed;
			
			// diventato piu veloce
			if (runAudioSource != null)
			runAudioSource.pitch = moveSpeed * 0.38f;
		}
	}
	#endregion
	
	#region MovingExit (float time)
	void MovingExit(float time) {
		
		if (AudioManager.Instance != null) {
			AudioManager.Instance.Free3DSound(runAudioSourceId);
		}
		
		// Clears any shot not yet armed so it cannot fire in the next state.
		shootTime = -1f;
	}
	#endregion
	
	#region JumpEnter (float time)
	/// <summary>
	/// Reads the jump settings from the waypoint being left. jumpCoeff is the flight time in
	/// seconds (1 unless the descriptor gives a positive value), and the launch velocity is
	/// computed so the arc ends on the current waypoint after that time.
	/// </summary>
	void JumpEnter(float time) {
		
		stateEnterTime = time;
		
		watchCam = false;
		
		// default coefficiente di salto
		jumpLoopAnimType = 0;
		jumpCoeff = 1f;
		
		EnemyWayPointDescr wayPointDescr = wayPointList[currenWayPoint - 1].GetComponent<EnemyWayPointDescr>();
		
		if (wayPointDescr != null) {
			
			if (wayPointDescr.jumpCoeff > 0f) {
				jumpCoeff = wayPointDescr.jumpCoeff;
			}
			
			if (wayPointDescr.jumpAnim == EnemyWayPointDescr.JumpAnim.JUMP2) {
				jumpLoopAnimType = 1;
			}
		}

		jumpSpeed = CalculateJumpSpeed(wayPointList[currenWayPoint - 1].transform.position, 
										wayPointList[currenWayPoint].transform.position, 
										jumpCoeff);
		
		jumpAnimFlag = true;
		
		// A value below any real height, so the first JumpExec records the actual apex.
		jumpHeight = -100f;
		
		AudioManager.Instance.Play3DSound(gameObject, "NinjaJump");
		
		landSndDone = false;
	}
	#endregion
	
	#region JumpExec (float time)
	/// <summary>
	/// Integrates gravity into jumpSpeed each frame and uses it as the velocity; it lands by time
	/// rather than by collision once jumpCoeff seconds have passed.
	/// </summary>
	void JumpExec(float time) {
		
		if (transform.position.y > jumpHeight) {
		
			jumpHeight = transform.position.y;
		}
		
		if (shootTime >= 0f && time >= shootTime) {
			
			shootTime = -1f;
			
			shootAnimFlag = true;
		}
		
		if (time - stateEnterTime >= jumpCoeff) {
			
			// calcolo il movimento nello step successivo
			moveVector = (wayPointList[currenWayPoint].transform.position - wayPointList[currenWayPoint - 1].transform.position);
			moveVector.Normalize();
			
			transform.position = new Vector3(transform.position.x, wayPointList[currenWayPoint].transform.position.y, transform.position.z);
			
			State = Stopped;
		}
		else {

			jumpSpeed += Physics.gravity * TimeManager.GetDeltaTime;

			transform.LookAt(transform.position + new Vector3(jumpSpeed.x, 0f, jumpSpeed.z).normalized);
			
			// From the apex onward, the landing clip is scrubbed by fall progress: an apex of 5,
			// target 0 and height 1 give (5 - 1) / (5 - 0) = 0.8. The landing sound plays once
			// past 0.9.
			if (jumpSpeed.y < 0f) {
			
				jumpAnimFlag = false;
				
				float normTime = (jumpHeight - transform.position.y) / (jumpHeight - wayPointList[currenWayPoint].transform.position.y);
				
				normTime = Mathf.Clamp01(normTime);
				
				anim.SetFloat("Landing", normTime);
				
				if (locomotioState.nameHash == gfxLandState) {
				
					// Lerping by the frame time moves the clip only a little towards the fall
					// progress, which smooths the scrub.
					anim.Play(gfxLandState, 0, Mathf.Lerp(locomotioState.normalizedTime, normTime, TimeManager.GetDeltaTime));
					
					if (landSndDone == false && normTime > 0.9f) {
						
						AudioManager.Instance.Play3DSound(gameObject, "NinjaLanding");
						
						landSndDone = true;
					}
				}
			}
			
			moveVector = jumpSpeed;
		}
	}
	#endregion
	
	#region JumpExit (float time)
	void JumpExit(float time) {
		
		shootTime = -1f;
		
		jumpAnimFlag = false;
		
		// Restores "Landing" to 1, the value OnEnable also uses, so a later clip does not start
		// mid-landing.
		anim.SetFloat("Landing", 1f);
	}
	#endregion
	
	#region TeleportEnter (float time)
	/// <summary>
	/// Hides the body, stops the aura and collider, and moves instantly to the current waypoint. It
	/// then reads speed and stop time from that waypoint and notifies the entity; puffs of
	/// teleportFx mark the departure.
	/// </summary>
	void TeleportEnter(float time) {
		
		stateEnterTime = time;
		
		shootTime = -1f;
		stopTime = 0f;
		enemySpeed = speed;
		
		if (teleportFx != null) {
			
			ParticleSystem ps = (ParticleSystem)Instantiate(teleportFx.renderer.particleSystem, transform.position + (Vector3.up * 1.25f), Quaternion.identity);
			
			ps.Play();
			
			Destroy(ps.gameObject, 4f);
		}
		
		// faccio sparire
		foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers) {
			renderer.enabled = false;
		}
		
		if (aureaFx != null) {
			aureaFx.Stop();
			aureaFx.Clear();
		}
		
		enemyCollider.enabled = false;
		
		transform.position = wayPointList[currenWayPoint].transform.position;
		stoppedPos = transform.position;
		
		EnemyWayPointDescr wayPointDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		
		if (wayPointDescr != null) {
			
			if (wayPointDescr.speed > 0f) {
				enemySpeed = wayPointDescr.speed;
			}
			
			stopTime = wayPointDescr.stopTime;
		}

		entity.NotifyStartTeleport();
		
		watchCam = true;
		
		AudioManager.Instance.Play3DSound(gameObject, "Teleport");
	}
	#endregion
	
	#region TeleportExec (float time)
	void TeleportExec(float time) {
		
		Vector3 dir = stoppedPos - transform.position;
		dir.y = 0f;
		
		// Drifts back towards the anchor at 10 % of enemySpeed if pushed more than 0.25 units
		// away.
		if (dir.magnitude > 0.25f) {
			moveVector = dir.normalized * enemySpeed * 0.1f;
		}
		
		// After stopTime the enemy reappears and advances exactly like StoppedExec.
		if (time - stateEnterTime > stopTime) {
			
			AudioManager.Instance.Play3DSound(gameObject, "NinjaPuff");
			
			// ritorno visibile
			foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers) {
				renderer.enabled = true;
			}
			
			if (aureaFx != null) 
				aureaFx.Play();
			
			enemyCollider.enabled = true;
			
			if (teleportFx != null) {
				
				ParticleSystem ps = (ParticleSystem)Instantiate(teleportFx.renderer.particleSystem, transform.position + (Vector3.up * 1.25f), Quaternion.identity);
				
				ps.Play();
				
				Destroy(ps.gameObject, 4f);
			}
			
			// controllo
			if (currenWayPoint < (wayPointList.Count - 1)) {
				
				EnemyWayPointDescr stoppedWayPointDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
				
				currenWayPoint++;
				
				currenWayPointForDebug = wayPointList[currenWayPoint];
				
				int newState = Moving;
				
				if (stoppedWayPointDescr != null) {
					
					if (stoppedWayPointDescr.jump == true) {
						
						newState = Jump;
					}
					else if (stoppedWayPointDescr.teleport == true) {
						
						newState = Teleport;
					}
				}
				
				State = newState;
			}
			else {
				
				State = Unspawn;
			}
		}
	}
	#endregion
	
	#region TeleportExit (float time)
	/// <summary>
	/// Pairs with NotifyStartTeleport in TeleportEnter, whichever state follows.
	/// </summary>
	void TeleportExit(float time) {
		
		entity.NotifyEndTeleport();
	}
	#endregion

	#region StoppedEnter (float time)
	/// <summary>
	/// Anchors the position and loads the waypoint's speed, stop time and optional shot. A
	/// shootTime of 0 or more schedules the shot that many seconds after arrival.
	/// </summary>
	void StoppedEnter(float time) {
		
		stoppedPos = transform.position;
		
		stateEnterTime = time;
		
		shootTime = -1f;
		stopTime = 0f;
		enemySpeed = speed;
		
		EnemyWayPointDescr wayPointDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		
		if (wayPointDescr != null) {
			
			if (wayPointDescr.speed > 0f) {
				enemySpeed = wayPointDescr.speed;
			}
			
			stopTime = wayPointDescr.stopTime;
			
			if (wayPointDescr.shootTime >= 0f) {
			
				// shootWeapon decides in ShootShuriken whether a bomb or a shuriken is thrown.
				shootTime = time + wayPointDescr.shootTime;
				shootWeapon = wayPointDescr.weapon;
				
				enemyShurikenLauncher.enabled = true;
			}
		}
		
		watchCam = true;
	}
	#endregion
	
	#region StoppedExec (float time)
	void StoppedExec(float time) {
		
		Vector3 dir = stoppedPos - transform.position;
		dir.y = 0f;
		
		if (dir.magnitude > 0.25f) {
			moveVector = dir.normalized * enemySpeed * 0.1f;
		}
		
		if (shootTime >= 0f && time >= shootTime) {
			
			shootTime = -1f;
			shootAnimFlag = true;
		}
		
		// After stopTime seconds, moves on to the next waypoint, or unspawns at the last one. The
		// transition is chosen from the descriptor of the waypoint being left: jump takes priority
		// over teleport, and Moving is the default.
		if (time - stateEnterTime > stopTime) {
			
			if (currenWayPoint < (wayPointList.Count - 1)) {
				
				EnemyWayPointDescr stoppedWayPointDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
				
				currenWayPoint++;
				
				currenWayPointForDebug = wayPointList[currenWayPoint];

				int newState = Moving;
				
				if (stoppedWayPointDescr != null) {
					
					if (stoppedWayPointDescr.jump == true) {
						
						newState = Jump;
					}
					else if (stoppedWayPointDescr.teleport == true) {
						
						newState = Teleport;
					}
				}
				
				State = newState;
			}
			else {
				
				State = Unspawn;
			}
		}
	}
	#endregion
	
	#region StoppedExit (float time)
	void StoppedExit(float time) {
		
	}
	#endregion
	
	#region GoToPlayerEnter (float time)
	void GoToPlayerEnter(float time) {
		
		stateEnterTime = time;
		
		watchCam = true;
		
		// Four times the base speed: 1.5 gives 6.
		enemySpeed = speed * 4f;
	}
	#endregion
	
	#region GoToPlayerExec (float time)
	/// <summary>
	/// Runs towards a point 3 units in front of the camera and stops within 0.5 units of it,
	/// measured on the horizontal plane.
	/// </summary>
	void GoToPlayerExec(float time) {
		
		Vector3 destination = camRef.transform.position + (camRef.transform.forward * 3f);

		Vector3 moveDir = destination - transform.position;
		
		moveDir.y = 0f;
	
		if (moveDir.magnitude < 0.5f) {
			
			State = Stopped;
		}
		else {
		
			transform.LookAt(transform.position + moveDir);
			
			moveVector = moveDir.normalized * enemySpeed;
		}
	}
	#endregion
	
	#region GoToPlayerExit (float time)
	void GoToPlayerExit(float time) {
		
	}
	#endregion
	
	#region AttackEnter (float time)
	void AttackEnter(float time) {
		
		stateEnterTime = time;
		
		watchCam = true;
		
		enemySpeed = speed * 4f;
	}
	#endregion
	
	#region AttackExec (float time)
	/// <summary>
	/// Behaves the same as GoToPlayerExec: it runs to 3 units ahead of the camera and stops within
	/// 0.5.
	/// </summary>
	void AttackExec(float time) {
		
		Vector3 destination = camRef.transform.position + (camRef.transform.forward * 3f);
		
		Vector3 moveDir = destination - transform.position;
		
		moveDir.y = 0f;
		
		if (moveDir.magnitude < 0.5f) {
			
			State = Stopped;
		}
		else {
		
			transform.LookAt(transform.position + moveDir);
			
			moveVector = moveDir.normalized * enemySpeed;
		}
	}
	#endregion
	
	#region AttackExit (float time)
	void AttackExit(float time) {
		
	}
	#endregion
	
	#region DeadEnter (float time)
	/// <summary>
	/// Freezes movement speed, turns the last hit into a flat knockback (hitVector × 1.05, so
	/// (2,0,0) becomes (2.1,0,0)), and asks LevelBossManager whether this death is a knockdown. It
	/// also informs the game manager and picks a hurt or death sound by category and outcome.
	/// </summary>
	void DeadEnter(float time) {
		
		enemyCollider.enabled = false;
		
		stateEnterTime = time;
		
		enemySpeed = 0f;
		
		groundPos = Vector3.zero;
		// rayTime is measured against the absolute game clock, so the first ground ray is cast
		// once it passes 1.2 s, and then every 0.2 s.
		rayTime = 1f;
		
		deadVel = hitVector * 1.05f;
		deadVel.y = 0f;
		
		canStandUp = false;
		
		// vedo se posso rialzarmi
		if (LevelBossManager.Instance != null) {
			
			canStandUp = LevelBossManager.Instance.CanStandUp();
		}
		
		anim.SetBool("CanStandUp", canStandUp);
		
		gameManager.NotifyEnemyDead(gameObject);
		
		// suono morte
		string sndDeath;
		
		if (canStandUp) {
			
			if (entity.Category == EntityManager.EntityCategory.NINJA_BOSS) {
				
				sndDeath = "NinjaBoss_Hit";
			}
			else {
				
				sndDeath = "Kunoici_Hit";
			}
		}
		else {
		
			if (entity.Category == EntityManager.EntityCategory.NINJA_BOSS) {
				
				sndDeath = "NinjaBoss_Death";
			}
			else {
				
				sndDeath = "KunoichiBossDeath";
			}
		}
		
		AudioManager.Instance.Play3DSound(gameObject, sndDeath);
	}
	#endregion
	
	#region DeadExec (float time)
	void DeadExec(float time) {
		
		if (rayTime > 0f) {
			
			if (time - rayTime > 0.2f) {
				
				rayTime = time;
				
				RaycastHit hitInfo;
				
				// Casts down from 1 unit above, ignoring the enemy, trigger and projectile layers,
				// and keeps the hit point raised 0.04 as the floor. Until a hit is found, the
				// floor is y = 0.
				if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hitInfo, 100f, 
				    ~((1 << LayerMask.NameToLayer("enemy")) | 
					(1 << LayerMask.NameToLayer("trigger")) |
					(1 << LayerMask.NameToLayer("shuriken")) | 
					(1 << LayerMask.NameToLayer("kunai")) | 
					(1 << LayerMask.NameToLayer("bomb")) | 
					(1 << LayerMask.NameToLayer("enemyShuriken"))))) {
					
					groundPos = hitInfo.point + Vector3.up * 0.04f;
				}
			}
		}

		if (hitDirFlat.magnitude > 0f) {
			
			// Faces away from the direction the last living hit came from.
			transform.LookAt(transform.position - (hitDirFlat * 10f));
		}
		
		float deltaTime = TimeManager.GetDeltaTime;
		
		// The knockback decays by 10 × frame time each frame: about 16 % per frame at 60 fps.
		deadVel = deadVel + (Vector3.zero - deadVel) * deltaTime * 10f;
		
		// The downward speed grows with time since death, giving a fall at 2.25 g, and the
		// knockback is added on top.
		moveVector += 2.25f * Physics.gravity * (time - stateEnterTime) + deadVel;
		
		// Clamps to the floor and cancels this frame's vertical motion once the body reaches
		// groundPos.
		if (transform.position.y <= groundPos.y) {
		
			transform.position = new Vector3(transform.position.x, groundPos.y, transform.position.z);
			moveVector.y = 0f;
		}

		// Without stand-up, it waits for the die clip to finish, plays the death effect, stops the
		// aura and goes to Void. With stand-up, it waits for the StandUp clip and then unspawns.
		if (canStandUp == false) {
			
			if (finishState.nameHash == gfxDieState && finishState.normalizedTime >= 1f) {
				
				if (deathFx != null) {
					
					ParticleSystem ps = (ParticleSystem)Instantiate(deathFx.renderer.particleSystem, transform.position + (Vector3.up * 1.25f), Quaternion.identity);
					
					ps.Play();
					
					Destroy(ps.gameObject, 4f);
					
					AudioManager.Instance.Play3DSound(gameObject, "Teleport");
				}
				
				if (aureaFx != null) {
					aureaFx.Stop();
					aureaFx.Clear();
				}
				
				State = Void;
			}
		}
		else {
			
			if (finishState.nameHash == gfxStandUpState && finishState.normalizedTime >= 1f) {
				
				State = Unspawn;
			}
		}
	}
	#endregion
	
	#region DeadExit (float time)
	void DeadExit(float time) {
		
		Debug.Log("DeadExit");
		
		// Restores the collider that DeadEnter disabled, so a reused enemy can be hit again.
		enemyCollider.enabled = true;
	}
	#endregion
}
