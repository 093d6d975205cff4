/*
 * Runs a boss enemy as a finite-state machine built on FSM_: Start registers each state id with
 * the names of its enter, exec and exit methods, and Update calls UpdateFSM once per frame. Exec
 * methods write moveVector as a per-second velocity, which Update scales by frame time, applies,
 * and follows with rotation smoothing and animator updates. The usual cycle is Spawn, Stopped,
 * Intro (started by a message), then repeated SwordAttack runs toward the camera that deflect
 * shurikens until stamina runs out. After that come LostSword, GoToSword and PickUpSword, with
 * trap hits during pickup leading to TrapDamage or Dead, and GoToNextStep moving to the next
 * waypoint. Methods ending in Event are called from animation events, and locomotioState is
 * refreshed after UpdateFSM, so each Exec sees the animator state from the previous frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SamuraiBossController : FSM_ {
	/// <summary>
	/// Default walking speed; StoppedEnter copies it into enemySpeed unless the current waypoint's
	/// descriptor gives a positive speed.
	/// </summary>
	public float speed = 1.5f;
	public float swordAttackSpeed = 1.5f;
	public float gotoSwordSpeed = 5.0f;
	public float backJumpSpeed = 12.0f;
	public float zigZagSpeed = 5.0f;
	/// <summary>
	/// Largest sideways offset from the attack line while zig-zagging, scaled down toward the end
	/// of the line by zigZagForwardFactor.
	/// </summary>
	public float zigZagAmount = 1.5f;
	/// <summary>
	/// Deflections allowed before the sword is lost at the lowest difficulty; StoppedEnter
	/// interpolates from this toward lostSwordDeflectCountMax.
	/// </summary>
	public int lostSwordDeflectCount = 3;
	public int lostSwordDeflectCountMax = 6;
	/// <summary>
	/// Chooses the first lost-sword clip on the first loss and the second clip on every later one.
	/// </summary>
	private bool lostSwordFirstTime = true;

	/// <summary>
	/// Horizontal radius and cone half-angle in degrees, around the boss's facing, inside which
	/// CheckShurikens catches a shuriken.
	/// </summary>
	public float deflectShurikenDist = 2.5f;
	public float deflectShurikenAngle = 35.0f;

	public GameObject hitFx;
	public Collider enemyCollider;
	public GameObject katanaPrefab;
	public GameObject lostKatanaGo;
	public GameObject fxBossMarker;
	public GameObject fxDustPrefab;
	public GameObject dustPlaceholderLeft;
	public GameObject dustPlaceholderRight;
	public GameObject fxKatanaDustPrefab;
	public GameObject fxShurikenHitPrefab;

    public SwordWeaponTrailController swordWeaponTrailController;

	private Entity entity;
	
	private List<GameObject> wayPointList;

	/// <summary>
	/// Index into wayPointList. Index 0 is the spawn point; MovingExec also reads the entry before
	/// it, so Moving needs an index of 1 or more.
	/// </summary>
	private int currenWayPoint = 0;

	public int CurrenWayPoint {
		get{ return currenWayPoint; }
	}

	public List<GameObject> WayPointList {
		get {
			return wayPointList;
		}
		set {
			wayPointList = value;
		}
	}

	private bool initialized = false;
	/// <summary>
	/// Time of the last hit, or -1; Update puts it back to -1 once 0.25 seconds have passed.
	/// </summary>
	private float hitTime = -1.0f;
	/// <summary>
	/// Velocity for this frame in units per second. Update zeroes it before UpdateFSM, so a state
	/// that does not write it leaves the boss standing.
	/// </summary>
	private Vector3 moveVector = Vector3.zero;

	/// <summary>
	/// When true, Update turns the boss each frame to face the camera on the horizontal plane.
	/// </summary>
	private bool watchCam = false;
	
	private GameObject camRef;

	private float stopTime;
	private float stateEnterTime;
	/// <summary>
	/// The first frame after enabling takes the current rotation as is, so the smoothing does not
	/// start from a stale prevRot.
	/// </summary>
	private bool firstFrame = true;
	private Quaternion prevRot;
	private Vector3 speedVector;
	private float enemySpeed = 0.0f;
	
	public GameObject katanaGeo;

	private GameManager gameManager;
	private CameraStepMovementController cameraStepMovementController;
	private Health health;
	
	private Animator anim;
	private AnimatorStateInfo locomotioState;
	private AnimatorStateInfo deflectState;
	private SkinnedMeshRenderer skinnedMeshRenderer;

	private GameObject katana = null;
	private Animation katanaAnim;
	private GameObject katanaPickUpTargetGo;
	private SwordWeaponTrailController katanaLostWeaponTrail;
	/// <summary>
	/// A start time of -1 means no katana flight is running; OnLostSwordEvent sets a real time to
	/// start one.
	/// </summary>
	private float lostKatanaStartTime = -1.0f;
	private float lostKatanaTime = -1.0f;

	private int deflectCount = 0;
	/// <summary>
	/// Kept as a float so GetStamina divides in floating point instead of truncating.
	/// </summary>
	private float deflectCountMax = 0;

	private LevelBossSamuraiManager levelBossSamuraiManager;
	private int trapDamageCount = 0;

	/// <summary>
	/// Waypoint indices visited by GoToNextStep in order, wrapping around.
	/// </summary>
	private int[] stepsLoopIdxs;

	// gfx hash
	private static int gfxStayState = Animator.StringToHash("SamuraiBossLocomotionLayer.Stay");
	private static int gfxIntroState = Animator.StringToHash("SamuraiBossLocomotionLayer.Intro");
	private static int gfxAttackState = Animator.StringToHash("SamuraiBossLocomotionLayer.SwordAttack");
	private static int gfxBackJumpState = Animator.StringToHash("SamuraiBossLocomotionLayer.BackJump");
	private static int gfxLostSwordState = Animator.StringToHash("SamuraiBossLocomotionLayer.LostSword");
	private static int gfxLostSword2State = Animator.StringToHash("SamuraiBossLocomotionLayer.LostSword2");
	private static int gfxTrapDamageState = Animator.StringToHash("SamuraiBossLocomotionLayer.TrapDamage");
	private static int gfxDeadState = Animator.StringToHash("SamuraiBossLocomotionLayer.Dead");
	/// <summary>
	/// This hash is checked against layer 1, the deflect layer, and not the locomotion layer.
	/// </summary>
	private static int gfxDeflectState = Animator.StringToHash("DeflectLayer.Dead");

	private int stepId = 0;

	private GameObject hips;

	/// <summary>
	/// State ids passed to AddState and compared against State. Void has no methods and is used to
	/// park the machine.
	/// </summary>
	public static int Void = -100;
	public static int Spawn = 1;
	public static int Intro = 2;
	public static int Stopped = 3;
	public static int Moving = 4;
	public static int LostSword = 5;
	public static int GoToSword = 6;
	public static int PickUpSword = 7;
	public static int TrapDamage = 8;
	public static int SwordAttack = 9;
	public static int BackJump = 10;
	public static int WaitForSpawn = 11;
	public static int Dead = 13;
	public static int Unspawn = 14;
	
	/// <summary>
	/// Fraction of allowed deflections already used, clamped to 0..1; for example, 2 deflections
	/// out of 4 gives 0.5.
	/// </summary>
	public float GetStamina()
	{
		return Mathf.Clamp01(deflectCount / deflectCountMax);
	}
	
	public int GetTrapDamageCount()
	{
		return trapDamageCount;
	}

	/// <summary>
	/// Registers all states and starts in WaitForSpawn. This runs after the first OnEnable, which
	/// does not set a state itself because initialized is still false at that point.
	/// </summary>
	void Start () {
		camRef = GameObject.FindGameObjectWithTag("MainCamera");
		cameraStepMovementController = camRef.GetComponent<CameraStepMovementController>();
		AddState(Void, null, null, null);
		AddState(Spawn, "SpawnEnter", "SpawnExec", "SpawnExit");
		AddState(WaitForSpawn, "WaitForSpawnEnter", "WaitForSpawnExec", "WaitForSpawnExit");
		AddState(Intro, "IntroEnter", "IntroExec", "IntroExit");
		AddState(Stopped, "StoppedEnter", "StoppedExec", "StoppedExit");
		AddState(Moving, "MovingEnter", "MovingExec", "MovingExit");
		AddState(LostSword, "LostSwordEnter", "LostSwordExec", "LostSwordExit");
		AddState(GoToSword, "GoToSwordEnter", "GoToSwordExec", "GoToSwordExit");
		AddState(PickUpSword, "PickUpSwordEnter", "PickUpSwordExec", "PickUpSwordExit");
		AddState(SwordAttack, "SwordAttackEnter", "SwordAttackExec", "SwordAttackExit");
		AddState(BackJump, "BackJumpEnter", "BackJumpExec", "BackJumpExit");
		AddState(TrapDamage, "TrapDamageEnter", "TrapDamageExec", "TrapDamageExit");
		AddState(Dead, "DeadEnter", "DeadExec", "DeadExit");
		AddState(Unspawn, "UnspawnEnter", "UnspawnExec", "UnspawnExit");
		
		anim = GetComponent<Animator>();
		
		State = WaitForSpawn;
	}

	private Vector3 hitDirFlat = Vector3.zero;
	private Vector3 deadVel = Vector3.zero;

	/// <summary>
	/// Caches components and animator state, finds the game manager by tag if one exists, and
	/// creates the hidden throwable katana.
	/// </summary>
	void Awake() {
		base.Awake();
		anim = GetComponent<Animator>();
		entity = GetComponent<Entity>();
		locomotioState = anim.GetCurrentAnimatorStateInfo(0);
		deflectState = anim.GetCurrentAnimatorStateInfo(1);

		skinnedMeshRenderer = this.GetComponentInChildren<SkinnedMeshRenderer>();

		health = GetComponent<Health>();		
		
		currenWayPoint = 0;
		
		GameObject gameManagerGo = GameObject.FindGameObjectWithTag("gameManagers");
		if(gameManagerGo != null)
		{
			gameManager = gameManagerGo.GetComponent<GameManager>();
		}
		
		InitKatana();

		hips = this.transform.FindChild("HIPS").gameObject;
	}
	
	/// <summary>
	/// Instantiates a separate katana object that stays inactive until OnLostSwordEvent throws it.
	/// It looks up the children Katana, KatanaDummy (the spot the boss walks to) and
	/// swordWeaponTrail by name and scales the object by 1.5.
	/// </summary>
	void InitKatana() {
		katana = Instantiate(katanaPrefab) as GameObject;
		GameObject katanaCursor = katana.transform.FindChild("Katana").gameObject;
		katanaAnim = katanaCursor.GetComponent<Animation>();
		katanaPickUpTargetGo = katanaCursor.transform.FindChild("KatanaDummy").gameObject;
		katanaPickUpTargetGo.SetActive(false);
		katanaLostWeaponTrail = katanaCursor.transform.FindChild("swordWeaponTrail").gameObject.GetComponent<SwordWeaponTrailController>();
		katana.SetActive(false);
		katana.transform.localScale = Vector3.one * 1.5f;
	}

	/// <summary>
	/// Called once the boss is back in the Stay clip after a pickup or a trap hit. With the array
	/// 1..5, successive calls pick waypoints 1, 2, 3, 4, 5, then 1 again. It then switches to
	/// Moving and informs the level manager.
	/// </summary>
	public void GoToNextStep()
	{
		if(stepId == stepsLoopIdxs.Length)
		{
			stepId = 0;
		}
		
		// Looks up the waypoint index for this step, then advances the step. stepId wraps to 0
		// once every slot has been used.
		currenWayPoint = stepsLoopIdxs[stepId];
		stepId++;	
		
		State = Moving;

		levelBossSamuraiManager.GoToNextStep();
	}
	
	/// <summary>
	/// Resets stamina, trap hits, health and animator flags for a fresh spawn and keeps the mesh
	/// hidden until SpawnEnter shows it. Only a re-enable after the first Update restarts the cycle
	/// at WaitForSpawn.
	/// </summary>
	void OnEnable() {
		firstFrame = true;
		health.Reset();
		currenWayPoint = 0;
		hitTime = -1.0f;
		skinnedMeshRenderer.enabled = false;
		deflectCount = 0;
		deflectCountMax = lostSwordDeflectCount;
		trapDamageCount = 0;
		
		anim.SetFloat("Speed", 0);
		anim.SetBool("Intro", false);
		anim.SetBool("Attack", false);
		anim.SetBool("BackJump", false);
		anim.SetBool("Deflect", false);
		anim.SetBool("GoToSword", false);
		anim.SetBool("PickUp", false);
		anim.SetBool("PickUpGood", false);
		anim.SetBool("GoToNextTrap", false);

		// The loop leaves out 0, so the currenWayPoint - 1 lookup in MovingExec stays in range.
		stepsLoopIdxs = new int[]{1, 2, 3, 4, 5};
		
		stepId = 0;
		levelBossSamuraiManager = LevelRoot.Instance.gameObject.GetComponent<LevelBossSamuraiManager>();

		if (initialized) {
			State = WaitForSpawn;
		}
	}
	
	/// <summary>
	/// Switching to Void while disabled means no state method runs until OnEnable picks a state
	/// again.
	/// </summary>
	void OnDisable() {
		if (initialized) {
			State = Void;
		}
	}
	
	/// <summary>
	/// The first Update only sets initialized and returns, so the state machine first runs on the
	/// second frame. Movement stops whenever the entity is inactive, which is checked before and
	/// after UpdateFSM because a state can deactivate it.
	/// </summary>
	void Update () {
		if (!initialized) {
			initialized = true;
			return;
		}
		
		if (!anim) {
			return;
		}
		
		moveVector = Vector3.zero;
		if (!entity.IsActive) {
			return;
		}
		
		UpdateFSM(TimeManager.GetTime);
		
		if (!entity.IsActive) {
			return;
		}
		
		if (hitTime > 0.0f) {
			if (TimeManager.GetTime - hitTime >= 0.25f) {
				hitTime = -1.0f;
			}
		}

		
		// speedVector keeps the horizontal per-second velocity for the animator and the entity,
		// taken before moveVector becomes this frame's displacement.
		speedVector = new Vector3(moveVector.x, 0.0f, moveVector.z);
		moveVector *= Time.deltaTime;
		transform.position += moveVector;
		
		// A direct LookAt here (or in an Exec method) sets the target rotation, and the lerp below
		// then blends toward it from prevRot.
		if (watchCam) {
			Vector3 dirToCam = camRef.transform.position - transform.position;
			dirToCam.y = 0.0f;
			transform.LookAt(transform.position + dirToCam);
		}
		
		// smooth out rotations
		if (firstFrame) {
			prevRot = transform.rotation;
			firstFrame = false;
		}
		else {
			// Moves 7.5 times delta time of the remaining angle each frame; at 60 fps that is
			// about 12.5 percent per frame.
			prevRot = Quaternion.Lerp(prevRot, transform.rotation, TimeManager.GetDeltaTime * 7.5f);
			transform.rotation = prevRot;
		}
		
		UpdateAnimations();
		
		entity.SpeedVector = speedVector;
	}
	
	/// <summary>
	/// Refreshes cached animator state for both layers and drives the Speed parameter with half the
	/// horizontal speed, clamped to 1. For example, 1.5 units per second gives 0.75 and
	/// gotoSwordSpeed 5 gives 1. Other states send 0.
	/// </summary>
	private void UpdateAnimations()
	{
		if(State == Void)
		{
			return;
		}
		
		if(State == WaitForSpawn)
		{
			return;
		}
		
		locomotioState = anim.GetCurrentAnimatorStateInfo(0);
		deflectState = anim.GetCurrentAnimatorStateInfo(1);
		
		float speed = 0.0f;
		
		if(State == Moving || State == SwordAttack || State == GoToSword)
		{
			speed = Mathf.Clamp01(speedVector.magnitude * 0.5f);
		}
		
		anim.SetFloat("Speed", speed);
	}
	
	/// <summary>
	/// Ignores hits before the first Update or while the game is not in the Playing state.
	/// Otherwise it records the hit time and plays a particle effect at the hit point, removed
	/// after 4 seconds, and a sound.
	/// </summary>
	private void OnHit(Health.HitData hitData) {
		if (!initialized) {
			return;
		}
		
		if (gameManager.GameState != GameManager.GameStates.Playing) {
			return;
		}
		
		hitTime = TimeManager.GetTime;
				
		if (hitFx != null) {
			ParticleSystem ps = Instantiate(hitFx.renderer.particleSystem, hitData.pos, Quaternion.identity) as ParticleSystem;
			ps.Play(); // optional
			Destroy(ps.gameObject, 4f);
		}
				
		AudioManager.Instance.Play3DSound(this.gameObject, "NinjaOuch");
	}
	
	/// <summary>
	/// Deactivates the entity and hands it back through UnSpawn; used by UnspawnEnter.
	/// </summary>
	private void Finished() 
	{
		entity.IsActive = false;
		entity.UnSpawn();
	}
	
	/// <summary>
	/// Flags the incoming shuriken as deflected so CheckShurikens skips it, spawns an enemy
	/// shuriken at the same spot, destroys the original by message, and launches the new one toward
	/// a point 0.7 ahead of and 0.275 below the camera in camera space.
	/// </summary>
	private void DeflectShuriken(Shuriken _shuriken)
	{
		_shuriken.deflected = true;
		
		GameObject newShurikenGo = ShurikenDatabase.Instance.SpawnShuriken(ShurikenDatabase.ShurikenType.ENEMY_SHURIKEN1, _shuriken.transform.position, Quaternion.identity, Vector3.one);
		Shuriken newShuriken = newShurikenGo.GetComponent<Shuriken>();
		newShuriken.deflected = true;
		
		
		_shuriken.SendMessage("DestroyShuriken", _shuriken.transform.position);
		
		Vector3 vec = camRef.transform.TransformPoint(new Vector3(0, -0.275f, 0.7f)) - newShurikenGo.transform.position;
		newShuriken.gameObject.SendMessage("Launched", vec.normalized);
	}
	
	#region SPAWN_STATE
	
	void WaitForSpawnEnter(float time)
	{
	}
	
	/// <summary>
	/// Puts the animator back at normal speed and moves on to Spawn on the first Exec.
	/// </summary>
	void WaitForSpawnExec(float time)
	{
		anim.speed = 1.0f;
		
		State = Spawn;
	}
	
	void WaitForSpawnExit(float time)
	{
	}
	
	/// <summary>
	/// Plays the waypoint's spawn smoke if its descriptor has one, shows the mesh, snaps the
	/// animator to Stay and goes straight to Stopped. The collider turned off here is turned back
	/// on by SpawnExit.
	/// </summary>
	void SpawnEnter(float time) {
		stateEnterTime = time;
		
		watchCam = true;
		
		enemyCollider.enabled = false;
		
		EnemyWayPointDescr curWaypointEnemyDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(curWaypointEnemyDescr != null && curWaypointEnemyDescr.spawnSmokeEffect != null)
		{
			ParticleSystem ps = Instantiate( curWaypointEnemyDescr.spawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity ) as ParticleSystem;
			ps.Play(); // optional
			Destroy( ps.gameObject, 4f );
		}
		
		anim.Play(gfxStayState, 0);
		skinnedMeshRenderer.enabled = true;
		State = Stopped;
	}
	
	void SpawnExec(float time) {
	}
	
	void SpawnExit(float time) {
		enemyCollider.enabled = true;
	}
	#endregion SPAWN_STATE
	
	#region INTRO_STATE
	/// <summary>
	/// Clearing introDone keeps StoppedExec from starting an attack until the intro clip has
	/// played.
	/// </summary>
	void IntroEnter(float time) {
		Debug.Log("IntroEnter");
		stateEnterTime = time;
		
		watchCam = true;
		
		introDone = false;
		enemyCollider.enabled = true;
	}
	
	private bool introDone = false;
	
	/// <summary>
	/// Works in three phases: it sets Intro until the animator enters the Intro clip, marks done
	/// and clears the flag while the clip plays, and once the animator has left the clip it returns
	/// to Stopped.
	/// </summary>
	void IntroExec(float time) {		
		if(locomotioState.nameHash == gfxIntroState) // intro done
		{
			introDone = true;
			anim.SetBool("Intro", false);
		}
		else if(!introDone)
		{
			anim.SetBool("Intro", true);
		}
		else
		{
			State = Stopped;
		}
	}
	
	void IntroExit(float time) {
		Debug.Log("IntroExit");
		
		anim.SetBool("Intro", false);
	}
	#endregion INTRO_STATE
	
	#region SWORD_ATTACK_STATE
	/// <summary>
	/// Stamina partly recovers between attacks: the count is cut to 60 percent and truncated, so 3
	/// becomes 1. zigZag 0 means the charge runs straight until the first deflection.
	/// </summary>
	void SwordAttackEnter(float time) {
		Debug.Log("SwordAttackEnter");
		stateEnterTime = time;
				
		watchCam = true;
		
		attackDone = false;
		deflectCount = (int)(deflectCount * .6f);
		
		fxBossMarker.SetActive(true);
		fxBossMarker.GetComponent<ParticleSystem>().Play();
		
		zigZag = 0;
	}
	
	private int zigZag = 0;
	private bool attackDone = false;
	
	/// <summary>
	/// Charges along a ground line from the current waypoint to a point 3.5 units ahead of the
	/// camera. It deflects shurikens on the way and, at the end of the line, plays the attack and
	/// then moves to BackJump.
	/// </summary>
	void SwordAttackExec(float time) {
		bool deflect = false;
		
		// target pos
		Vector3 endLinePos = camRef.transform.position + camRef.transform.forward * 3.5f;
		endLinePos.y = 0.0f;
		Vector3 swordLineVector = endLinePos - wayPointList[currenWayPoint].transform.position;
		swordLineVector.y = 0.0f;
		Vector3 swordLineNormal = swordLineVector.normalized;
		
		// my pos
		Vector3 dirToCurrWayPoint = transform.position - wayPointList[currenWayPoint].transform.position;
		dirToCurrWayPoint.y = 0.0f;
		// swordPlaneNormal is horizontal and at right angles to the line, so dotSwordPlane is the
		// boss's signed sideways offset and myPorjectionOnTargetLine is its closest point on the
		// line.
		Vector3 swordPlaneNormal = Vector3.Cross(swordLineNormal, Vector3.up);
		float dotSwordPlane = Vector3.Dot(dirToCurrWayPoint, swordPlaneNormal);
		Vector3 myPorjectionOnTargetLine = swordLineNormal * Vector3.Dot(dirToCurrWayPoint, swordLineNormal) + wayPointList[currenWayPoint].transform.position;
		myPorjectionOnTargetLine.y = 0.0f;
		
		Vector3 dirToEndLine = endLinePos - myPorjectionOnTargetLine;
		// The end counts as reached once the projection is at or past endLinePos and the boss is
		// on the forward side of the waypoint. The same three-phase pattern as IntroExec then runs
		// the attack clip.
		if(Vector3.Dot(dirToEndLine, swordLineVector) <= 0.0f && Vector3.Dot(dirToCurrWayPoint, swordLineNormal) > 0.0f)
		{
			if(locomotioState.nameHash == gfxAttackState)
			{
				attackDone = true;
				anim.SetBool("Attack", false);
			}
			else if(!attackDone)
			{
				anim.SetBool("Attack", true);
				// BackJump is raised together with Attack, so the animator can go from the attack
				// straight into the jump clip.
				anim.SetBool("BackJump", true);
				fxBossMarker.GetComponent<ParticleSystem>().Stop();
			}
			else
			{
				State = BackJump;
				return;
			}
		}
		else
		{
			Vector3 dirToCam = camRef.transform.position - transform.position;
			dirToCam.y = 0.0f;
			transform.LookAt(transform.position + dirToCam);
			// The charge slows to 70 percent while the deflect layer is playing its clip.
			float speSpeed = swordAttackSpeed * (deflectState.nameHash == gfxDeflectState ? 0.7f : 1.0f);
			
			float zigZagFactor = 0.0f;
			// This factor is 1 at the waypoint and 0.5 at the end of the line; halfway it is 0.75,
			// which gives a target offset of 1.5 times 0.75, or 1.125.
			float zigZagForwardFactor = 0.5f + 0.5f * dirToEndLine.magnitude / swordLineVector.magnitude;
			if(zigZag != 0)
			{
				if(zigZag > 0)
				{
					// The factor is the gap left to the target offset on the chosen side, clamped
					// to 0 so it only pushes toward that side; zigZagSpeed then turns the gap into
					// sideways speed.
					zigZagFactor = zigZagAmount * zigZagForwardFactor - dotSwordPlane;
					if(zigZagFactor < 0)
					{
						zigZagFactor = 0.0f;
					}
				}
				else
				{
					zigZagFactor = (-zigZagAmount) * zigZagForwardFactor - dotSwordPlane;
					if(zigZagFactor > 0)
					{
						zigZagFactor = 0.0f;
					}
				}
			}
			
			moveVector = swordLineNormal * speSpeed + swordPlaneNormal * zigZagFactor * zigZagSpeed;
			
			// Scans every object tagged shuriken on each frame of the charge.
			GameObject[] shurikens = GameObject.FindGameObjectsWithTag("shuriken");
			Shuriken foundShuriken = null;
			deflect = CheckShurikens(shurikens, out foundShuriken);
			
			if(deflect)
			{
				// Each caught shuriken costs one point of stamina. Below the limit it is sent back
				// and the zig-zag side flips, with a random side the first time; reaching the
				// limit drops the sword. With a limit of 3 and a count of 0, the third catch leads
				// to LostSword.
				deflectCount++;
				
				if(deflectCount < deflectCountMax)
				{
					deflect = true;
					DeflectShuriken(foundShuriken);
					
					if(zigZag == 0)
					{
						// Range over ints returns 0..99, so 51..99 picks 1 and 0..50 picks -1.
						zigZag = UnityEngine.Random.Range(0, 100) > 50 ? 1 : -1;
					}
					else
					{
						zigZag = -zigZag;
					}
				}
				else
				{
					State = LostSword;
					return;
				}
			}
		}
		
		// Deflect is true only on frames where a shuriken was actually sent back.
		anim.SetBool("Deflect", deflect);
	}
	
	void SwordAttackExit(float time) {
		Debug.Log("SwordAttackExit");
		
		anim.SetBool("Attack", false);
		anim.SetBool("Deflect", false);
		
		fxBossMarker.SetActive(false);
	}
	
	/// <summary>
	/// Returns the first shuriken, in array order, that has not hit anything and has not been
	/// deflected, and that lies within deflectShurikenDist horizontally and inside the angle cone
	/// around the boss's facing. An empty array returns false with a null out value.
	/// </summary>
	private bool CheckShurikens(GameObject[] shurikens, out Shuriken _shuriken)
	{
		_shuriken = null;
		int size = shurikens.Length;
		
		for(int i = 0; i < size; i ++)
		{
			Shuriken shuriken = shurikens[i].GetComponent<Shuriken>();
			
			if(shuriken != null && !shuriken.Hit && !shuriken.deflected)
			{
				Vector3 dirToShuriken = shuriken.transform.position - transform.position;
				dirToShuriken.y = 0.0f;
				float shurikenDist = dirToShuriken.magnitude;
				
				if(shurikenDist < deflectShurikenDist && Vector3.Angle(dirToShuriken, transform.forward) < deflectShurikenAngle)
				{
					_shuriken = shuriken;
					
					Debug.Log("DEFLETTO " + _shuriken.name);
					
					return true;
				}
			}
		}
		
		return false;
	}
	#endregion SWORD_ATTACK_STATE

	#region SWORD_LOST_STATE

	/// <summary>
	/// Sets a stagger target 1.5 units to the boss's left and plays the matching lost-sword clip.
	/// The katana flight only begins when the clip fires OnLostSwordEvent.
	/// </summary>
	void LostSwordEnter(float time) {
		Debug.Log("LostSwordEnter");
		stateEnterTime = time;	
		
		watchCam = false;
		
		lostSwordSamuraiTargetPos = transform.position - transform.right * 1.5f;

		anim.Play(lostSwordFirstTime ? gfxLostSwordState : gfxLostSword2State, 0);
		lostKatanaStartTime = -1.0f;
		lostKatanaDone = false;
		katanaLostWeaponTrail.StartWeaponTrail();
		
		lostSwordFirstTime = false;
	}
	
	private Vector3 katanaTargetPos;
	private Vector3 lostKatanaStartPos;
	private bool lostKatanaDone;
	private Quaternion katanaRotTo;
	
	private Vector3 lostSwordSamuraiTargetPos;
	
	void LostSwordExec(float time) {
		// Closes 8 times delta time of the remaining gap each frame, which eases the boss to a
		// stop at the stagger target.
		transform.position = transform.position + (lostSwordSamuraiTargetPos - transform.position) * TimeManager.GetDeltaTime * 8.0f;
		
		if(	locomotioState.nameHash == gfxLostSwordState ||
			locomotioState.nameHash == gfxLostSword2State)
		{
			// Leaves for GoToSword only when the clip has fully played and the katana has also
			// landed; both are needed.
			if(locomotioState.normalizedTime >= 1.0f && lostKatanaDone)
			{
				State = GoToSword;
			}
		}
		
		if(lostKatanaStartTime > 0)
		{
			// Progress of the flight from 0 to 1. On landing it clamps, plays the stuck sound and
			// dust, stops the trail, and resets the start time so this block stops running.
			float timeMapped = (time - lostKatanaStartTime) / lostKatanaTime;
			
			if(timeMapped >= 1.0f)
			{
				timeMapped = 1.0f;
				lostKatanaDone = true;
				
				lostKatanaStartTime = -1.0f;
				
				AudioManager.Instance.Play3DSound(katana, "KatanaStuck");

				ParticleSystem fxDust = Instantiate( fxKatanaDustPrefab.renderer.particleSystem, katanaTargetPos, Quaternion.identity ) as ParticleSystem;
				fxDust.Play(); // optional
				Destroy( fxDust.gameObject, 4f );
				
				katanaLostWeaponTrail.StopWeaponTrail();
			}
			
			// A triangle curve that rises from 0 to 1 at the halfway point and falls back to 0,
			// scaled by 3 for height; at progress 0.25 the katana is 1.5 units above the straight
			// path.
			float mappedZPos = 0.0f;
			if(timeMapped <= 0.5f)
			{
				mappedZPos = timeMapped * 2.0f;
			}
			else
			{
				mappedZPos = 1.0f - (timeMapped - 0.5f) * 2.0f;
			}
			
			Vector3 targetPos = lostKatanaStartPos + (katanaTargetPos - lostKatanaStartPos) * timeMapped + Vector3.up * mappedZPos * 3.0f;
			katana.transform.position = targetPos;
			
			// The lerp factor grows with progress, so the katana reaches katanaRotTo exactly when
			// it lands.
			katana.transform.rotation = Quaternion.Lerp(katana.transform.rotation, katanaRotTo, timeMapped);
			
			// The clip speed is set to 0 in OnLostSwordEvent, so it is scrubbed by hand in step
			// with the flight.
			katanaAnim["Katana_export"].normalizedTime = timeMapped;
		}
	}
	
	void LostSwordExit(float time) {
		Debug.Log("LostSwordExit");
	}
	
	/// <summary>
	/// Animation event that throws the katana from the hand anchor toward the current waypoint at 4
	/// units per second of horizontal distance; 6 units takes 1.5 seconds. The final yaw faces the
	/// camera: the unsigned angle from world forward gets its sign from the y of the cross product.
	/// </summary>
	private void OnLostSwordEvent()
	{
		katanaTargetPos = wayPointList[currenWayPoint].transform.position;
		
		katana.SetActive(true);

		katana.transform.position = lostKatanaGo.transform.position;
		katana.transform.rotation = lostKatanaGo.transform.rotation;
		
		katanaAnim["Katana_export"].speed = 0.0f;
		katanaAnim.Play("Katana_export");
		
		lostKatanaStartPos = katana.transform.position;
		lostKatanaStartTime = TimeManager.GetTime;
		
		float katanaSpeed = 4.0f;
		Vector3 lostKatanaVector = lostKatanaStartPos - katanaTargetPos;
		lostKatanaVector.y = 0.0f;
		lostKatanaTime = (lostKatanaVector.magnitude) / katanaSpeed;
		
		Vector3 dirToCam = camRef.transform.position - katanaTargetPos;
		dirToCam.y = 0.0f;
		float dirAngle = Vector3.Angle(dirToCam, Vector3.forward);
		if(Vector3.Cross(dirToCam, Vector3.forward).y > 0.0f)
		{
			dirAngle = -dirAngle;
		}
		katanaRotTo = Quaternion.AngleAxis(dirAngle, Vector3.up);
	}
	#endregion
	
	#region SWORD_ATTACK_EVENTS
	/// <summary>
	/// Footstep effects: dust at the foot anchor, a camera shake, and a step notice to the level
	/// manager. BackJumpExec also calls both step events on landing.
	/// </summary>
	private  void StartLeftStepDustEvent()
	{
		ParticleSystem fx = Instantiate(fxDustPrefab.renderer.particleSystem, dustPlaceholderLeft.transform.position, dustPlaceholderLeft.transform.rotation) as ParticleSystem;
		fx.Play();
		Destroy(fx.gameObject, 4.0f);
		
		CameraStepMovementController.ShakeData shakeData = new CameraStepMovementController.ShakeData(TimeManager.GetTime, 0.5f, 0.5f, true);
		cameraStepMovementController.StartShake(shakeData);
		
		levelBossSamuraiManager.OnBossStep();
	}
	
	private  void StartRightStepDustEvent()
	{
		ParticleSystem fx = Instantiate(fxDustPrefab.renderer.particleSystem, dustPlaceholderRight.transform.position, dustPlaceholderRight.transform.rotation) as ParticleSystem;
		fx.Play();
		Destroy(fx.gameObject, 4.0f);
		
		CameraStepMovementController.ShakeData shakeData = new CameraStepMovementController.ShakeData(TimeManager.GetTime, 0.5f, 0.5f, true);
		cameraStepMovementController.StartShake(shakeData);
		
		levelBossSamuraiManager.OnBossStep();
	}
	
	/// <summary>
	/// Animation event during pickup that hides the thrown katana and sets swordExtract, which
	/// PickUpSwordExec and OnTrapDamageEnter read.
	/// </summary>
	private void OnSwordExtractionEvent()
	{
		katana.SetActive(false);
		swordExtract = true;
	}
	
	/// <summary>
	/// Deals 1 damage by sending OnHit to the camera object; a missing receiver is allowed.
	/// </summary>
	private void OnSwordAttackDoneEvent()
	{
		Health.HitData hitData = new Health.HitData();
		hitData.pos = transform.position;
		hitData.hitDamageValue = 1;
		hitData.hitBy = Health.HitBy.SAMURAI_BOSS;
		camRef.SendMessage("OnHit", hitData, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Shows the katana held by the boss; MovingEnter calls this directly.
	/// </summary>
	private void ShowKatanaGeoEvent()
	{
		Debug.Log("ShowKatanaGeoEvent");
		katanaGeo.renderer.enabled = true;
	}
	
	private void HideKatanaGeoEvent()
	{
		Debug.Log("HideKatana\t\tGeoEvent");
		katanaGeo.renderer.enabled = false;
	}
	
	private void StartSwordWeaponTrailEvent()
	{
		swordWeaponTrailController.StartWeaponTrail();
	}
	
	private void StopSwordWeaponTrailEvent()
	{
		swordWeaponTrailController.StopWeaponTrail();
	}
	#endregion
	#region GOTOSWORD
	
	private Vector3 gotoSwordStartPos;
	
	/// <summary>
	/// The start position gives the reference direction that GoToSwordExec uses to tell when the
	/// target has been passed.
	/// </summary>
	void GoToSwordEnter(float time) {
		Debug.Log("GoToSwordEnter");
		stateEnterTime = time;
		
		watchCam = false;
		gotoSwordStartPos = transform.position;
	}
	
	/// <summary>
	/// Runs toward the katana's pickup dummy on the ground plane. Arrival is reached once the
	/// remaining direction points against the starting direction, so overshooting in one frame also
	/// counts.
	/// </summary>
	void GoToSwordExec(float time) {
		anim.SetBool("GoToSword", true);
		
		Vector3 currWaypointPos = katanaPickUpTargetGo.transform.position;
		currWaypointPos.y = 0;
		
		Vector3 dirToGotoPos = currWaypointPos - gotoSwordStartPos;
		dirToGotoPos.y = 0.0f;
		Vector3 dirToWaypoint = currWaypointPos - transform.position;
		dirToWaypoint.y = 0.0f;
		
		if(Vector3.Dot(dirToWaypoint, dirToGotoPos) <= 0)
		{
			State = PickUpSword;
		}
		else
		{
			transform.LookAt(transform.position + dirToWaypoint);
			moveVector = dirToWaypoint.normalized * gotoSwordSpeed;
		}
	}
	
	void GoToSwordExit(float time) {
		Debug.Log("GoToSwordExit");
		anim.SetBool("GoToSword", false);
	}

	#endregion
	
	#region PICKUPSWORD
	
	private bool swordExtract = false;
	
	/// <summary>
	/// Pickup is the window in which trap messages hurt the boss; the level manager is told it has
	/// begun.
	/// </summary>
	void PickUpSwordEnter(float time) {
		Debug.Log("PickUpSwordEnter");
		
		levelBossSamuraiManager.OnStartPickupSword();
		
		stateEnterTime = time;
		
		watchCam = false;
		swordExtract = false;
		
		anim.SetBool("PickUp", true);
	}
	
	/// <summary>
	/// Keeps the boss facing from the pickup dummy toward the katana. After 8 seconds it switches
	/// to PickUpGood and, if the extraction event has fired, refills stamina. Once the animator is
	/// back in Stay it goes to the next step.
	/// </summary>
	void PickUpSwordExec(float time) {
		watchCam = false;
		
		Vector3 currWaypointPos = katana.transform.position;
		currWaypointPos.y = 0;
		
		Vector3 dirToWaypoint = currWaypointPos - katanaPickUpTargetGo.transform.position;
		dirToWaypoint.y = 0.0f;
		
		float dirAngle = Vector3.Angle(dirToWaypoint, Vector3.forward);
		if(Vector3.Cross(dirToWaypoint, Vector3.forward).y > 0.0f)
		{
			dirAngle = -dirAngle;
		}
		Quaternion rotTo = Quaternion.AngleAxis(dirAngle, Vector3.up);
		transform.rotation = rotTo;

		if(time - stateEnterTime > 8.0f)
		{
			anim.SetBool("PickUp", false);
			anim.SetBool("PickUpGood", true);
			anim.speed = 1.0f;
			if(swordExtract)
			{
				watchCam = true;
				deflectCount = 0;
			}
			
			if(locomotioState.nameHash.Equals(gfxStayState))
			{
				GoToNextStep();
			}
		}
	}
	
	void PickUpSwordExit(float time) {
		Debug.Log("PickUpSwordExit");
		watchCam = false;
		anim.SetBool("PickUp", false);
		anim.SetBool("PickUpGood", false);
		anim.speed = 1.0f;
	}
	
	#endregion
	#region TRAPDAMAGE_STATE
	
	/// <summary>
	/// Forces the trap damage clip. Exec waits for the animator to return to Stay before moving on,
	/// and Exit refills stamina.
	/// </summary>
	void TrapDamageEnter(float time) {
		Debug.Log("TrapDamageEnter");
		stateEnterTime = time;

		watchCam = false;
		
		anim.Play(gfxTrapDamageState, 0);
	
	}
	
	void TrapDamageExec(float time) {
		if(locomotioState.nameHash.Equals(gfxStayState))
		{
			GoToNextStep();
		}
	}
	
	void TrapDamageExit(float time) {
		Debug.Log("TrapDamageExit");
		deflectCount = 0;
	}
	#endregion TRAPDAMAGE_STATE
	
	#region BACKJUMP
	/// <summary>
	/// Stores the start point and the straight-line distance to the current waypoint, which
	/// BackJumpExec uses to measure progress.
	/// </summary>
	void BackJumpEnter(float time) {
		Debug.Log("BackJumpEnter");
		stateEnterTime = time;
		
		watchCam = true;

		anim.SetBool("BackJump", true);
		
		backJumpStartPos = transform.position;
		
		backJumpLength = (wayPointList[currenWayPoint].transform.position - backJumpStartPos).magnitude;
		
		land = false;
	}
	private Vector3 backJumpStartPos;
	private float backJumpLength;
	private bool land = false;
	
	/// <summary>
	/// Jumps back to the current waypoint with the same test for passing the target. Progress is 1
	/// minus the remaining distance over the jump length. It scrubs the jump clip to 80 percent of
	/// progress and lifts the boss along a triangle arc that peaks 3 units up at halfway.
	/// </summary>
	void BackJumpExec(float time) {
		Vector3 currWaypointPos = wayPointList[currenWayPoint].transform.position;
		
		Vector3 dirToCurrWayPoint = currWaypointPos - backJumpStartPos;
		dirToCurrWayPoint.y = 0.0f;
		dirToCurrWayPoint.Normalize();
		
		Vector3 dirToWaypoint = currWaypointPos - transform.position;
		dirToWaypoint.y = 0.0f;
		
		if(Vector3.Dot(dirToWaypoint, dirToCurrWayPoint) <= 0)
		{
			// On arrival it snaps to the waypoint at the starting height and sets the clip to its
			// end before going to Stopped.
			anim.Play(gfxBackJumpState, 0, 1.0f);
			
			transform.position = new Vector3(currWaypointPos.x, backJumpStartPos.y, currWaypointPos.z);
			
			State = Stopped;
		}
		else
		{
			moveVector = dirToWaypoint.normalized * backJumpSpeed;
			
			anim.SetBool("BackJump", true);
			
			float timeMapped = Mathf.Clamp01(1.0f - dirToWaypoint.magnitude / backJumpLength);

			if(locomotioState.nameHash == gfxBackJumpState)
			{
				anim.Play(gfxBackJumpState, 0, timeMapped * 0.8f);
			}
			
			float mapedZPos = 0.0f;
			if(timeMapped <= 0.5f)
			{
				mapedZPos = timeMapped * 2.0f;
			}
			else
			{
				mapedZPos = 1.0f - (timeMapped - 0.5f) * 2.0f;
			}

			transform.position = new Vector3(transform.position.x, backJumpStartPos.y + mapedZPos * 3.0f, transform.position.z);
			
			// The landing effects fire once at 85 percent progress, before the boss actually
			// touches down.
			if(!land && timeMapped >= 0.85f)
			{
				land = true;
				StartLeftStepDustEvent();
				StartRightStepDustEvent();
				AudioManager.Instance.Play3DSound(this.gameObject, "SamuraiBossStep");
			}
		}
	}
	
	void BackJumpExit(float time) {
		Debug.Log("BackJumpExit");	
		anim.SetBool("BackJump", false);
		anim.Play(gfxStayState, 0);
	}
	#endregion BACKJUMP
	
	#region DEAD
	/// <summary>
	/// Starting rayTime at 1 delays the first ground ray until the time passes 1.2; until then
	/// groundPos stays at zero. It also counts the kill and plays the death clip.
	/// </summary>
	void DeadEnter(float time) {
		
		enemyCollider.enabled = false;
		
		stateEnterTime = time;
		
		enemySpeed = 0.0f;
		groundPos = Vector3.zero;
		rayTime = 1.0f;
		deadVel.y = 0.0f;
		
		gameManager.EnemyKilled++;
		finished = false;
		anim.Play(gfxDeadState, 0);
	}
	private float rayTime;
	private Vector3 groundPos;
	private bool finished = false;
	
	void DeadExec(float time) {
		
		if(rayTime > 0.0f && time - rayTime > 0.2f)
		{
			rayTime = time;
			
			RaycastHit groundHit;
			// Casts 100 units down from 1 unit above the boss and ignores the enemy, trigger,
			// shuriken, kunai, bomb and enemyShuriken layers, so only other geometry counts as
			// ground.
			if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out groundHit, 100f, ~((1 << LayerMask.NameToLayer("enemy")) | 
					(1 << LayerMask.NameToLayer("trigger")) | (1 << LayerMask.NameToLayer("shuriken")) | (1 << LayerMask.NameToLayer("kunai")) | (1 << LayerMask.NameToLayer("bomb")) | (1 << LayerMask.NameToLayer("enemyShuriken")))))
			{
				groundPos = groundHit.point + Vector3.up * 0.04f;
			}
		}
		
		if(hitDirFlat.magnitude > 0.0f)
		{
			transform.LookAt(transform.position - hitDirFlat * 10.0f);
		}
		
		// Tells the game manager once, after the death clip has fully played.
		if(!finished)
		{
			if(locomotioState.nameHash.Equals(gfxDeadState) && locomotioState.normalizedTime >= 1.0f)
			{
				gameManager.NotifySamuraiBossDead(this.gameObject);
				finished = true;
			}
		}
		
		// deadVel eases toward zero. The gravity term grows with time in the state: with
		// Physics.gravity at (0, -9.81, 0), after 0.5 seconds the fall speed is 9.81 units per
		// second.
		float dt = TimeManager.GetDeltaTime;
		deadVel = deadVel + (Vector3.zero - deadVel) * dt * 10.0f;
		moveVector += (2 * Physics.gravity) * (time - stateEnterTime) + deadVel;
		
		// Clamps the boss to the last ground height found and cancels the downward speed.
		if(transform.position.y <= groundPos.y)
		{
			transform.position = new Vector3(transform.position.x, groundPos.y, transform.position.z);
			moveVector.y = 0.0f;
		}
	}
	
	void DeadExit(float time) {
		enemyCollider.enabled = true;
	}
	#endregion DEAD
	
	#region UNSPAWN
	/// <summary>
	/// Plays the waypoint's unspawn smoke if there is one, then hands the entity back through
	/// Finished.
	/// </summary>
	void UnspawnEnter(float time) {
		stateEnterTime = time;
		
		watchCam = true;
		
		enemyCollider.enabled = false;
		
		EnemyWayPointDescr curWaypointEnemyDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(curWaypointEnemyDescr != null && curWaypointEnemyDescr.unspawnSmokeEffect != null)
		{
			ParticleSystem ps = Instantiate( curWaypointEnemyDescr.unspawnSmokeEffect.renderer.particleSystem, transform.position, Quaternion.identity ) as ParticleSystem;
			ps.Play(); // optional
			Destroy( ps.gameObject, 4f );
		}
		
		Finished();
	}
	
	void UnspawnExec(float time) {
	}
	
	void UnspawnExit(float time) {
	}
	#endregion UNSPAWN
	
	#region MOVING_STATE
	void MovingEnter(float time) {
		stateEnterTime = time;
		
		watchCam = false;
		
		ShowKatanaGeoEvent();
		
		anim.SetBool("GoToNextTrap", true);
	}

	/// <summary>
	/// Walks from the previous waypoint toward the current one; arrival uses the same test for
	/// passing the target as the other moving states. It notifies the level manager and stops
	/// there. Speed drops to 40 percent while the animator is still in Stay.
	/// </summary>
	void MovingExec(float time) {
		Vector3 currWaypointPos = wayPointList[currenWayPoint].transform.position;
		
		Vector3 prevWaypointPos = wayPointList[currenWayPoint - 1].transform.position;
		
		Vector3 dirToCurrWaypoint = currWaypointPos - prevWaypointPos;
		dirToCurrWaypoint.y = 0.0f;
		dirToCurrWaypoint.Normalize();
		
		Vector3 dirToWaypoint = currWaypointPos - transform.position;
		dirToWaypoint.y = 0.0f;
		
		if(Vector3.Dot(dirToWaypoint, dirToCurrWaypoint) <= 0)
		{
			levelBossSamuraiManager.OnSamuraiReachedTrap();
			State = Stopped;
		}
		else
		{
			transform.LookAt(transform.position + dirToWaypoint);
			
			moveVector = dirToWaypoint.normalized * enemySpeed;
			
			if(locomotioState.nameHash == gfxStayState)
			{
				moveVector *= 0.4f;
			}
		}
	}

	void MovingExit(float time) {
		anim.SetBool("GoToNextTrap", false);
	}
	#endregion MOVING_STATE
	
	#region STOPPED_STATE
	void StoppedEnter(float time) {
		// Interpolates the deflection limit by difficulty: Difficulty 1 gives 3, 2 gives 4 and 4
		// gives 6 with the default fields.
		deflectCountMax = lostSwordDeflectCount + ((float)lostSwordDeflectCountMax - (float)lostSwordDeflectCount) * ((levelBossSamuraiManager.Difficulty - 1) / 3.0f);
		
		stoppedPos = transform.position;
		
		stateEnterTime = time;
		stopTime = 0.0f;
		enemySpeed = speed;
		
		EnemyWayPointDescr wpDescr = wayPointList[currenWayPoint].GetComponent<EnemyWayPointDescr>();
		if(wpDescr != null) {
			if(wpDescr.speed > 0) {
				enemySpeed = wpDescr.speed;
			}
			stopTime = wpDescr.stopTime;
		}
		
		watchCam = true;
	}
	
	private Vector3 stoppedPos;
	
	/// <summary>
	/// Drifts back toward the stop position at 10 percent of the walking speed if it has moved more
	/// than 0.25 away. It starts a sword attack 2 seconds after entering, but only once the intro
	/// is done and the game is in the Playing state.
	/// </summary>
	void StoppedExec(float time) {
		
		Vector3 dirToStoppedPos = stoppedPos - transform.position;
		dirToStoppedPos.y = 0.0f;
		if(dirToStoppedPos.magnitude > 0.25f)
		{
			moveVector = dirToStoppedPos.normalized * enemySpeed * 0.1f;
		}
	
		if((introDone && time - stateEnterTime > 2.0f) && gameManager.GameState == GameManager.GameStates.Playing)
		{
			State = SwordAttack;
		}
	}
	
	void StoppedExit(float time) {

	}
	#endregion STOPPED_STATE
	
	/// <summary>
	/// Message that starts the intro; until it arrives introDone stays false and the boss waits in
	/// Stopped.
	/// </summary>
	void OnStartSamuraiBossGameplay() {
		State = Intro;
	}
	
	/// <summary>
	/// Trap hits count only during pickup before the sword is extracted. The first three go to
	/// TrapDamage and the fourth, with a count of 3, kills the boss; the count goes up after the
	/// check.
	/// </summary>
	void OnTrapDamageEnter() {
		if(State == PickUpSword && !swordExtract)
		{
			if(trapDamageCount >= 3)
			{
				State = Dead;	
			}
			else
			{
				State = TrapDamage;
			}
			
			trapDamageCount++;
		}
	}
	
	/// <summary>
	/// Plays a hit effect where the shuriken touched and removes it after 4 seconds; a null object
	/// is ignored.
	/// </summary>
	void OnShurikenCollision(GameObject go)
	{
		if(go != null)
		{
			ParticleSystem fx = Instantiate( fxShurikenHitPrefab.renderer.particleSystem, go.transform.position, Quaternion.identity ) as ParticleSystem;
			fx.Play(); // optional
			Destroy( fx.gameObject, 4f );		
		}
	}
}
