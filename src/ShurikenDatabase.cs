/*
 * Keeps one object pool per shuriken type, and hands shuriken objects out and takes them back
 * through those pools. Awake builds the pools from the inspector list and publishes this component
 * through the static Instance, which OnDestroy clears. When a level starts, the dragon entry's
 * capacity is set from the equipped special weapon and the player pool gets the equipped shuriken
 * item's prefab. Every pool is then preallocated, except kunoichi pools for kinds absent from the
 * level's wave generators and the dragon pool when its scroll isn't equipped. OnLoadNewLevel
 * resets every pool.
 */
using UnityEngine;

using System.Collections.Generic;

public class ShurikenDatabase : MonoBehaviour {

	[System.Serializable]
	public class ShurikenEquipment {
		public ShurikenType shurikenType;
		public GameObject prefab;
		public int poolCapacity;
	}

	public enum ShurikenType { NONE=-1, SHURIKEN_PLAYER, ENEMY_SHURIKEN1, SHURIKEN_DRAGON, KUNOICI1_SHURIKEN, KUNOICI2_SHURIKEN, KUNOICIBOSS_SHURIKEN }

	public List<ShurikenEquipment> shurikenEquipments;
	/// <summary>
	/// Keyed by type, so Awake's Add throws if two list entries share a shurikenType.
	/// </summary>
	protected Dictionary<ShurikenType, ObjectPool> poolDictionary;

	GameManager gameManager;

	protected static ShurikenDatabase instance = null;
	public static ShurikenDatabase Instance {
		get {
			return instance;
		}
	}

	public GameObject SpawnShuriken(ShurikenType shurikenType, Vector3 pos, Quaternion q, Vector3 scale) {
		ObjectPool op;
		if (!poolDictionary.TryGetValue (shurikenType, out op)) {
			Debug.Log("NON SO DI COSA PARLI");
		}
		return op.Spawn (pos, q, scale);
	}
	
	/// <summary>
	/// The object is detached from any parent first, such as the launcher's launchStart. If the
	/// type has no pool, it is only detached.
	/// </summary>
	public void UnSpawn(GameObject go, ShurikenType shurikenType) {
		go.transform.parent = null;

		ObjectPool op;
		if (poolDictionary.TryGetValue(shurikenType, out op)) {
			op.UnSpawn(go);
		}
	}

	void Awake() {
		instance = this;
		poolDictionary =  new Dictionary<ShurikenType, ObjectPool>();
		foreach(ShurikenEquipment shurikenEquipment in shurikenEquipments) {
			ObjectPool objectPool = new ObjectPool(shurikenEquipment.prefab, shurikenEquipment.poolCapacity,
			                                       shurikenEquipment.shurikenType.ToString() + "_", true);
			poolDictionary.Add(shurikenEquipment.shurikenType, objectPool);
		}
	}

	void Start() {
		gameManager = GameObject.FindGameObjectWithTag ("gameManagers").GetComponent<GameManager>();
	}

	void OnLevelStarted() {
		// This indexes the list by position, so it relies on the inspector order and not on the
		// enum values. The capacity is 4 with the dragon scroll equipped and 0 otherwise.
		shurikenEquipments [2].poolCapacity = gameManager.SpecialWeaponEquipped != null
												&& gameManager.SpecialWeaponEquipped.category == Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN ? 4 : 0;
		// Falls back to the base shuriken when nothing is equipped. If several items are equipped,
		// the last one in the list wins.
		Inventory.SHURIKEN_ID id = Inventory.SHURIKEN_ID.SHURIKEN_BASE;
		for (int i=0, ln=InventoryManager.Instance.ShurikenItems.Count; i<ln; i++) {
			if (InventoryManager.Instance.ShurikenItems [i].equipped) {
				id = InventoryManager.Instance.ShurikenItems [i].shurikenId;
			}
		}


		gameObject.GetComponent<ShurikenDatabase> ().shurikenEquipments [0].prefab = InventoryManager.Instance.ShurikenItemDictionary [id].prefab;
		// The pool was built in Awake with the old prefab, so it has to be told about the new one
		// as well as the list entry.
		poolDictionary [ShurikenType.SHURIKEN_PLAYER].SetPrefab (InventoryManager.Instance.ShurikenItemDictionary [id].prefab);

		bool presentKunoici1 = false;
		bool presentKunoici2 = false;
		bool presentKunoiciBoss = false;

		EnemyWaveGenerator[] ewga = LevelRoot.Instance.GetComponentsInChildren<EnemyWaveGenerator>();
		foreach (EnemyWaveGenerator ewg in ewga) { 
			foreach (EntityManager.EntitySpawnData esd in ewg.entitySpawnData) {
				if (esd.entityCategory == EntityManager.EntityCategory.KUNOICI1) {
					presentKunoici1 = true;
				} else if (esd.entityCategory == EntityManager.EntityCategory.KUNOICI2) {
					presentKunoici2 = true;
				} else if (esd.entityCategory == EntityManager.EntityCategory.KUNOICI_BOSS) {
					presentKunoiciBoss = true;
				}
			}
		}

		for (int i=0; i<shurikenEquipments.Count; i++) {
			ShurikenEquipment se = shurikenEquipments[i];
			// Each clause passes any type other than the one it tests, so only the three kunoichi
			// types and the dragon type are filtered by level content or equipment.
			if ((se.shurikenType != ShurikenType.KUNOICI1_SHURIKEN || presentKunoici1) && 
			    (se.shurikenType != ShurikenType.KUNOICI2_SHURIKEN || presentKunoici2) && 
			    (se.shurikenType != ShurikenType.KUNOICIBOSS_SHURIKEN || presentKunoiciBoss) &&
			    (se.shurikenType != ShurikenType.SHURIKEN_DRAGON || InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN].equipped)
			    || (se.shurikenType == ShurikenType.ENEMY_SHURIKEN1 && MinigameLaunchManager.Instance != null) // per launch kunai
			) {
				ObjectPool op;
				poolDictionary.TryGetValue(se.shurikenType, out op);
				op.PreAllocate();
			}
		}

	}

	void OnLoadNewLevel() {
		for (int i=0; i<shurikenEquipments.Count; i++) {
			ShurikenEquipment se = shurikenEquipments[i];
			ObjectPool op;
			poolDictionary.TryGetValue(se.shurikenType, out op);
			// Every configured pool is reset when a new level loads.
			op.Reset();
		}
	}


	void OnDestroy() {
		instance = null;
	}

}
