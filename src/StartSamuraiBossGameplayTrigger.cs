/*
 * One-shot trigger, armed on each OnLevelStarted, that broadcasts OnStartSamuraiBossGameplay the
 * first time a collider tagged MainCamera enters it.
 */
using UnityEngine;

public class StartSamuraiBossGameplayTrigger : MonoBehaviour {
	
	bool isActive;
	
	private void OnTriggerEnter(Collider other) {
		if (isActive == false) {
			return;
		}
		if (other.gameObject.CompareTag("MainCamera")) {
			// RequireReceiver makes Unity log an error if nothing under LevelRoot handles it.
			LevelRoot.Instance.BroadcastMessage("OnStartSamuraiBossGameplay", SendMessageOptions.RequireReceiver);
			isActive = false;
		}
	}
	
	// ------------------------------------------------
	// EVENTS
	// ------------------------------------------------
	private void OnLevelStarted() {
		isActive = true;
	}
	
}
