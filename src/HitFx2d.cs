/*
 * Fades a hit flash sprite in and out over 0.85 seconds of TimeManager time, optionally showing
 * one random hit object, then destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HitFx2d : MonoBehaviour {

	public GameObject flash;
	public List<GameObject> hits;

	public bool sword = true;

	private float effectStartTime = -1;

	// Use this for initialization
	void Start () 
	{
		effectStartTime = TimeManager.GetTime;

		if (sword)
		{
			// Requires a non-empty hits list; the integer Range excludes its maximum.
			GameObject hit = hits[UnityEngine.Random.Range(0, hits.Count)];
			hit.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		float delta = (TimeManager.GetTime - effectStartTime) / 0.85f;
        delta *= delta;
		if (delta >= 1f) // effect lasts for 0.85 sec or so
			Destroy(gameObject);
		else
		{
			float ratio = 1f;

			// Alpha peaks at delta 0.2 then falls linearly; at 0.425 s delta is 0.25, giving alpha
			// 1-0.05/0.8≈0.94.
			if (delta < 0.2f)
			{
				ratio = delta*5f;
			}
			else
			{
				ratio = 1f-(delta-0.2f)/(0.8f);
			}

            if (!sword)
            {
                ratio *= 0.85f;
            }

			flash.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, ratio);
		}
	}

	void OnLoadNewLevel() {
		
		Destroy(gameObject);
	}
}
