/*
 * Owns one object pool per entity category and runs spawn waves. Wave generators register lists of
 * spawn entries under a name with AddEntityWave. Each frame, Update steps every wave's
 * UpdateGeneration, which spawns entries one at a time in list order once their wait conditions
 * and delay are met, and it removes a name once all waves under it report IsCompleted. When no
 * names remain, LevelRoot receives OnEntityWaveCompleted. Level messages reset or preallocate the
 * pools and rebuild the wave table, and the boss messages force the non-boss entries to finish.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityManager : MonoBehaviour
{
	public enum EntityCategory
	{
		NINJA_BLUE,
		NINJA_GREEN,
		NINJA_VIOLET,
		NINJA_BLACK,
		NINJA_WHITE,
		NINJA_RED,
		GEISHA,
		SAMURAI_BOSS,
		NINJA_BOSS,
        OLDMAN,
        BOY,
        KUNOICI1,
        KUNOICI2,
        KUNOICI_BOSS
	}

    /// <summary>
    /// Awake turns each entry into one pool; a category listed twice makes Dictionary.Add throw.
    /// </summary>
    [System.Serializable]
    public class EntityInfo 
    {
        public EntityCategory enemyCategory;
        public GameObject prefab;
        public int poolCapacity;
    }

    /// <summary>
    /// Names one entry, by index into a generator's entitySpawnData, that must be unspawned before
    /// the owning entry may spawn.
    /// </summary>
    [System.Serializable]
    public class WaitEntityUnspawnData 
    {
    	public EnemyWaveGenerator enemyWaveGenerator;
    	public int Element;
    };

    /// <summary>
    /// One scheduled spawn: category, waypoint parent, delay and wait conditions, plus runtime
    /// flags that are not serialized.
    /// </summary>
    [System.Serializable]
    public class EntitySpawnData
    {
		public float timeToWait;
		public EntityCategory entityCategory;
		public GameObject wayPointGo;
		public bool showTutorialArrow;
		public List<WaitEntityUnspawnData> waitEntityUnspawnData;
		public List<EnemyWaveGenerator> waitEnemyWaveCompleted;
    	public bool showArrowHint;
	    /// <summary>
	    /// unspawned is set when the entry is skipped as a disallowed boss, or in IsCompleted once
	    /// its entity is innocent or inactive.
	    /// </summary>
	    [System.NonSerialized]
	    public bool unspawned;
	    [System.NonSerialized]
	    public Entity entity;
	    [System.NonSerialized]
	    public bool spawned;
	    /// <summary>
	    /// Filled by InitEntityWayPointData from wayPointGo's children in child order; index 0
	    /// gives the spawn transform.
	    /// </summary>
	    protected List<GameObject> wayPointList;

	    public bool Spawned 
	    {
	    	get { return spawned; }
	    }

	    public bool Unspawned 
	    {
	    	get { return unspawned; }
	    }

		public List<GameObject> GetWayPointList()
		{
			return wayPointList;
		}

		/// <summary>
		/// Clears only the runtime flags and the entity link; the waypoint list built earlier is
		/// kept.
		/// </summary>
		public void Reset()
		{
			spawned = false;
			unspawned = false;
			entity = null;
		}

		/// <summary>
		/// Builds a fresh list on every call and requires wayPointGo to be assigned.
		/// </summary>
		public void InitEntityWayPointData()
		{
			wayPointList = new List<GameObject>();
			int childs = wayPointGo.transform.childCount;
			for (int i=0; i<childs; ++i) 
			{
				wayPointList.Add(wayPointGo.transform.GetChild(i).gameObject);
			}
			spawned = false;
			unspawned = false;
		}

    };

	/// <summary>
	/// A running instance of one spawn list. current indexes the next entry to spawn.
	/// startGenerationTime is fixed in the constructor, so every timeToWait counts from the wave
	/// start, not from the previous spawn.
	/// </summary>
	protected class EntityWave
	{
		public int current;
		public float startGenerationTime = -1;
		public bool spawnCompleted;
		protected List<EntitySpawnData> entitySpawnDataList;
		protected GameObject entityWavePlaceHolder;
		protected float lastGenerationTime;
		protected GameManager gameManager;
		protected EntityManager entityManager;
    	protected string waveId;

		public EntityWave(EntityManager _entityManager, GameManager _gameManager, GameObject _entityWavePlaceHolder, List<EntitySpawnData> _entitySpawnDataList, string _waveId)
		{
			entityManager = _entityManager;
			gameManager = _gameManager;
			entityWavePlaceHolder = _entityWavePlaceHolder;
			entitySpawnDataList = _entitySpawnDataList;
			waveId = _waveId;
			current = 0;
			startGenerationTime = TimeManager.GetTime;
			lastGenerationTime = startGenerationTime;
			spawnCompleted = false;
		}

		/// <summary>
		/// Handles at most one entry per call. It reads entry current before any count check, so
		/// the list must not be empty.
		/// </summary>
		public void UpdateGeneration()
		{
			if (spawnCompleted)
				return;

			EntitySpawnData entitySpawnData = entitySpawnDataList[current];
			
			// Manage countdown
			float currentTime = TimeManager.GetTime;

			// check wait entities wave unspawn 
			bool waitUnspawn = false;
			// Blocks while any referenced entry in another generator is not yet unspawned.
			if (entitySpawnData.waitEntityUnspawnData.Count>0)
			{
				foreach(EntityManager.WaitEntityUnspawnData waitEntityData in entitySpawnData.waitEntityUnspawnData)
				{
					if (!waitEntityData.enemyWaveGenerator.entitySpawnData[waitEntityData.Element].Unspawned)
					{
						waitUnspawn = true;
						break;
					}
				}
			}

			// check wait entities wave completed
			if (!waitUnspawn && entitySpawnData.waitEnemyWaveCompleted.Count>0)
			{
				foreach(EnemyWaveGenerator enemyWaveGenerator in entitySpawnData.waitEnemyWaveCompleted)
				{
					bool isCompleted = entityManager.IsEntityWaveCompleted(enemyWaveGenerator.gameObject.name);
					if (isCompleted==false)
					{
						waitUnspawn = true;
						break;
					}
				}
			}

			// Example: if the wave started at time 10 and timeToWait is 2, the entry spawns on the
			// first update after time 12. A following entry with timeToWait 1 is already due, so
			// it spawns on the next frame.
			if (!waitUnspawn && currentTime-startGenerationTime > entitySpawnData.timeToWait)
			{
				//generate new Entity
				bool outOfScope = false;
				ObjectPool pool;

				// When the category has no pool, only a log is written, but the entry is still
				// marked spawned and the index still advances.
				if (entityManager.poolDictionary.TryGetValue(entitySpawnData.entityCategory, out pool)) 
				{
					// A boss entry that the boss manager currently disallows is skipped and marked
					// unspawned, so completion checks can still pass.
					if (LevelBossManager.Instance!=null && entitySpawnData.entityCategory == LevelBossManager.Instance.bossCategory && !LevelBossManager.Instance.canSpawnBoss) 
					{
						outOfScope = true;
						entitySpawnData.unspawned = true;
					}

					if (!outOfScope) 
					{
						GameObject entityGo;

						List<GameObject> wayPointList = entitySpawnData.GetWayPointList();
						// The first waypoint supplies the position, rotation and scale used for
						// the spawn.
						Transform wayPointInit = wayPointList[0].transform;
						entityGo = pool.Spawn( wayPointInit.position, wayPointInit.rotation, wayPointInit.localScale );
						
						entityGo.transform.parent = LevelRoot.Instance.transform;

						entitySpawnData.entity = entityGo.GetComponent<Entity>();

						// The controller that receives the waypoints depends on the category;
						// GEISHA, OLDMAN and BOY all use GeishaController.
						if (entitySpawnData.entityCategory == EntityManager.EntityCategory.GEISHA)
						{
							entityGo.GetComponent<GeishaController>().WayPointList = wayPointList;
						} else if (entitySpawnData.entityCategory == EntityManager.EntityCategory.OLDMAN)
						{
							entityGo.GetComponent<GeishaController>().WayPointList = wayPointList;
                        } else if (entitySpawnData.entityCategory == EntityManager.EntityCategory.BOY)
						{
							entityGo.GetComponent<GeishaController>().WayPointList = wayPointList;
						} else if (entitySpawnData.entityCategory == EntityManager.EntityCategory.SAMURAI_BOSS)
						{
							entityGo.GetComponent<SamuraiBossController>().WayPointList = wayPointList;
			            } else if (entitySpawnData.entityCategory == EntityManager.EntityCategory.NINJA_BOSS || 
                                   entitySpawnData.entityCategory == EntityManager.EntityCategory.KUNOICI_BOSS)
						{
							entityGo.GetComponent<NinjaBossController>().WayPointList = wayPointList;
						} else {
							entityGo.GetComponent<EnemyController>().WayPointList = wayPointList;
						}
					
						// Lets the boss manager keep track of the spawned boss object.
						if (LevelBossManager.Instance!=null && entitySpawnData.entityCategory == LevelBossManager.Instance.bossCategory) {
							LevelBossManager.Instance.OnBossSpawned(entityGo);
						}

						if (entitySpawnData.showArrowHint && GameManager.ArrowHintEnabled)
						{
							LevelRoot.Instance.BroadcastMessage("ShowArrowHint", entityGo.gameObject);
						}

						// Tutorial label 2.8 units above the entity: the "no" text in red for
						// innocents, otherwise "yes" in white, both at 0.8 alpha.
						if (GameManager.ArrowHintEnabled && entitySpawnData.showTutorialArrow)
						{
							string text = string.Empty;
							Color textColor = Color.white;
							if (entitySpawnData.entity.Innocent) 
							{
								text = Translator.Instance.GetText("no");
								textColor = Color.red;
							}
							else 
							{
								text = Translator.Instance.GetText("yes");
							}
							textColor.a = 0.8f;
							gameManager.AddLabel3D(entityGo.gameObject, Vector3.up*2.8f, text, textColor);
						}
					}
				} else {
					Debug.Log("entitySpawnData.entityCategory "+entitySpawnData.entityCategory+" not found into poolDictionary");
				}
				
				// Reached whether the entry spawned, was skipped as a boss, or had no pool.
				entitySpawnData.spawned = true;

				current++;
				
				// Once every entry has been consumed, later calls return at once.
				if (current >= entitySpawnDataList.Count) 
				{
					// All entities generated
					spawnCompleted = true;
				}
			}
		}

		/// <summary>
		/// Counts entries already marked unspawned. A spawned entry whose entity is innocent or
		/// inactive gets marked here but is only counted on the next call. Example: with 3 entries
		/// where the last entity has just deactivated, this returns false now, and true on the next
		/// call if no bombs or shurikens are in flight.
		/// </summary>
		public bool IsCompleted()
		{
			int unspawnedCount = 0;
			for (int i=0; i<entitySpawnDataList.Count; ++i)
			{
				EntitySpawnData entitySpawnData = entitySpawnDataList[i];
				if (entitySpawnData.unspawned) 
				{
					unspawnedCount++;
				} else if (entitySpawnData.spawned) 
				{
					// Innocent entities count as done as soon as they spawn, so they do not hold
					// the wave open.
					if (entitySpawnData.entity.Innocent || !entitySpawnData.entity.IsActive) 
					{
						entitySpawnData.unspawned = true;
					}
				}
			}

			// Also check there isn't any bomb or shuriken on the air!!!!
			bool completed = ( (unspawnedCount == entitySpawnDataList.Count) && 
							   ( (gameManager.EnemyBombLaunched.Count == 0) && 
							     (gameManager.EnemyShurikenLaunched.Count == 0) 
							   )
                             );

			return completed;
		}

		/// <summary>
		/// Sends Finished to every live spawned entity without pooling it here; the flags are left
		/// unchanged.
		/// </summary>
		public void ClearActualWave()
		{
			// this is useful to clear actual wave level
			// first send finish messag and notify its state without making a expensive call to unspaw!!!!
			for (int i=0; i<entitySpawnDataList.Count; ++i)
			{
				EntitySpawnData entitySpawnData = entitySpawnDataList[i];
				if (!entitySpawnData.unspawned && entitySpawnData.spawned && entitySpawnData.entity.IsActive) 
				{
					entitySpawnData.entity.gameObject.SendMessage("Finished");
				}
			}
		}

		/// <summary>
		/// Like ClearActualWave, but it skips entries in the boss category and marks every other
		/// entry unspawned. When the list has any non-boss entry, it also marks the wave
		/// spawn-complete so nothing further spawns. LevelBossManager.Instance must exist.
		/// </summary>
		public void ClearActualWaveForBossDeath()
		{
			// this is useful to clear actual wave level
			// first send finish messag and notify its state without making a expensive call to unspaw!!!!
			for (int i=0; i<entitySpawnDataList.Count; ++i)
			{
				EntitySpawnData entitySpawnData = entitySpawnDataList[i];

				// check if the boss is dead before all the enemies on the screen nor unspawned
				// if is the entity data of the Boss skip this
				if (entitySpawnData.entityCategory!=LevelBossManager.Instance.bossCategory) 
				{
					if (!entitySpawnData.unspawned && entitySpawnData.spawned && entitySpawnData.entity.IsActive) 
					{
						entitySpawnData.entity.gameObject.SendMessage("Finished");
					}

					entitySpawnData.unspawned = true;
					spawnCompleted = true;
				}
			}
		}
	};

	/// <summary>
	/// Inspector list of categories, each of which becomes a pool in Awake.
	/// </summary>
	public List<EntityInfo> entity;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Instance returns null outside that span.
	/// </summary>
	protected static EntityManager instance = null;
	protected GameManager gameManager;
	protected Dictionary<EntityCategory, ObjectPool> poolDictionary;
	/// <summary>
	/// Maps a wave name to every wave started under that name; a name holds several waves when its
	/// generator is activated more than once.
	/// </summary>
	protected Dictionary<string, List<EntityWave> > entityWaves;

	/// <summary>
	/// Picks the active, non-innocent, non-teleporting enemy that is either unclaimed or already
	/// sought by _go, with the smallest angle between the aim and the direction from pos to a point
	/// one unit up in that enemy object's local space. Returns null when no enemy qualifies. Every
	/// object tagged enemy must carry EnemyCapsuleInfo.
	/// </summary>
	public static Entity GetEntityToSeek(Vector3 dir, Vector3 pos, GameObject _go)
	{
		Entity entity = null;
		GameObject []enemiesGO = GameObject.FindGameObjectsWithTag("enemy");
		float closet = -1f;
		foreach(GameObject go in enemiesGO) 
		{
			if (go.activeInHierarchy) 
			{
				Entity _entity = go.GetComponent<EnemyCapsuleInfo>().enemyGo.GetComponent<Entity>();
				if (_entity.Innocent)
					continue;

				if (_entity.Seeker!=null && _entity.Seeker!=_go)
					continue;
				if (_entity.Teleporting)
					continue;

				//  go and dir comparison ... force y cooeficient to be more in place
				Vector3 pivotDir = dir;
				Vector3 goDir = go.transform.TransformPoint(new Vector3(0, 1, 0))-pos;
				// The aim's y moves halfway toward the target direction's y, so vertical error
				// counts less. Example: a dir y of 0 and a target y of 0.6 give a pivot y of 0.3.
				pivotDir = new Vector3(dir.x, dir.y + (goDir.normalized.y - dir.y)*0.5f, dir.z);
				float angle = Vector3.Angle(pivotDir, goDir);
				
				// A negative closet means there is no candidate yet; on a tie the earlier
				// candidate stays.
				if (closet<0 || closet>angle)
				{
					closet = angle;
					entity = _entity;
				}
			}
		}
		return entity;
	}
	
	public static EntityManager Instance 
	{
		get 
		{
			return instance;
		}
	}

	/// <summary>
	/// An unknown name counts as completed. The loop does not stop early, so every wave's
	/// IsCompleted runs and updates its unspawned flags.
	/// </summary>
	public bool IsEntityWaveCompleted(string waveId)
	{
		bool completed = true;
		List<EntityWave> entityWavesList;
		
		if (entityWaves.TryGetValue(waveId, out entityWavesList)) {
			int count = entityWavesList.Count;
			for (int i=0; i<count; ++i) {
				if (!entityWavesList[i].IsCompleted())
				{
					completed = false;
				}
			}
		}

		return completed;
	}

	/// <summary>
	/// The wave clock starts now, in the EntityWave constructor.
	/// </summary>
	public void AddEntityWave(string waveId, List<EntitySpawnData> entitySpawnData, GameObject entityWavePlaceHolder)
	{
		EntityWave entityWave = new EntityWave(this, gameManager, entityWavePlaceHolder, entitySpawnData, waveId);
		List<EntityWave> entityWavesList;

		// When the id already exists the new wave is appended to its list.
		if (entityWaves.TryGetValue(waveId, out entityWavesList)) 
		{	
			entityWavesList.Add(entityWave);
			entityWaves[waveId] = entityWavesList;
		} else { 
			entityWavesList = new List<EntityWave>();
			entityWavesList.Add(entityWave);
			entityWaves.Add(waveId, entityWavesList);
			
		}
	}

	/// <summary>
	/// Returns null when the category has no pool.
	/// </summary>
	public GameObject Spawn(EntityCategory entityCategory, Vector3 pos, Quaternion rot, Vector3 scale) 
	{
		GameObject entity = null;
		ObjectPool pool;
		if( poolDictionary.TryGetValue(entityCategory, out pool) ) 
		{
			entity = pool.Spawn(pos, rot, scale);
		}

		return entity;
	}
	
	/// <summary>
	/// Detaches the object before pooling it. The boss manager is notified whenever the category
	/// matches the boss category, even when no pool exists.
	/// </summary>
	public void UnSpawn(GameObject go, EntityCategory entityCategory) 
	{
		go.transform.parent = null;
		
		ObjectPool pool;
		if( poolDictionary.TryGetValue(entityCategory, out pool) ) 
		{
			pool.UnSpawn(go);
		}
		
		if (LevelBossManager.Instance!=null && entityCategory == LevelBossManager.Instance.bossCategory) {
			LevelBossManager.Instance.OnBossUnspawned();
		}
	}
	
	/// <summary>
	/// Sends Finished through every wave, then drops all names, so Update neither steps them nor
	/// broadcasts OnEntityWaveCompleted for them.
	/// </summary>
	public void ClearActualWave()
	{
		// Keys are collected first because the dictionary cannot be changed while it is being
		// enumerated.
		List<string> toDelete = new List<string>();

		foreach(KeyValuePair<string, List<EntityWave> > kv in entityWaves)
		{
			toDelete.Add(kv.Key);
			List<EntityWave> entityWavesList = kv.Value;
			int count = entityWavesList.Count;
			for (int i=0; i<count; ++i) {
				entityWavesList[i].ClearActualWave();
			}
		}
		for (int i=0; i<toDelete.Count; ++i)
		{
			entityWaves.Remove(toDelete[i]);
		}
	}

	public void ClearActualWaveForBossDeath()
	{
		foreach(KeyValuePair<string, List<EntityWave> > kv in entityWaves)
		{
			List<EntityWave> entityWavesList = kv.Value;
			int count = entityWavesList.Count;
			for (int i=0; i<count; ++i) {
				entityWavesList[i].ClearActualWaveForBossDeath();
			}
		}
	}

	/// <summary>
	/// Both boss messages run the same non-boss clear.
	/// </summary>
	private void OnBossIsDead()
	{
		ClearActualWaveForBossDeath();
	}

	private void OnBossIsDamaged()
	{
		ClearActualWaveForBossDeath();
	}
	
	/// <summary>
	/// Finds GameManager by the gameManagers tag and builds every pool. The wave table is created
	/// here so Update can run before any level message arrives.
	/// </summary>
	private void Awake() 
	{
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();

		instance = this;
		poolDictionary = new Dictionary<EntityCategory, ObjectPool>();

	    for (int i=0; i<entity.Count; ++i) {
            EntityInfo info = entity[i];
            ObjectPool pool = new ObjectPool(info.prefab, info.poolCapacity, info.enemyCategory.ToString() + "_", true);
	        poolDictionary.Add(info.enemyCategory, pool);
		}
		
		entityWaves = new Dictionary<string, List<EntityWave> >();
	}

	/// <summary>
	/// Preallocates only the pools whose categories appear in some generator under LevelRoot, then
	/// replaces the wave table, discarding earlier waves.
	/// </summary>
	private void OnLevelStarted()
	{
		//Just preallocate the used entities on the current level
        EnemyWaveGenerator[] allEnemiesWaveGenerator = LevelRoot.Instance.GetComponentsInChildren<EnemyWaveGenerator>();
		List<EntityCategory> enemiesCategoryToSpawn = new List<EntityCategory>();
		foreach (EnemyWaveGenerator enemyWaveGenerator in allEnemiesWaveGenerator) 
		{
			foreach (EntitySpawnData entitySpawnDataData in enemyWaveGenerator.entitySpawnData)
			{
				if (!enemiesCategoryToSpawn.Contains(entitySpawnDataData.entityCategory)) 
				{
					enemiesCategoryToSpawn.Add(entitySpawnDataData.entityCategory);
				}
			}
		}
		
	    for (int i=0; i<entity.Count; ++i) {
	        EntityInfo info = entity[i];
	        if (enemiesCategoryToSpawn.Contains(info.enemyCategory)) 
	        {
                ObjectPool pool;
				// Awake created a pool for every listed category, so this lookup finds one.
				poolDictionary.TryGetValue(info.enemyCategory, out pool);
				pool.PreAllocate();
			}
		}
		
		entityWaves = new Dictionary<string, List<EntityWave> >();
	}

	/// <summary>
	/// Resets every pool and starts an empty wave table.
	/// </summary>
	private void OnLoadNewLevel()
	{
        for (int i = 0; i < entity.Count; ++i)
        {
            EntityInfo info = entity[i];
            ObjectPool pool;
            poolDictionary.TryGetValue(info.enemyCategory, out pool);
            pool.Reset();
        }
		
		entityWaves = new Dictionary<string, List<EntityWave> >();
	}
	
	/// <summary>
	/// Steps every wave once per frame and removes names whose waves are all complete. The
	/// broadcast fires only on the frame the last name is removed, because an empty table skips
	/// this whole block.
	/// </summary>
	private void Update() 
	{
		if (entityWaves.Count!=0)
		{
			List<string> toDelete = new List<string>();

			foreach(KeyValuePair<string, List<EntityWave> > kv in entityWaves)
			{
				List<EntityWave> entityWavesList = kv.Value;

				bool allCompleted = true;
				for (int i=0; i<entityWavesList.Count; ++i) {
					// UpdateGeneration runs before IsCompleted, so an entry spawned this frame is
					// already seen as spawned in the same check.
					entityWavesList[i].UpdateGeneration();
					if (!entityWavesList[i].IsCompleted())
						allCompleted = false;
				}

				if (allCompleted)
					toDelete.Add(kv.Key);
			}
			for (int i=0; i<toDelete.Count; ++i)
			{
				entityWaves.Remove(toDelete[i]);
			}

			if (entityWaves.Count==0)
			{
				LevelRoot.Instance.BroadcastMessage("OnEntityWaveCompleted");
			}
		}
	}

	private void OnDestroy()
	{
		instance= null;
	}
}
