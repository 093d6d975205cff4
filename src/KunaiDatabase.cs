/*
 * Keeps one ObjectPool per kunai type listed in kunaiEquipments and hands kunai GameObjects out of
 * them and back. Awake publishes the static instance, finds the GameManager on the
 * "gameManagers"-tagged object and builds the pools. OnLevelStarted preallocates the pools only
 * when the equipped special weapon is a kunai scroll, and OnLoadNewLevel resets every pool.
 * Callers pass the same KunaiType to SpawnKunai and UnSpawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class KunaiDatabase : MonoBehaviour
{	
	public enum KunaiType
	{
		NONE		= -1,
		KUNAI_BASE1				= 0
	}
	
	[System.Serializable]
	public class KunaiEquipment
	{
		public KunaiType	kunaiType;
		public GameObject	prefab;
		public int			poolCapacity;
	}
	
	public List<KunaiEquipment> 						kunaiEquipments;
	
	private Dictionary<KunaiType, ObjectPool>			poolDictionary;
	
	private GameManager									gameManager;
	
	static private KunaiDatabase						instance	= null;
	static public KunaiDatabase Instance												
	{ 
		get { 	
			return instance; 
		}
	}
	
	/// <summary>
	/// Finds the pool for the type and returns the object its Spawn places at the given position,
	/// rotation and scale.
	/// </summary>
	public GameObject SpawnKunai(KunaiType type, Vector3 pos, Quaternion q, Vector3 scale)
	{
		ObjectPool	pool;
		bool found	= poolDictionary.TryGetValue(type, out pool);
		if(found == false) 
		{	
			Debug.Log("NON SO DI COSA PARLI");
		}
		
		return pool.Spawn(pos, q, scale);	
		//direttamente una gameobject
	}
	
	public void UnSpawn(GameObject go, KunaiType type)
	{
		// The object is detached from its parent before going back to the pool, even when the type
		// has no pool.
		go.transform.parent	= null;
		
		ObjectPool pool;
		if(poolDictionary.TryGetValue(type, out pool))	
		{
			pool.UnSpawn(go);
		}
	}
	
	void Awake()
	{
		instance		= this;
		gameManager		= GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		
		poolDictionary	= new Dictionary<KunaiType, ObjectPool>();
		
		for(int i=0; i< kunaiEquipments.Count; i++)
		{
			KunaiEquipment kunaiEquipment	= kunaiEquipments[i];		
			// Each pool is named after the enum member plus an underscore, for example
			// "KUNAI_BASE1_"; a type listed twice makes Add throw.
			ObjectPool pool					= new ObjectPool(kunaiEquipment.prefab, kunaiEquipment.poolCapacity, kunaiEquipment.kunaiType+"_", true);
			
			poolDictionary.Add(kunaiEquipment.kunaiType, pool);
		}
	}
	
	void OnLevelStarted()
	{		
		// Pools are filled ahead only when the kunai special weapon is in use for the level.
		if (gameManager.SpecialWeaponEquipped != null && gameManager.SpecialWeaponEquipped.category == Inventory.SCROLL_CATEGORY.KUNAI)
		{
			for (int i=0; i< kunaiEquipments.Count; i++)
			{
				KunaiEquipment kunaiEquipment	= kunaiEquipments[i];
				ObjectPool pool;
				poolDictionary.TryGetValue(kunaiEquipment.kunaiType, out pool);
				pool.PreAllocate();
			}
		}
	}
	
	void OnLoadNewLevel()
	{
		for (int i=0; i< kunaiEquipments.Count; i++)
		{
			KunaiEquipment kunaiEquipment	= kunaiEquipments[i];
			ObjectPool pool;
			poolDictionary.TryGetValue(kunaiEquipment.kunaiType, out pool);
			pool.Reset();
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
}
