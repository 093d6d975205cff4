/*
 * Keeps one shuriken from the database parked at launchStart and throws it when an EndDrag message
 * arrives. A recharge timer starts on enable, on level start and after each launch. Once
 * rechargeTime has passed, Update spawns the next shuriken through PrepareShuriken, unless weapons
 * are disabled. Between recharges, Update sizes the held shuriken by drag state and eases it
 * toward its raised or lowered rest position. EndDrag aims from launchStart at the ray hit and,
 * when tollerance is positive, bends that aim toward the closest candidate target before sending
 * Launched to the shuriken.
 */
using UnityEngine;

public class ShurikenLauncher : MonoBehaviour {
	public ShurikenDatabase.ShurikenType equippedShuriken;
	public Transform launchStart;
	/// <summary>
	/// A negative value means unlimited: launches stop at 0, and only positive counts are
	/// decremented.
	/// </summary>
	public int ammo = -1;	
	public float rechargeTime = 0.25f;

	/// <summary>
	/// Aim-assist threshold in degrees, as used with Vector3.Angle. A value of 0 or below turns
	/// assist off.
	/// </summary>
	public float tollerance = -1f;

	GameObject shurikenGo;
	
	bool recharging = false;
	float rechargingStartTime = -1f;
	float lastLaunchTime;
	
	GameManager gameManager;
	GameInterface interfaces;
	ShurikenInputController shurikenInputController;

	Vector3 launchDisabledPos;
	Vector3 launchEnabledPos;
	Vector3 launchPosTo;
	bool weaponEnabled = true;

	void PrepareShuriken() {
		shurikenGo = ShurikenDatabase.Instance.SpawnShuriken
			(equippedShuriken, launchStart.position, launchStart.rotation, Vector3.one);
		Shuriken shuriken = shurikenGo.GetComponent<Shuriken>();
		shuriken.shurikenType = equippedShuriken;
		shuriken.kunaiType = KunaiDatabase.KunaiType.NONE;
		shuriken.IsKunai = false;
		// While held, the shuriken is frozen, has no collisions and follows launchStart as its
		// child.
		shuriken.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		shuriken.collider.enabled = false;
		shurikenGo.transform.parent = launchStart;
		// The next recharge uses the value from the spawned shuriken's own component.
		rechargeTime = shuriken.rechargeTime;
	}

	void Awake () {
		gameManager = GameObject.FindGameObjectWithTag ("gameManagers").GetComponent<GameManager>();
		interfaces = GameObject.FindGameObjectWithTag ("interface").GetComponent <GameInterface>();
		shurikenInputController = GetComponent<ShurikenInputController>();
		recharging = false;
		rechargingStartTime = -1f;
		
		// The lowered rest position is 1.5 units below launchStart in its local space.
		launchDisabledPos = -Vector3.up * 1.5f;
		launchEnabledPos = Vector3.zero;
		launchPosTo = launchEnabledPos;
	}

	void OnLevelStarted() {
		recharging = true;
		rechargingStartTime = TimeManager.GetTime;
		equippedShuriken = ShurikenDatabase.ShurikenType.SHURIKEN_PLAYER;

		launchPosTo = launchEnabledPos;
	}

	void OnLoadNewLevel() {
		recharging = false;
	}
	
	void Update() {
		if (recharging && weaponEnabled) {
			// For example, with a 0.25 s recharge after a launch at t=10, the next shuriken
			// appears on the first Update at t ≥ 10.25.
			if (TimeManager.GetTime - rechargingStartTime >= rechargeTime) {
				PrepareShuriken ();
				recharging = false;
			}
		} else if (shurikenGo != null) {
			shurikenGo.transform.localScale = shurikenInputController.IsDragging () ? Vector3.one * 1f : Vector3.one * 0.86f;
			// A lerp factor of 8×dt eases the shuriken toward its target exponentially rather than
			// at a fixed speed.
			shurikenGo.transform.localPosition = Vector3.Lerp (shurikenGo.transform.localPosition, launchPosTo, TimeManager.GetDeltaTime * 8f);
		}
	}
	
	public void OnEnable() {
		recharging = true;
		rechargingStartTime = TimeManager.GetTime;
	}
	
	public void OnDisable() {
		// A held shuriken exists only when no recharge is pending.
		if (shurikenGo != null && !recharging) {
			shurikenGo.SendMessage ("UnEquip", SendMessageOptions.DontRequireReceiver);
			shurikenGo = null;
		}
	}

	public void OnDisableWeapons() {
		launchPosTo = launchDisabledPos;
		weaponEnabled = false;

	}

	public void OnReEnableWeapons() {
		if (weaponEnabled) {
			return;
		}

		launchPosTo = launchEnabledPos;
		weaponEnabled = true;
		if (recharging) {
			// The recharge restarts, so the full time runs after weapons come back.
			rechargingStartTime = TimeManager.GetTime;
		}
	}

