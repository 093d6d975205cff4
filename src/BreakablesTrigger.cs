/*
 * Holds the camera in place until a set of breakables is destroyed. When the main camera enters
 * the trigger, its step speed drops to zero at once. Each Update then counts the broken items, and
 * when all are broken the speed ramps back to 1 and either a follow-up trigger is spawned or the
 * next step is allowed. An empty list counts as done on the first check.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakablesTrigger : MonoBehaviour {
	public List<Breackable> breakablesList;
	public bool searchAll;
	public bool showArrowHint = true;
	
	public GameObject triggerToActivate;
	
	GameObject playerRef;
	bool playerInside;
	
	void Awake() {
		playerInside = false;
	}
	
	void Start() {
		// Appends every breakableSurface-tagged object to the inspector list.
		if(searchAll) {
			GameObject[] breakables = GameObject.FindGameObjectsWithTag("breakableSurface");
			for(int i = 0, count = breakables.Length; i < count; ++i) {
				breakablesList.Add(breakables[i].GetComponent<Breackable>());
			}
		}
	}
	
	void OnLevelStarted() {
		playerRef = GameObject.FindGameObjectWithTag("MainCamera");
	}
	
	void OnStartGameplay() {
		if(playerInside && showArrowHint && GameManager.ArrowHintEnabled)
			playerRef.BroadcastMessage("ShowArrowHint", breakablesList[0].gameObject);
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject != null && other.gameObject.CompareTag("MainCamera")) {
			playerInside = true;
			
			playerRef.GetComponent<CameraStepMovementController>().OnChangeCameraStepSpeed(0.0f, true);
		}
	}
	
	void Update() {
		if(playerInside) {
			int count = breakablesList.Count;
			int brokenCount = 0;
			for(int i = 0; i < count; ++i) {
				if(breakablesList[i].IsBroken())
					brokenCount ++;
			}
			
			if(brokenCount == count) {
				playerRef.GetComponent<CameraStepMovementController>().OnChangeCameraStepSpeed(1.0f, false);
				
				if(triggerToActivate != null) {
					playerRef.SendMessage("OnSpawnTrigger", triggerToActivate);
				} else {
					playerRef.GetComponent<CameraStepMovementController>().CanGoToNextStep = true;
				}
				
				// Cleared so the release runs once.
				playerInside = false;
			}
		}
	}
}
