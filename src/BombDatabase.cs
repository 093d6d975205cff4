/*
 * Awake builds the pools, OnLevelStarted fills each up to its capacity, SpawnBomb takes a bomb
 * from its type's pool, UnSpawn hands it back, and OnLoadNewLevel destroys every bomb before the
 * next level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that owns one ObjectPool per bomb type, built in Awake from the serialized equipment list, as
/// ShurikenDatabase does for shurikens.
/// </summary>
public class BombDatabase : MonoBehaviour {

	[System.Serializable]
	public class BombEquipment {
		public BombType bombType;
		public GameObject prefab;
		public int poolCapacity;
	}

	/// <summary>
	/// NONE never gets a pool, so SpawnBomb with it throws KeyNotFoundException, while UnSpawn with
	/// it only detaches the bomb.
	/// </summary>
	public enum BombType { NONE=-1, BOMB_PLAYER, ENEMY_BOMB1 }

	public List<BombEquipment> bombEquipments;
	Dictionary<BombType, ObjectPool> poolDictionary;

	static BombDatabase instance = null;
	public static BombDatabase Instance {
		get { return instance; }
	}

	public GameObject SpawnBomb(BombType bombType, Vector3 pos, Quaternion q, Vector3 scale) {
		return poolDictionary[bombType].Spawn(pos, q, scale);
	}

	public void UnSpawn(GameObject go, BombType bombType) {
		// Detaches the bomb from the level root it was parented to at launch.
		go.transform.parent = null;

		ObjectPool op;
		if(poolDictionary.TryGetValue(bombType, out op))
			op.UnSpawn(go);
	}

	void Awake() {
		instance = this;
		poolDictionary = new Dictionary<BombType, ObjectPool>();
		// A type listed twice makes Dictionary.Add throw. Every pool can grow, and its bombs are
		// named like BOMB_PLAYER_0.
		foreach(BombEquipment bombEquipment in bombEquipments)
			poolDictionary.Add(bombEquipment.bombType, new ObjectPool(bombEquipment.prefab, bombEquipment.poolCapacity, bombEquipment.bombType + "_", true));
	}

	void OnLevelStarted() {
		foreach(ObjectPool op in poolDictionary.Values)
			op.PreAllocate();
	}

	void OnLoadNewLevel() {
		foreach(ObjectPool op in poolDictionary.Values)
			op.Reset();
	}

	void OnDestroy() {
		instance = null;
	}
}
