using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instances of one prefab, named namePrefix plus their index. An inactive instance is free: Spawn activates one
/// (so its OnEnable runs on every spawn) and UnSpawn deactivates it again.
/// </summary>
public class ObjectPool {
	GameObject prefab;
	int capacity;
	string namePrefix;
	bool canGrow;
	List<GameObject> objects = new List<GameObject>();

	public ObjectPool(GameObject _prefab, int _capacity, string _namePrefix, bool _canGrow) {
		prefab = _prefab;
		capacity = _capacity;
		namePrefix = _namePrefix;
		canGrow = _canGrow;
	}

	GameObject Create() {
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.name = namePrefix + objects.Count;
		go.SetActive(false);
		objects.Add(go);
		return go;
	}

	public void PreAllocate() {
		while(objects.Count < capacity)
			Create();
	}

	/// <summary>
	/// With no free instance, a pool that can grow makes one more; otherwise it returns null.
	/// </summary>
	public GameObject Spawn(Vector3 pos, Quaternion rot, Vector3 scale) {
		GameObject go = objects.Find(o => !o.activeSelf);
		if(go == null) {
			if(!canGrow)
				return null;
			go = Create();
		}
		go.transform.position = pos;
		go.transform.rotation = rot;
		go.transform.localScale = scale;
		go.SetActive(true);
		return go;
	}

	public void UnSpawn(GameObject go) {
		go.SetActive(false);
	}

	/// <summary>
	/// Destroys every instance, free or in use, so the next level starts from an empty pool.
	/// </summary>
	public void Reset() {
		foreach(GameObject go in objects)
			Object.Destroy(go);
		objects.Clear();
	}

	public void SetPrefab(GameObject _prefab) {
		prefab = _prefab;
	}
}
