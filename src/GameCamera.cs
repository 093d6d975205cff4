/*
 * Drives the shooting and step-movement components on this object through the inherited state
 * machine. Entering Playing enables input, the shuriken launcher and camera movement, and leaving
 * Playing disables them along with the kunai launcher. Level messages switch between Playing and
 * Void and toggle collisions with the trigger layer. Equip messages choose which launcher is on,
 * and the weapon methods suspend or restore input through the launchers' own hooks.
 */
using UnityEngine;

public class GameCamera : FSM_ {

	
	protected GameManager gameManager;
	
	protected ShurikenInputController shurikenInputController;
	protected ShurikenLauncher shurikenLauncher;
	protected KunaiLauncher kunaiLauncher;
	
	protected CameraStepMovementController cameraStepMovementController;
	
	// FSM 
	static public int Void = -100;
	static public int Playing = 1;

	private LayerMask layerMask;
	
	public bool WeaponsEnabled { get{ return weaponsEnabled; } }
	private bool weaponsEnabled = true;
	
	void Awake() {
		// base.Awake creates the state dictionary, which the AddState calls in StartCamera need.
		base.Awake ();

		shurikenInputController = GetComponent<ShurikenInputController>();
		shurikenLauncher = GetComponent<ShurikenLauncher>();
		kunaiLauncher = GetComponent<KunaiLauncher>();
		
		cameraStepMovementController = GetComponent<CameraStepMovementController>();
		
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
	}

	void Update() {
		UpdateFSM( TimeManager.GetTime );
	}

	void OnLevelStarted() {
		// Collisions between this object's layer and the trigger layer are on only while a level
		// runs; ending or leaving a level turns them off.
		Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("trigger"), false);
		State = Playing;
	}
	
	void OnLevelEnded() {
		Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("trigger"), true);
	}

	void OnLoadNewLevel(){
		Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("trigger"), true);
		State = Void;
	}

	void OnEquipKunai() {
		shurikenInputController.InputEnabled = true;
		shurikenInputController.enabled = true;
		kunaiLauncher.enabled = true;
		shurikenLauncher.enabled = false;
	}
	
	void OnEquipShuriken() {
		shurikenInputController.InputEnabled = true;
		shurikenInputController.enabled = true;
		shurikenLauncher.enabled = true;
		kunaiLauncher.enabled = false;
	}

	public void DisableAllWeapons() {
		shurikenInputController.InputEnabled = false;
		
		shurikenLauncher.OnDisableWeapons();
		kunaiLauncher.OnDisableWeapons();
		
		weaponsEnabled = false;
	}
	
	public void ReEnableWeapons() {
		// Outside the Playing game state, weapons stay disabled.
		if( gameManager.GameState != GameManager.GameStates.Playing ) return;
		
		// Input comes back only if one of the launchers is enabled, so if neither is equipped the
		// restored weapons accept no input.
		shurikenInputController.InputEnabled = shurikenLauncher.enabled || kunaiLauncher.enabled;
		
		shurikenLauncher.OnReEnableWeapons();
		kunaiLauncher.OnReEnableWeapons();
		
		weaponsEnabled = true;
	}

	// FSM 
	void StartCamera() {
		// Void is -100, a negative key, so entering or leaving it sends no messages and its null
		// names are never used.
		AddState( Void, null, null, null );
		AddState( Playing, "PlayingEnter", "PlayingExec", "PlayingExit" );
		
		State = Void;
	}
	
	void PlayingEnter( float time ) {
		shurikenInputController.enabled = true;
		shurikenLauncher.enabled = true;
		cameraStepMovementController.enabled = true;
	}

	void PlayingExec( float time ) {

	}

	void PlayingExit( float time ) {
		shurikenInputController.enabled = false;
		shurikenLauncher.enabled = false;
		kunaiLauncher.enabled = false;
		cameraStepMovementController.enabled = false;
	}
}
