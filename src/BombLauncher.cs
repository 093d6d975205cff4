/*
 * Holds a bomb at the launch point and fires it when an EndDrag message arrives. Enabling starts a
 * recharge, and Update spawns the next held bomb once rechargeTime has passed. Each launch starts
 * another recharge or, with a zero recharge time, spawns the next bomb at once. Ammo of -1 never
 * runs out; a positive count drops by one per launch, and on reaching zero a shuriken equip is
 * broadcast.
 */
using UnityEngine;

public class BombLauncher : MonoBehaviour {
	public BombDatabase.BombType equippedBomb;
	public Transform launchStart;
	protected GameObject bombGo;
	public int ammo = -1;
	
	public float rechargeTime = 0.25f;
	protected bool recharging;
	protected float rechargingStartTime;
	protected float lastLaunchTime;
	
	protected GameManager gameManager;

 void PrepareBomb() {
		bombGo = BombDatabase.Instance.SpawnBomb(equippedBomb, launchStart.position, launchStart.rotation, Vector3.one * 0.25f);
		
		Bomb bombScript = bombGo.GetComponent<Bomb>();
		bombScript.bombType = equippedBomb;
		
		// The held bomb is frozen, non-colliding and parented to launchStart, so it follows the
		// launcher until it is launched.
		bombGo.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		bombGo.collider.enabled = false;
		bombGo.transform.parent = launchStart;
	}
	
	void Awake () {
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		
		recharging = false;
		rechargingStartTime = -1.0f;
	}
	
	void OnLevelStarted() {
		recharging = false;
	}
	
	void Update () {
		if(recharging && (TimeManager.GetTime - rechargingStartTime) >= rechargeTime) {
			PrepareBomb();
			recharging = false;
		}
	}
	
	void OnEnable() {
		recharging = true;
		rechargingStartTime = TimeManager.GetTime;
	}
	
	void OnDisable() {
		// While recharging, bombGo still points at the last launched bomb, which must not be
		// unequipped.
		if(bombGo != null && !recharging) {
			bombGo.SendMessage("UnEquip", SendMessageOptions.DontRequireReceiver);
		}
		
		recharging = false;
	}
	
	void EndDrag(GameManager.EndDragData endDragData) {
		if(!enabled)
			return;
		
		if(recharging) 
			return;
		
		if(ammo == 0)
			return;
		
		// check if playing
		if(gameManager.GameState != GameManager.GameStates.Playing)
			return;
		
		RaycastHit rayCastHit = endDragData.raycastHit;
		
		// Detached from the launcher before launch so it moves in level space.
		bombGo.transform.parent = LevelRoot.Instance.transform;
		bombGo.SendMessage("BombLaunched", rayCastHit.point);
		gameManager.BombLaunchedCount ++;
		
		if(rechargeTime > 0.0f) {
			recharging = true;
			lastLaunchTime = TimeManager.GetTime;
			rechargingStartTime = lastLaunchTime;
		} else {
			PrepareBomb();
		}
		
		if(ammo > 0) {
			ammo--;
			if(ammo == 0) { // out of ammo, equip shuriken
				LevelRoot.Instance.BroadcastMessage("OnEquipShuriken");
			}
		}
	}
}
