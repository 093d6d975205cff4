/*
 * Hands its list of spawn entries to the EntityManager as a wave keyed by this object's name. This
 * happens once when the activation trigger is entered, or on demand through ActivateEntityWave,
 * which first resets every entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyWaveGenerator : MonoBehaviour 
{
	public GameObject activationTrigger;
	public List<EntityManager.EntitySpawnData> entitySpawnData;
	private bool spawned;

	/// <summary>
	/// Builds each entry's waypoint list from its wayPointGo children, which UpdateGeneration later
	/// reads.
	/// </summary>
	private void OnLevelStarted()
	{
		for (int i=0; i<entitySpawnData.Count; ++i)
			entitySpawnData[i].InitEntityWayPointData();
		spawned = false;
	}

	private void OnSpawnTriggerEntered(GameObject triggerGo)
	{
		if (!spawned && triggerGo==activationTrigger)
		{
			EntityManager.Instance.AddEntityWave(gameObject.name, entitySpawnData, gameObject);
			spawned = true;
		}
	}

	public void ActivateEntityWave()
	{
		for (int i=0; i<entitySpawnData.Count; ++i) {
			entitySpawnData[i].Reset();
		}
		EntityManager.Instance.AddEntityWave(gameObject.name, entitySpawnData, gameObject);
		spawned = true;

	}
}
