/*
 * Plays or stops the listed particle system chosen by index; an index past the end of the list is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityParticles : MonoBehaviour
{
	public List<ParticleSystem> fxList;
	
	private void OnStartFxEvent(int idx)
	{
		if (idx>=fxList.Count)
			return;
		fxList[idx].Play();
	}
	
	private void OnStopFxEvent(int idx)
	{
		if (idx>=fxList.Count)
			return;
		fxList[idx].Stop();
	}
}