	// Launch shuriken
	void EndDrag(GameManager.EndDragData endDragData) {
		if (!enabled) {
			return;
		}
		if (recharging) {
			return;
		}
		if (ammo == 0) {
			return;
		}
		if (gameManager.GameState != GameManager.GameStates.Playing) {
			return;
		}

		RaycastHit hit = endDragData.raycastHit;

		// Reparenting to the level root stops the shuriken from following the launcher.
		shurikenGo.transform.parent = LevelRoot.Instance.transform;

		Vector3 direction = hit.point - launchStart.position;
		
		direction.Normalize();

		if (tollerance > 0f) {
			float minAngle = -1f;
			Vector3 stickySurface = Vector3.zero;
			foreach (GameObject go in gameManager.EnemyBombLaunched) {
				Vector3 d = go.transform.position - launchStart.position;
				// Halving the angle widens the bomb window. With tollerance 10, bombs qualify
				// within 20°.
				float angle = Vector3.Angle(direction, d) * 0.5f;
				if (angle < tollerance) {
					if (minAngle < 0f || minAngle > angle) {
						minAngle = angle;
						stickySurface = d;
					}
				}
			}
			foreach (GameObject go in gameManager.EnemyShurikenLaunched) {
				Vector3 d = go.transform.position - launchStart.position;
				// A 0.65 factor lets enemy shurikens qualify within about 15.4° when tollerance is
				// 10.
				float angle = Vector3.Angle(direction, d) * 0.65f;
				if (angle < tollerance) {
					if (minAngle < 0f || minAngle > angle) {
						minAngle = angle;
						stickySurface = Vector3.Lerp(direction, d.normalized, 0.9f);
					}
				}
			}

			// Outside BONUS_WINDOWS missions, the aim's vertical component is moved halfway toward
			// a hostile enemy's head, so vertical misses count half.
			bool considerPeopleNotTargtedAtExceptForHead = !(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS);
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
			foreach (GameObject go in enemies) {
				if (go.activeInHierarchy) {
					Entity entity = go.GetComponent<EnemyCapsuleInfo>().enemyGo.GetComponent<Entity>();
					float coeff = 1.05f; // fattore correttivo per i nemici in movimento
					if (entity.Innocent) {
						// Innocents need the aim within a third of tollerance, so assist rarely
						// pulls toward them.
						coeff = 3f; 
					}
					Vector3 dir1 = direction;


					// The target point is 1 unit above the capsule's origin in its local space.
					Vector3 dir2 = go.transform.TransformPoint(new Vector3(0f, 1f, 0f)) - launchStart.position;

					if (considerPeopleNotTargtedAtExceptForHead && !entity.Innocent) {
						dir1 = new Vector3(direction.x, direction.y + (dir2.normalized.y-direction.y)*0.5f, direction.z);
					}


					float angle = Vector3.Angle(dir1, dir2) * coeff;
					if (angle < tollerance) {
						if (minAngle < 0f || minAngle > angle) {
							minAngle = angle;

							// Leads a moving enemy by 0.2 of its speed vector.
							dir2 = go.transform.TransformPoint(new Vector3(0f, 1f, 0f)) + entity.SpeedVector*0.2f - launchStart.position;
				   			
							stickySurface = Vector3.Lerp(direction, dir2.normalized , 0.8f);
						}
					}
				}
			}

			GameObject[] breackableSurfaces = GameObject.FindGameObjectsWithTag("breakableSurface");
			foreach (GameObject go in breackableSurfaces) {
				if (go.activeInHierarchy && !go.GetComponent<Breackable>().IsBroken()) {
					// Objects whose name starts with "Lantern" are targeted 0.5 below their
					// origin, others 0.7 above.
					Vector3 pos = go.name.StartsWith ("Lantern") ? new Vector3(0f, -0.5f, 0f) : new Vector3(0f, 0.7f, 0f);
					Vector3 d = go.transform.TransformPoint(pos) - launchStart.position;
					float angle = Vector3.Angle(direction, d);
					if (angle < tollerance) {
						if (minAngle < 0f || minAngle > angle) {
							minAngle = angle;
							stickySurface = Vector3.Lerp(direction, d.normalized, 0.9f);
						}
					}
				}
			}

			if (MinigameLaunchManager.Instance != null) {
				GameObject[] launchObjs = GameObject.FindGameObjectsWithTag("launchObj");
				foreach (GameObject go in launchObjs) {
					if (go.activeInHierarchy) {
						ObjectLaunched ol = go.GetComponent<ObjectLaunched>();
						if (ol.launched && !ol.IsBroken()) {
							// Aims at the object's predicted position, using the minigame's
							// slowdown coefficient.
							Vector3 d = ol.GetFuturePos(MinigameLaunchManager.Instance.RallentyCoeff) - launchStart.position;
							float angle = Vector3.Angle(direction, d);
							if (angle < tollerance) {
								if (minAngle < 0f || minAngle > angle) {
									minAngle = angle;
									stickySurface = Vector3.Lerp(direction, d.normalized, 0.9f);
								}
							}
						}
					}
				}
			}
			
			// A candidate at exactly 0° leaves the direction as it is. For an enemy target t, the
			// result is 0.125·dir + 0.875·(0.2·dir + 0.8·t) = 0.3·dir + 0.7·t.
			if (minAngle > 0f) {
				direction = Vector3.Lerp(direction, stickySurface, 0.875f);
			}
		}

		interfaces.ShowSwipeFeedback (endDragData.fingerId, shurikenGo.transform.position, direction);

		shurikenGo.SendMessage("Launched", direction);

		shurikenGo = null;
		gameManager.ShurikenLaunchedCount++;
		
		// A recharge time of 0 or below readies the next shuriken immediately.
		if (rechargeTime > 0f) {
			recharging = true;
			lastLaunchTime = TimeManager.GetTime;
			rechargingStartTime = lastLaunchTime;
		} else {
			PrepareShuriken();
		}
		
		if (ammo > 0) ammo--;
	}

}
