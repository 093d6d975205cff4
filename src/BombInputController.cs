/*
 * Turns touch swipes that start in a bottom strip of the screen into aim rays for launching bombs.
 * Each touch is tracked by finger id in a dictionary. A Began inside the drag area creates an
 * entry, Moved and Stationary samples update it and watch for the finger slowing down after it
 * leaves the area, and Ended, Canceled or a detected slowdown finishes it. A finished swipe that
 * is long and fast enough is raycast from the launch position, and the hit is sent as an EndDrag
 * message on this GameObject. Update handles touches only while input is enabled and time is not
 * paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombInputController : MonoBehaviour {
	
	public Transform launchPosition;
	private ScreenOrientation screenOrientation;
	private float screenW;
	
	/// <summary>
	/// Kept in top-down screen coordinates (y flipped from Unity's bottom-up touch positions), so
	/// it is only tested against flipped points.
	/// </summary>
	private Rect dragArea;
	/// <summary>
	/// Minimum swipe length in pixels, one tenth of the screen height, recomputed with the drag
	/// area.
	/// </summary>
	private float minDragDist;
	/// <summary>
	/// Average swipe speed, in pixels per second, that a swipe must exceed to launch.
	/// </summary>
	private float minDragVel;
	
	/// <summary>
	/// Per-finger swipe state; each time field uses -1 for not started, and dragLowVel and
	/// dragHighVel hold the time a slow or fast phase began, not a speed.
	/// </summary>
	protected class FingerData {
		public Vector2 dragStartPoint;
		public Vector2 dragLastPoint;
		public float dragStartTime = -1.0f;
		public float dragLowVel = -1.0f;
		public float dragHighVel = -1.0f;
	}
	
	/// <summary>
	/// Keyed by "f_" plus the touch finger id; an entry lives from a Began inside the drag area
	/// until that swipe ends or is cleared.
	/// </summary>
	private Dictionary<string, FingerData> fingers;
	
	private LayerMask layerMask;
	
	/// <summary>
	/// Screen diagonal in pixels, set once in Start and used to express movement in diagonals per
	/// second.
	/// </summary>
	private float diagonalScreen;
	
	private bool inputEnabled = false;
	
	private void OnChangeOrientation() {
		SetupDragArea();
	}
	
	private void SetupDragArea() {
		float width = Screen.width;
		float height = Screen.height;
		
		// Middle half horizontally and bottom quarter vertically in flipped coordinates; e.g. on
		// 800x600 it spans x 200 to 600 and y 450 to 600, the lowest 150 pixels.
		dragArea = new Rect(width * 0.25f, height * 0.75f, width * 0.5f, height * 0.25f);
		
		minDragDist = height * 0.1f;
		minDragVel = 100.0f;
	}
		
	// Encapsulation
	public bool InputEnabled {
		get { return inputEnabled;}
		set { 
			// On any change clear all dragging
			if(value != inputEnabled)
				ClearAllDrags();
			
			inputEnabled = value;
		}
	}
	
	/// <summary>
	/// The start time is not set here; on a new entry it stays -1 until the finger first leaves the
	/// drag area.
	/// </summary>
	private void StartDragging(Vector2 point, int fingerId) {
		string fingerIdStr = "f_" + fingerId;
		
		FingerData fingerData;
		
		if(fingers.TryGetValue(fingerIdStr, out fingerData)) { // if already exist, just overwrites all
			fingerData.dragStartPoint = point;
			fingerData.dragLastPoint = point;
			fingerData.dragLowVel = -1.0f;
			fingerData.dragHighVel = -1.0f;
		} else {
			fingerData = new FingerData();
		
			fingerData.dragStartPoint = point;
			fingerData.dragLastPoint = point;
			fingerData.dragLowVel = -1.0f;
			fingerData.dragHighVel = -1.0f;
			
			fingers.Add(fingerIdStr, fingerData);
		}
	}
	
	private void ContinueDragging(Vector2 point, float dt, int fingerId) {
		string fingerIdStr = "f_" + fingerId;
		FingerData fingerData;
		if(fingers.TryGetValue(fingerIdStr, out fingerData)) {
			// Inside the drag area only the last point is updated; slowdown detection starts once
			// the finger leaves it.
			if(!dragArea.Contains(point)) {
				float t = TimeManager.GetTime;
				// Activate end dragging timer for this point
				if(fingerData.dragStartTime < 0.0f)
					fingerData.dragStartTime = t;		
				
				float moveDist = (point - fingerData.dragLastPoint).magnitude;
				// Speed in screen diagonals per second; e.g. 20 pixels in 0.02 s on a 1000-pixel
				// diagonal gives 1.0, which counts as slow.
				float vel = moveDist / (diagonalScreen * dt);
				// A slow sample cancels the fast timer, and slowness held for more than 0.025 s
				// ends the swipe here, before the finger lifts.
				if(vel < 1.5f) {
					fingerData.dragHighVel = -1.0f;
					if(fingerData.dragLowVel < 0.0f) { // low velocity is activated, set the timer
						fingerData.dragLowVel = t;
					} else { // check low velocity timer
						if((t - fingerData.dragLowVel) > 0.025f) { // 0.0n s after, the current point is the end of the drag
							fingerData.dragLastPoint = point;
							EndDragging(point, fingerId);
							return; // we can stop, EndDragging has happened
						}
					}
				} else {
					// A fast phase lasting over 0.5 s drops any pending slow timer, so an earlier
					// pause does not end the swipe.
					if(fingerData.dragHighVel < 0.0f) { // high velocity is off, set the timer
						fingerData.dragHighVel = t;
					} else { // check high velocity timer
						if((t - fingerData.dragHighVel) > 0.5f) { // start trigger drag timer has passed the limit, remove it
							fingerData.dragLowVel = -1.0f;
						}
					}
				}
			}
			
			// Stored in flipped coordinates, like the points passed into this method.
			fingerData.dragLastPoint = point;
		}
	}
	
	private void EndDragging(Vector2 point, int fingerId) {
		string fingerIdStr = "f_" + fingerId;
		FingerData fingerData;
		
		if(!fingers.TryGetValue(fingerIdStr, out fingerData))
			return;
		
		
		// Flips the last point back to Unity's bottom-up screen space, the space of the unflipped
		// start point and of ScreenPointToRay.
		fingerData.dragLastPoint = new Vector2(fingerData.dragLastPoint.x, Screen.height - fingerData.dragLastPoint.y);
				
		float dist = (fingerData.dragLastPoint - fingerData.dragStartPoint).magnitude;
		// The duration counts from when the finger left the drag area, not from touch-down.
		float dragDuration = TimeManager.GetTime - fingerData.dragStartTime;
		float vel = dist / (dragDuration);
		
		// Both thresholds must be exceeded; in every other case the finger's entry is simply
		// removed.
		if(dist > minDragDist && vel > minDragVel) {
			Ray ray = Camera.main.ScreenPointToRay(fingerData.dragLastPoint);
			
			RaycastHit rayCastHit;
			// The ray starts at the launch position but takes its direction from the camera ray
			// through the release point; layers excluded in Awake are ignored.
			if (Physics.Raycast(launchPosition.transform.position, ray.direction, out rayCastHit, Mathf.Infinity, layerMask)) {
				GameManager.EndDragData endDragData = new GameManager.EndDragData();
				endDragData.fingerId = fingerIdStr;
				endDragData.raycastHit = rayCastHit;
				
				// Any component on this GameObject with an EndDrag method receives the hit; a
				// receiver is not required.
				gameObject.SendMessage("EndDrag", endDragData, SendMessageOptions.DontRequireReceiver);
			} 
			else{
				Debug.Log("BOH");
			}
			
			ClearDrag(fingerIdStr);
		}
		else {
			ClearDrag(fingerIdStr);
		}
	}
	
	private void ClearAllDrags() {
		fingers = new Dictionary<string, FingerData>(); // clear all the current drags
	}
	
	private void ClearDrag(string fingerIdStr) {
		fingers.Remove(fingerIdStr);
	}
	
	private void UpdateInputs() {
		// touch
		for(int i = 0, c = Input.touchCount; i < c; ++i) {
			Touch t = Input.GetTouch(i);
			
			switch(t.phase) {
				case TouchPhase.Began: {
						// The area test uses the flipped position, while the start point is stored
						// unflipped.
						if(dragArea.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
							StartDragging(t.position, t.fingerId);
					} break;
				case TouchPhase.Moved: 
				case TouchPhase.Stationary: {
						ContinueDragging(new Vector2(t.position.x, Screen.height - t.position.y), t.deltaTime, t.fingerId);
					} break;
				case TouchPhase.Ended: 
				case TouchPhase.Canceled: {
						EndDragging(new Vector2(t.position.x, Screen.height - t.position.y), t.fingerId);
					} break;
			}
		}
	}
	
	void Awake () {
		fingers = new Dictionary<string, FingerData>();

		// bombard can't collide with trigger, bombs
		layerMask = ~(1 << LayerMask.NameToLayer("trigger") | 
						1 << LayerMask.NameToLayer("bomb") |
						1 << LayerMask.NameToLayer("player"));
	}
	
	void Start () {
		diagonalScreen = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
		screenOrientation = ScreenOrientation.Unknown;
		screenW = Screen.width;
		
		SetupDragArea();
	}
	
	void Update () {
		if(!inputEnabled) return;
		
		// avoid input during timescale freeze or if is it paused
		if(TimeManager.Instance.TimeSource.IsPaused) return;
		
		// Width is compared as well, so a resize without an orientation change also rebuilds the
		// drag area.
		if(screenOrientation != Screen.orientation || screenW != Screen.width) {
			screenOrientation = Screen.orientation;
			screenW = Screen.width;
			OnChangeOrientation();
		}
		
		UpdateInputs();
	}
}
