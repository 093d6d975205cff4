/*
 * Drives a multi-step boss fight through a singleton. Each new spawn trigger advances to the next
 * step and activates the first of its wave generators, shuffled once in Awake; in steps above 0
 * they cycle while the boss lives. The boss's hit count is carried across despawn and respawn, and
 * each death broadcasts either a damaged message or, at the final count, a dead message that
 * starts a timer later letting the camera move on. OnLevelStarted must run before the events, as
 * it resets the step and finds the camera and GameManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelBossManager:MonoBehaviour {
	
	/// <summary>
	/// Per-step settings: the wave generators to activate and the value given to the boss's Health
	/// as HitsForLossLife.
	/// </summary>
	[Serializable]
	public class LevelBossStepData {
		public List<EnemyWaveGenerator> enemyWaveGeneratorList;
		public int hitsForLossBossLife = 3;
	}
	
	public EntityManager.EntityCategory bossCategory;
	public List<LevelBossStepData> levelBossStepDataList;
	
	/// <summary>
	/// Turns true whenever a wave is activated and false once OnBossSpawned runs.
	/// </summary>
	[NonSerialized]
	public bool canSpawnBoss;
	[NonSerialized]
	public bool bossDead;
	[NonSerialized]
	public GameObject BossGo;
	[NonSerialized]
	public bool FirstBossSpawn = true;

	GameManager gameManager;
	GameCamera gameCamera;
	CameraStepMovementController cameraStepMovementController;
	
	List<GameObject> SpawnTriggerDoneList;
	
	bool levelBossStarted;
	int prevBossHitsCount;
	int bossDeadCount;
	int step;
	int subStep;
	float levelCompletedTimer = -1.0f;

	private static LevelBossManager instance = null;
	public static LevelBossManager Instance { get { return instance; } }
	
	void OnDestroy() {
		instance = null;
	}

	public int BossDeadCount { get { return bossDeadCount; } }
	public int Step { get { return step; }}
		
	public bool CanStandUp() {
		// Example: with three steps, true at steps 0 and 1 and false at step 2.
		return step < (levelBossStepDataList.Count-1);
	}
	
	void Awake () {
		instance = this;
		levelCompletedTimer			= -1.0f;
		
		bossDeadCount				= 0;
		levelBossStarted			= false;
		SpawnTriggerDoneList		= new List<GameObject>();
		FirstBossSpawn				= true;
		// Shuffles each step's generators by drawing random remaining entries into a new list;
		// this runs once, so the order stays fixed for the level.
		for(int sC=levelBossStepDataList.Count, i=0; i<sC; i++) {
			LevelBossStepData _levelBossStepData	= levelBossStepDataList[i];
			
			List<EnemyWaveGenerator> _enemyWaveGeneratorList	= new List<EnemyWaveGenerator>();
			for(int wC=_levelBossStepData.enemyWaveGeneratorList.Count, j=0; j<wC; j++) {
				int index										= UnityEngine.Random.Range(0, _levelBossStepData.enemyWaveGeneratorList.Count);
				_enemyWaveGeneratorList.Add(_levelBossStepData.enemyWaveGeneratorList[index]);
				_levelBossStepData.enemyWaveGeneratorList.RemoveAt(index);
			}
			_levelBossStepData.enemyWaveGeneratorList			= _enemyWaveGeneratorList;			
		}
	}	
	
	/// <summary>
	/// After the final boss death sets the timer, waits at least 5 seconds and until no enemy bombs
	/// or shuriken are in flight, then lets the camera advance and clears the timer so this fires
	/// once.
	/// </summary>
	void Update () {
		if(levelCompletedTimer > 0.0f) {
			if(TimeManager.GetTime - levelCompletedTimer > 5.0f) {
				if(gameManager.EnemyBombLaunched.Count == 0 && gameManager.EnemyShurikenLaunched.Count == 0) {
					levelCompletedTimer		= -1.0f;
					cameraStepMovementController.CanGoToNextStep	= true;
				}
			}
		}		
	}
	
	// ------------------------------------------------
	// EVENTS
	// ------------------------------------------------
	
	void OnLevelStarted() {
		SpawnTriggerDoneList		= new List<GameObject>();
		// Starts at -1 so the first trigger brings it to step 0.
		step						= -1;
		subStep						= 0;
		GameObject mainCamGo		= GameObject.FindGameObjectWithTag("MainCamera");
		gameCamera					= mainCamGo.GetComponent<GameCamera>();
		cameraStepMovementController= mainCamGo.GetComponent<CameraStepMovementController>();
		gameManager					= GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
	}
	
	void OnSpawnTriggerEntered(GameObject triggerGo) {
		// Each trigger object advances the step only once; repeat entries are ignored.
		if(SpawnTriggerDoneList.Contains(triggerGo))
			return;
		
		step++;
		subStep		= 0;
		if(step == 0) {
			gameCamera.DisableAllWeapons();
		}
		
		if(step >= levelBossStepDataList.Count) {
			Debug.LogError("LevelBossManager ERROR: step >= levelBossStepDataList.Count");
		}

		canSpawnBoss		= true;
		levelBossStepDataList[step].enemyWaveGeneratorList[subStep].ActivateEntityWave();
		SpawnTriggerDoneList.Add(triggerGo);
	}
	
	public void OnBossSpawned(GameObject bossGo) {
		// READY FOR GAMEPLAY
		if(levelBossStarted == false) {
			LevelRoot.Instance.BroadcastMessage("OnStartBossGameplay", SendMessageOptions.RequireReceiver);
			levelBossStarted	= true;
		}
		
		BossGo				= bossGo;
		// Steps may differ in HitsForLossLife; a carried hit count of -1 means none is restored.
		BossGo.GetComponent<Health>().HitsForLossLife		= levelBossStepDataList[step].hitsForLossBossLife;
		
		if(levelBossStarted == true) {
			if(prevBossHitsCount >= 0) {
				BossGo.GetComponent<Health>().HitsCount			= prevBossHitsCount;
			}
		}
		
		canSpawnBoss		= false;
		
		bossDead			= false;
	}
	
	public void OnBossDead() {
		bossDead			= true;
		prevBossHitsCount	= -1;
		
		bossDeadCount++;
		
		gameCamera.DisableAllWeapons();
		
		// Example with three steps: the first death broadcasts OnBossIsDamaged, the second
		// OnBossIsDead and starts the completion timer.
		if(bossDeadCount>=levelBossStepDataList.Count-1) {
			LevelRoot.Instance.BroadcastMessage("OnBossIsDead", SendMessageOptions.RequireReceiver);
			
			levelCompletedTimer	= TimeManager.GetTime;
			
		} else {
			LevelRoot.Instance.BroadcastMessage("OnBossIsDamaged", SendMessageOptions.RequireReceiver);
		}
	}
	
	public void OnBossUnspawned() {
		if(bossDead == false) {
			// A boss leaving alive keeps its hits so the next spawn resumes them; after a death
			// the carried value is already -1.
			prevBossHitsCount	= BossGo.GetComponent<Health>().HitsCount;
		}
		BossGo				= null;
	}
	
	public int HitsForLossLife {
		get { return levelBossStepDataList[step].hitsForLossBossLife; }
	}
	
	/// <summary>
	/// In steps above 0 with the boss alive, waves cycle round-robin through the step's generators,
	/// wrapping to 0. Otherwise the camera may advance, weapons return and the intro or
	/// damaged-finished message is sent; the last step sends neither.
	/// </summary>
	void OnEntityWaveCompleted() {
		if(step>0 && bossDead == false) {
			subStep++;
			if(subStep>=levelBossStepDataList[step].enemyWaveGeneratorList.Count) {
				subStep		= 0;
			}
			canSpawnBoss	= true;
			levelBossStepDataList[step].enemyWaveGeneratorList[subStep].ActivateEntityWave();			
		} else {
			cameraStepMovementController.CanGoToNextStep	= true;
			prevBossHitsCount	= -1;
			gameCamera.ReEnableWeapons();
			
						
			if(step == 0) {
				LevelRoot.Instance.BroadcastMessage("OnBossIntroFinished", SendMessageOptions.RequireReceiver);
			} else if( step < ( levelBossStepDataList.Count-1 ) ) {
				LevelRoot.Instance.BroadcastMessage("OnBossDamagedFinished", SendMessageOptions.RequireReceiver);
			}
		}
	}
		
}
