/*
 * Moves the sky object to the main camera's position plus an offset after every frame. When
 * staticHeight is set, it keeps the y value the sky had at level start.
 */
using UnityEngine;

public class SkyController : MonoBehaviour {
	public Vector3 offset;

	Transform sky;
	Transform cam;
	float height;
	public bool staticHeight = true;

	void OnLevelStarted() {
		sky = GameObject.FindGameObjectWithTag("Sky").transform;
		if (sky == null) {
			return;
		}
		if (staticHeight) {
			height = sky.position.y;
		}
		cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
	}

	void LateUpdate() {
		// Nothing happens until OnLevelStarted has found a sky.
		if (sky == null) {
			return;
		}
		
		sky.position = cam.position + offset;

		if (staticHeight) {
			sky.position = new Vector3(sky.position.x, height, sky.position.z);
		}
	}
}
