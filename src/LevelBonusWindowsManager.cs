/*
 * Runs waves of bonus palace windows: each wave opens a random subset of the tagged palace doors
 * and puts either a breakable money box or a spawned enemy walking a waypoint path behind each
 * one, then closes the doors and clears whatever is left. OnLevelStarted must run first to find
 * the GameManager and the doors, and OnStartGameplay builds the first wave. Update then ticks
 * every WindowData state machine with the shared TimeManager clock. When every door of the wave
 * reports closed and the game is not over, difficulty may rise and a new wave is built. Difficulty
 * (1 to 9) sets how many doors open, how long they stay open and how much bonus money raises it
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelBonusWindowsManager: MonoBehaviour {
	
	public GameObject breakableGo;
	/// <summary>
	/// Pool from which each door's entity category is drawn at random; it must hold at least one
	/// entry whenever a wave is built.
	/// </summary>
	public List<EntityManager.EntityCategory> entityCategories; 
	
	public int difficultyIncr							= 1;
	public int secsBonus								= 1;
	
	public int difficulty;
	/// <summary>
	/// BonusMoneyCollected value at the last difficulty rise; IncreaseDifficulty measures progress
	/// from it.
	/// </summary>
	public int bonusWonAtStartWave;
	/// <summary>
	/// WindowData plays these clips and also polls their normalizedTime to tell when one has
	/// finished, so they must match clips on each door's Animation.
	/// </summary>
	public string openDoorAnimName						= "PalaceDoorOpen";
	public string closeDoorAnimName						= "PalaceDoorClose";
	
	private GameObject[] palaceDoors;
	private List<WindowData> windowsData;
	
	private bool started;
	private GameManager gameManager;
		
	/// <summary>
	/// Per-door state for one wave: a state machine driven by Update, plus the breakable or entity
	/// placed behind the door.
	/// </summary>
	public class WindowData {
		public enum DoorState {
			INIT=0,
			OPENING,
			OPEN,
			CLOSING,
			CLOSE
		};
		public enum DoorType {
			BREAKABLE=0,
			ENTITY,
			NONE
		};
		
		public GameObject doorGo;
		public DoorState doorState;
		public float timeToOpen;
		public float timeToClose;
		public DoorType doorType;
		
		private LevelBonusWindowsManager levelBonusWindowsManager;
		private Animation anim;
		private GameObject spawnGo;
		private GameObject breackableGo;
		private GameObject entityGo;
		
		/// <summary>
		/// Starts in CLOSE with type NONE, so a fresh instance reports closed; InitDoorWave sets
		/// doorGo, the times, the type and INIT before calling Init.
		/// </summary>
		public WindowData(LevelBonusWindowsManager _levelBonusWindowsManager, GameManager _gameManager) {
			levelBonusWindowsManager= _levelBonusWindowsManager;
			
			timeToOpen				= -1;
			timeToClose				= -1;
			
			doorState				= DoorState.CLOSE;
			doorType				= DoorType.NONE;
		}
		
		/// <summary>
		/// Needs doorGo and doorType set beforehand; children are found by name, so a door lacking
		/// PalaceDoorsAni, spawnPos or waypoint_1 fails here. entityCategory matters only for
		/// ENTITY doors.
		/// </summary>
		public void Init(EntityManager.EntityCategory entityCategory) {
			anim				= doorGo.transform.FindChild("PalaceDoorsAni").gameObject.GetComponent<Animation>();
			spawnGo				= doorGo.transform.FindChild("spawnPos").gameObject;
			
			// WAYPOINTS
			GameObject waypointFather0	= doorGo.transform.FindChild("waypoint_1").gameObject;
			List<GameObject> waypointList	= new List<GameObject>();
			// Waypoints are the direct children of waypoint_1 in hierarchy order; an ENTITY door
			// reads the first one, so it needs at least one child.
			int cc					= waypointFather0.transform.childCount;
			for(int i=0; i<cc; i++) {
				waypointList.Add(waypointFather0.transform.GetChild(i).gameObject);
			}
			
			// DOOR DATA
			breackableGo		= null;
			entityGo			= null;
			if(doorType == DoorType.BREAKABLE) {
				// BREAKABLE
				breackableGo	= (GameObject)GameObject.Instantiate(levelBonusWindowsManager.breakableGo, spawnGo.transform.position, spawnGo.transform.rotation);
				breackableGo.transform.parent			= spawnGo.transform;
				breackableGo.GetComponent<Breackable>().bonusType	= BonusManager.BonusType.MONEY_SIMPLE;
				breackableGo.SendMessage("OnLevelStarted");
			} else if(doorType == DoorType.ENTITY) {
				// ENTITY
				GameObject waypoint0			= waypointList[0];
				
				
				// The enemy starts on the first waypoint and gets the whole list as its path;
				// geishas use GeishaController, every other category EnemyController. If Spawn
				// returns null, entityGo stays null.
				GameObject enemyGo				= EntityManager.Instance.Spawn(entityCategory, waypoint0.transform.position, waypoint0.transform.rotation, waypoint0.transform.localScale);
				if(enemyGo != null) {
					if(entityCategory == EntityManager.EntityCategory.GEISHA) {
						enemyGo.GetComponent<GeishaController>().WayPointList = waypointList;
					} else {
						enemyGo.GetComponent<EnemyController>().WayPointList = waypointList;
					}
					
					entityGo                    = enemyGo;
				}
			}
		}
		
		/// <summary>
		/// Moves at most one state per call and returns true once in CLOSE. Leaving INIT and OPEN
		/// waits on absolute times; leaving OPENING and CLOSING waits for the matching clip's
		/// normalizedTime to reach 1.
		/// </summary>
		public bool Update(float time) {
			if(doorState== DoorState.INIT) {
				if(time > timeToOpen) {
					doorState			= DoorState.OPENING;
					anim.Play(levelBonusWindowsManager.openDoorAnimName);
					AudioManager.Instance.Play3DSound(anim.gameObject, "SlidingDoorOpen", false);
				}
			} else if(doorState == DoorState.OPENING) {
				if(anim[levelBonusWindowsManager.openDoorAnimName].normalizedTime >= 1) {
					doorState			= DoorState.OPEN;
				}
			} else if(doorState == DoorState.OPEN) {
				if(time > timeToClose) {
					doorState			= DoorState.CLOSING;
					anim.Play(levelBonusWindowsManager.closeDoorAnimName);
					AudioManager.Instance.Play3DSound(anim.gameObject, "SlidingDoorOpen", false);
				}
			} else if(doorState == DoorState.CLOSING) {
				if(anim[levelBonusWindowsManager.closeDoorAnimName].normalizedTime >= 1) {
					// On reaching CLOSE the door clears what it held: the breakable and any bonus
					// flyer it spawned are destroyed, and a still active entity goes back to
					// EntityManager.
					doorState			= DoorState.CLOSE;
					
					if(breackableGo != null) {
						if(breackableGo.GetComponent<Breackable>().bonusFlyer3D != null) {
							GameObject.Destroy(breackableGo.GetComponent<Breackable>().bonusFlyer3D);
						}
						GameObject.Destroy(breackableGo);
						breackableGo	= null;
					}
					if(entityGo != null) {
						if(entityGo.GetComponent<Entity>().IsActive) {
							EntityManager.Instance.UnSpawn(entityGo, entityGo.GetComponent<Entity>().Category);
						}
						entityGo	= null;
					}
				}
			}
			
			return doorState == DoorState.CLOSE;
		}
		
	};
	
	/// <summary>
	/// Door count is 1 to 6 for difficulty 1 to 6 and 6 above; values outside 1 to 9 give 1. It
	/// stays within the six indices InitDoorWave draws from.
	/// </summary>
	private int GetHowManyDoors() {
		int doors				= 1;
		if(difficulty == 1) {
			doors				= 1;
		} else if(difficulty == 2) {
			doors				= 2;
		} else if(difficulty == 3) {
			doors				= 3;
		} else if(difficulty == 4) {
			doors				= 4;
		} else if(difficulty == 5) {
			doors				= 5;
		} else if(difficulty == 6) {
			doors				= 6;
		} else if(difficulty == 7) {
			doors				= 6;
		} else if(difficulty == 8) {
			doors				= 6;
		} else if(difficulty == 9) {
			doors				= 6;
		}
		
		return doors;
	}
	
	private float GetDoorOpeningDuration() {
		float duration			= 2;
		if(difficulty == 1) {
			duration			= 2;
		} else if(difficulty == 2) {
			duration			= 2;
		} else if(difficulty == 3) {
			duration			= 2.5f;
		} else if(difficulty == 4) {
			duration			= 3;
		} else if(difficulty == 5) {
			duration			= 3.5f;
		} else if(difficulty == 6) {
			duration			= 4;
		} else if(difficulty == 7) {
			duration			= 4;
		} else if(difficulty == 8) {
			duration			= 4;
		} else if(difficulty == 9) {
			duration			= 4;
		}
		
		return duration;
	}
	
	private int GetBonusWonThresold() {
		int thresold			= 1;
		if(difficulty == 1) {
			thresold			= 1;
		} else if(difficulty == 2) {
			thresold			= 1;
		} else if(difficulty == 3) {
			thresold			= 2;
		} else if(difficulty == 4) {
			thresold			= 3;
		} else if(difficulty == 5) {
			thresold			= 4;
		} else if(difficulty == 6) {
			thresold			= 4;
		} else if(difficulty == 7) {
			thresold			= 4;
		} else if(difficulty == 8) {
			thresold			= 4;
		} else if(difficulty == 9) {
			thresold			= 4;
		}
		
		return thresold;
	}
	
	/// <summary>
	/// Builds a fresh wave in place of windowsData. palaceDoors needs at least six doors, since
	/// indices 0 to 5 are drawn without repetition by removing each chosen index from dis.
	/// </summary>
	private void InitDoorWave() {
		float currTime			= TimeManager.GetTime;
		windowsData				= new List<WindowData>();
		
		// DOOR CHOOSE
		List<int> dis			= new List<int>();
		for(int i=0; i<6; i++) {
			dis.Add(i);
		}
		
		int	howManyDoors		= GetHowManyDoors();
		float	openDur			= GetDoorOpeningDuration();
		
		// The first entityDoors doors become ENTITY, the rest BREAKABLE. Integer
		// Random.Range(0,100) yields 0 to 99: with six doors a roll above 75 (24 in 100) gives 3,
		// else a second roll above 50 gives 2; with five doors one roll above 50 gives 2;
		// otherwise 1.
		int entityDoors			= 1;
		if(howManyDoors>5) {
			if(UnityEngine.Random.Range(0,100) > 75) {
				entityDoors	= 3;
			} else if(UnityEngine.Random.Range(0,100) > 50) {
				entityDoors	= 2;
			}
		} else if(howManyDoors > 4) {
			if(UnityEngine.Random.Range(0,100) > 50) {
				entityDoors	= 2;
			}
		}
			
		EntityManager.EntityCategory[] entityCatDoorArray		= new EntityManager.EntityCategory[howManyDoors];
		
		for(int i=0; i<howManyDoors; i++) {					
			entityCatDoorArray[i]	= entityCategories[UnityEngine.Random.Range(0, entityCategories.Count)];
		}		
		// With at least two slots past the entity ones and more than one category, if those slots
		// all match, the last takes the first listed category that differs. Example: categories A
		// and B, six doors, one entity door, slots 1 to 5 all A, so slot 5 becomes B.
		if(howManyDoors-entityDoors > 1 && entityCategories.Count>1) {
			bool sameType				= true;
			for(int i=entityDoors; i<howManyDoors; i++) {
				if(entityCatDoorArray[entityDoors] != entityCatDoorArray[i]) {
					sameType			= false;
				}				
			}			
			if(sameType == true) {
				EntityManager.EntityCategory otherEntityCategory	= EntityManager.EntityCategory.NINJA_BLUE;
				for(int i=0; i<entityCategories.Count; i++) {
					if(entityCategories[i] != entityCatDoorArray[entityDoors]) {
						otherEntityCategory						= entityCategories[i];
						break;
					}
				}
				entityCatDoorArray[entityCatDoorArray.Length-1]	= otherEntityCategory;					
			}	
		}
		
		for(int i=0; i<howManyDoors; i++) {
			int doorIndex		= UnityEngine.Random.Range(0, dis.Count);
			
			WindowData wd		= new WindowData(this, gameManager);
			wd.doorGo			= palaceDoors[ dis[doorIndex] ];
			wd.doorState		= WindowData.DoorState.INIT;
			// Example: at time 10 with difficulty 3 (openDur 2.5), rolls 0.3 and 0.4 give
			// timeToOpen 10.5 and timeToClose 10.5 + 2.5 + 0.4 = 13.4, counted from the scheduled
			// opening, not the end of the clip.
			wd.timeToOpen		= currTime + 0.2f + UnityEngine.Random.Range(0.0f, 0.65f);
			wd.timeToClose		= wd.timeToOpen + openDur + UnityEngine.Random.Range(0.0f, 0.85f);
			wd.doorType			= i<entityDoors ? WindowData.DoorType.ENTITY : WindowData.DoorType.BREAKABLE;
			
			wd.Init(entityCatDoorArray[i]);
			
			windowsData.Add(wd);
			
			dis.RemoveAt(doorIndex);
		}
	}
	
	private void IncreaseDifficulty() {
		// Progress carries across waves because the baseline moves only when the threshold is met.
		// Example at difficulty 3 (threshold 2): baseline 5, then 6, then 7, so difficulty becomes
		// 4 and the baseline 7.
		int bonusWonFromLastWave		= gameManager.BonusMoneyCollected - bonusWonAtStartWave;
		
		if(bonusWonFromLastWave >= GetBonusWonThresold()) {
			bonusWonAtStartWave			= gameManager.BonusMoneyCollected;
			
			difficulty++;
			if(difficulty>9) {
				difficulty				= 9;				
			}		
		}
	}
	
	
	
	private void Awake() {
		started				= false;
		
		difficulty			= 1;
		bonusWonAtStartWave	= 0;
		
		windowsData			= new List<WindowData>();
	}
	
	/// <summary>
	/// Idle until OnStartGameplay. An empty windowsData counts as all closed (0 == 0); after game
	/// over a finished wave is not replaced, so no more doors open.
	/// </summary>
	private void Update() {
		if(started == false)
			return;
		
		float currTime		= TimeManager.GetTime;
		
		int itemsLength		= windowsData.Count;
		int closeCC			= 0;
		
		for(int i=0; i<itemsLength; i++) {
			bool closed		= windowsData[i].Update(currTime);
			if(closed == true) {
				closeCC++;
			}
		}
		
		if(closeCC == itemsLength) {
			// RESPAWN DOOR
			if(gameManager.GameOverType == GameManager.GameOverTypes.None) {
				IncreaseDifficulty();
				InitDoorWave();
			}
		}
	}
	
	private void OnStartGameplay() {
		started				= true;
		
		InitDoorWave();
	}
		
	private void OnLevelStarted() {
		gameManager				= GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		palaceDoors				= GameObject.FindGameObjectsWithTag("PalaceDoor");
	}
	
	
	private void OnLevelEnded() {
		started					= false;
	}
	
}
