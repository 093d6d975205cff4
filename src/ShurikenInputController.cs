/*
 * Turns touches that begin in an area at the bottom centre of the screen into launch requests.
 * LateUpdate stops early during a tutorial, while input is disabled, outside the Playing state or
 * when time is paused. Otherwise it rebuilds the area when the orientation or width changes, then
 * routes each touch to StartDragging, ContinueDragging or EndDragging. Per-finger state lives in
 * the fingers dictionary under "f_" plus the finger id, and the game interface is kept in step. A
 * drag ends on lift, or when the finger lingers slowly outside the area. If it travelled far
 * enough, a ray hit toward its end point is sent as an EndDrag message to this object's
 * components.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShurikenInputController : MonoBehaviour {
	public enum DragAreaType {RECT, CIRCLE, ELIPSE}
	public DragAreaType dragAreaType = DragAreaType.CIRCLE;
	public float circleDragAreaRadius = 0.3f;
	public float elipseDragAreaRadiusWidth = 0.35f;
	public float elipseDragAreaRadiusHeight = 0.25f;


	public Transform launchPosition;

	public bool showAreaGUI = false;

	GameInterface interfaces;
	GameManager gameManager;

	ScreenOrientation screenOrientation;
	float screenW;
	float diagonalScreen;
	float minDragDist;
	float minDragVel;

	Rect dragArea;
	CircularDragArea circularDragArea;
	ElipserDragArea elipseDragArea;

	protected class FingerData {
		public Vector2 dragStartPoint;
		public Vector2 dragLastPoint;
		public float dragStartTime = -1f;
		public float dragLowVel = -1f;
		public float dragHighVel = -1f;
	}

	Dictionary<string, FingerData> fingers;

	private class CircularDragArea {
		public Vector2 center;
		public float radius;
		public float radiusQuad;
	}

	private class ElipserDragArea {
		public Vector2 center;
		public float radiusA;
		public float radiusB;
		public float radiusAQuadInv;
		public float radiusBQuadInv;
	}


	public static LayerMask layerMask;
		 
	void OnChangeOrientation() {
		SetupDragArea();
	}
	
	void SetupDragArea() {
		float sw = Screen.width;
		float sh = Screen.height;
		
		if (dragAreaType == DragAreaType.RECT) {
			// The area tests use y-flipped coordinates (top-left origin), so this rect covers the
			// middle half of the width across the bottom quarter of the screen.
			dragArea = new Rect(sw * 0.25f, sh * 0.75f, sw * 0.5f, sh * 0.25f);
		} else if (dragAreaType == DragAreaType.CIRCLE) {
			circularDragArea = new CircularDragArea();
			// The centre sits at the bottom edge, so only the upper half of the circle is on
			// screen. For example, on 1000x2000 the centre is (500, 2000) and a 0.3 radius factor
			// gives 600 px.
			circularDragArea.center = new Vector2(sw * 0.5f, sh);
			circularDragArea.radius = sh * circleDragAreaRadius;
			circularDragArea.radiusQuad = circularDragArea.radius * circularDragArea.radius;
		} else {
			elipseDragArea = new ElipserDragArea();
			elipseDragArea.center = new Vector2(sw * 0.5f, sh);
			elipseDragArea.radiusA = sw * elipseDragAreaRadiusWidth;
			elipseDragArea.radiusB = sh * elipseDragAreaRadiusHeight;
			// Inverse squares are stored so the containment test needs only multiplications.
			elipseDragArea.radiusAQuadInv = 1f/(elipseDragArea.radiusA * elipseDragArea.radiusA);
			elipseDragArea.radiusBQuadInv = 1f/(elipseDragArea.radiusB * elipseDragArea.radiusB);
		}

		// The minimum swipe length scales with screen height, for example 80 px on a 2000 px tall
		// screen.
		minDragDist = sh * 0.04f;
		minDragVel = 8f;
	}

	bool inputEnabled = false;
	public bool InputEnabled {
		get {
			return inputEnabled;
		}
		set {
			// Toggling the value throws away every active drag. Setting the same value keeps them.
			if (value != inputEnabled) {
				ClearAllDrags();
			}
			inputEnabled = value;
		}
	}

	bool DragAreaContains(Vector2 point) {
		if (dragAreaType == DragAreaType.RECT) {
			return dragArea.Contains(point);
		} else if (dragAreaType == DragAreaType.CIRCLE) {
			Vector2 diff = point-circularDragArea.center;
			return diff.sqrMagnitude <= circularDragArea.radiusQuad;
		} else {
			Vector2 diff = point-elipseDragArea.center;
			// This is the standard ellipse test x²/a² + y²/b² ≤ 1 around the bottom-centre point.
			return diff.x * diff.x * elipseDragArea.radiusAQuadInv + diff.y * diff.y * elipseDragArea.radiusBQuadInv <= 1f;
		}
	}

	// Input handling
	protected void StartDragging(Vector2 point, int fingerId) {
		// The stored start point is the raw touch position with bottom-left origin, while the last
		// point is kept flipped to top-left origin, as later points arrive.
		string fingerIdStr = "f_" + fingerId;

		FingerData finger;
		if(fingers.TryGetValue(fingerIdStr, out finger)){
			finger.dragStartPoint = point;
			finger.dragLastPoint = new Vector2(point.x, Screen.height - point.y);
			finger.dragLowVel = -1;
			finger.dragHighVel = -1;
		}
		else {
			finger = new FingerData();
			finger.dragStartPoint = point;
			finger.dragLastPoint = new Vector2(point.x, Screen.height - point.y);
			finger.dragLowVel = -1;
			finger.dragHighVel = -1;
			// Store the finger
			fingers.Add(fingerIdStr, finger);
		}

		// The interface receives the raw bottom-left-origin position.
		interfaces.StartDragging (fingerIdStr, point);
	}

	protected void ContinueDragging(Vector2 point, float dt, int fingerId) {
		string fingerIdStr = "f_" + fingerId;

		FingerData finger;
		if (fingers.TryGetValue(fingerIdStr, out finger)){
			// Release detection only runs while the finger is outside the start area.
			if (!DragAreaContains (point)) {
				float t = TimeManager.GetTime;
				// The drag timer starts the first time the finger leaves the area.
				if (finger.dragStartTime < 0f) finger.dragStartTime = t;
				// Speed is measured in screen diagonals per second. For example, 50 px in 0.016 s
				// on a 2236 px diagonal is about 1.4, which counts as slow.
				float vel = (point - finger.dragLastPoint).magnitude / (diagonalScreen * dt);
				if (vel < 2f) {
					finger.dragHighVel = -1f;
					if (finger.dragLowVel < 0f) {
						finger.dragLowVel = t;
					}
					else if (t - finger.dragLowVel > 0.025f) {
						// The last point is set first because EndDragging measures the swipe from
						// it.
						finger.dragLastPoint = point;
						EndDragging (point, fingerId);
						return;
					}
				}
				else if (finger.dragHighVel < 0f) {
					finger.dragHighVel = t;
				}
				else if (t - finger.dragHighVel > 0.5f) {
					finger.dragLowVel = -1;
				}
			}

			interfaces.ContinueDragging (fingerIdStr, new Vector2(point.x, Screen.height - point.y));
			
			finger.dragLastPoint = point;
		}
	}


	protected void EndDragging(Vector2 point, int fingerId) {
		string fingerIdStr = "f_" + fingerId;

		FingerData finger;
		if (!fingers.TryGetValue(fingerIdStr, out finger)){
			return;
		}
		// The last point is stored in flipped coordinates, so it is flipped back to bottom-left
		// origin, nudged 5 px upward. This puts it in the same space as the raw start point and in
		// the space ScreenPointToRay expects.
		finger.dragLastPoint = new Vector2(finger.dragLastPoint.x, Screen.height-(finger.dragLastPoint.y - 5f));

		float dist = (finger.dragLastPoint - finger.dragStartPoint).magnitude;

		float executionTime = TimeManager.GetTime - finger.dragStartTime;
		float execVel = dist / executionTime;

		if (dist > minDragDist) {
			Ray ray = Camera.main.ScreenPointToRay(finger.dragLastPoint);
			RaycastHit hit;
			// Only the camera ray's direction is used, and the cast starts from the launch
			// position. The layer mask skips the trigger, bomb and player layers.
			if (Physics.Raycast(launchPosition.position, ray.direction, out hit, Mathf.Infinity, layerMask)) {
				GameManager.EndDragData data;
				data = new GameManager.EndDragData ();
				data.fingerId = fingerIdStr;
				data.raycastHit = hit;
				// Delivered to components on this GameObject, such as ShurikenLauncher.EndDrag.
				// Nothing fails if no component receives it.
				gameObject.SendMessage ("EndDrag", data, SendMessageOptions.DontRequireReceiver);
			}
			else {
				Debug.Log ("BOH");
			}

			// The finger is dropped whether or not the ray hit anything.
			ClearDrag(fingerIdStr);
		} else {
			ClearDrag(fingerIdStr);
		}
	}
	
	protected void ClearAllDrags() {
		fingers = new Dictionary<string, FingerData>();
		interfaces.ClearAllDrags ();
	}
	
	protected void ClearDrag(string fingerIdStr) {
		fingers.Remove (fingerIdStr);
		interfaces.ClearDrag (fingerIdStr);
	}

	public bool IsDragging() {
		// True while any finger is tracked; ShurikenLauncher uses this to enlarge the held
		// shuriken.
		return fingers.Count > 0;
	}

	
	void Awake() {
		fingers = new Dictionary<string, FingerData>();
		interfaces = GameObject.FindGameObjectWithTag ("interface").GetComponent <GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag ("gameManagers").GetComponent<GameManager>();

		// create the layermask!
		layerMask = ~((1 << LayerMask.NameToLayer("trigger")) | 
		              (1 << LayerMask.NameToLayer("bomb")) |
		              (1 << LayerMask.NameToLayer("player")));
	}

	// Use this for initialization
	void Start () {
		diagonalScreen = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);

		// Unknown never matches a real orientation, so the first LateUpdate that passes its gates
		// rebuilds the area once more.
		screenOrientation = ScreenOrientation.Unknown;
		screenW = Screen.width;

		SetupDragArea ();
	}
	
	void LateUpdate () {
		if (interfaces.IsTutorialActive ()) {
			return;
		}

		if (!inputEnabled) {
			return;
		}

		if (gameManager.GameState != GameManager.GameStates.Playing) {
			return;
		}

		if (TimeManager.Instance.TimeSource.IsPaused) {
			return;
		}

		if (screenOrientation != Screen.orientation || screenW != Screen.width) {
			screenOrientation = Screen.orientation;
			screenW = Screen.width;
			OnChangeOrientation ();
		}

		UpdateInputs ();
	}

	protected void UpdateInputs() {
		int i = 0;
		int l = Input.touchCount;
		
		// With no touches only the interface drags are cleared; the fingers dictionary keeps its
		// entries.
		if (l == 0) {
			interfaces.ClearAllDrags();
		}

		while(i < l){
			Touch touch = Input.GetTouch(i);

			switch(touch.phase){
			case TouchPhase.Began:
				// The start test uses flipped coordinates, but StartDragging receives the raw
				// position.
				if (DragAreaContains(new Vector2(touch.position.x, Screen.height - touch.position.y))) {
					StartDragging(touch.position, touch.fingerId);
				}
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				// Moved and Stationary both go through the release-detection logic, so a finger
				// held still outside the area can end the drag.
				ContinueDragging(new Vector2(touch.position.x, Screen.height - touch.position.y), touch.deltaTime, touch.fingerId); break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				EndDragging(new Vector2(touch.position.x, Screen.height - touch.position.y), touch.fingerId); break;
			}
			
			i++;
		}
	}
}
