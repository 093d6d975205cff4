/*
 * Shows a trail that rides on a shuriken in flight and lingers at the impact point for 1.5 s. The
 * Shuriken setter and OnLaunch attach it and OnLaunch turns it on. Hit detaches it and starts the
 * timer that Update checks. OnUnSpawn detaches it and hides it at once.
 */
using UnityEngine;

public class ShurikenTrailRendererController : MonoBehaviour {
	protected GameObject shuriken;
	protected TrailRenderer trailRenderer;

	public GameObject Shuriken {
		set {
			shuriken = value;
			transform.parent = shuriken.transform;

			transform.localPosition = new Vector3();
			transform.localRotation = new Quaternion();
		}
	}

	// Use this for initialization
	void Awake () {
		trailRenderer = GetComponent<TrailRenderer>();
		trailRenderer.enabled = false;
		stopTime = -1f;
	}

	/// <summary>
	/// A value of -1 means no stop is pending.
	/// </summary>
	protected float stopTime = -1f;

	// Update is called once per frame
	void Update () {
		if (trailRenderer.enabled) {
			if (stopTime > 0f && TimeManager.GetTime - stopTime > 1.5f) {
				trailRenderer.enabled = false;
			}
		}
	}

	public void Hit() {
		transform.parent = LevelRoot.Instance.transform;
		stopTime = TimeManager.GetTime;
	}
	
	public void OnUnSpawn() {
		transform.parent = LevelRoot.Instance.transform;
		trailRenderer.enabled = false;
	}
	
	public void OnLaunch() {
		transform.parent = shuriken.transform;
		transform.localPosition = new Vector3();
		transform.localRotation = Quaternion.identity;
		trailRenderer.enabled = true;
		stopTime = -1f;
	}
}
