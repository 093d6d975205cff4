using UnityEngine;
using System.Collections.Generic;

// A touch that begins inside the button's BoxCollider2D presses it; ending inside releases it, ending outside (or
// cancelled) releases it outside. Each event sends its method name (set in the view, empty for none) to target,
// with the button as argument. A touch presses one button: the front one (lowest z, then the one enabled last), and
// only within the tutorial on screen, or within the front popup or in front of it while a popup is open. Optional
// children normal/over/disabled show the state.
public class UIButton : MonoBehaviour {
	public enum StateType {
		Normal,
		Disabled
	}

	public GameObject target;
	public string pressMessage = "";
	public string releaseMessage = "";
	public string releaseOutsideMessage = "";

	static List<UIButton> buttons = new List<UIButton>();

	StateType state = StateType.Normal;
	int fingerId = -1;
	Vector2 pressedPos;

	public StateType State {
		get { return state; }
		set {
			state = value;
			if(state == StateType.Disabled)
				fingerId = -1;
			ShowState();
		}
	}

	// Where the pressing touch is now, in pixels.
	public Vector2 PressedPos {
		get { return pressedPos; }
	}

	void OnEnable() {
		buttons.Add(this);
		ShowState();
	}

	void OnDisable() {
		buttons.Remove(this);
		fingerId = -1;
	}

	internal static void HandleTouches() {
		for(int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			if(touch.phase == TouchPhase.Began) {
				UIButton button = ButtonAt(touch.position);
				if(button != null && button.state == StateType.Normal) {
					button.fingerId = touch.fingerId;
					button.pressedPos = touch.position;
					button.ShowState();
					button.Send(button.pressMessage);
				}
				continue;
			}
			foreach(UIButton button in buttons.ToArray()) {
				if(button.fingerId != touch.fingerId)
					continue;
				button.pressedPos = touch.position;
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					button.fingerId = -1;
					button.ShowState();
					button.Send(touch.phase == TouchPhase.Ended && button.Contains(touch.position) ? button.releaseMessage : button.releaseOutsideMessage);
				}
			}
		}
	}

	static UIButton ButtonAt(Vector2 pixelPos) {
		UIButton found = null;
		foreach(UIButton button in buttons)
			if(button.Contains(pixelPos) && UIManager.Instance.Reaches(button.transform)
			   && (found == null || button.transform.position.z <= found.transform.position.z))
				found = button;
		return found;
	}

	// Pixels to UI units as GameInterface.ConvertScreenPosToUiPos does (1/100 of the 960x640 layout around the
	// screen centre, x widened by the camera aspect): 640/Screen.height/100 on both axes.
	bool Contains(Vector2 pixelPos) {
		float s = 6.4f / Screen.height;
		Vector2 p = new Vector2((pixelPos.x - Screen.width * 0.5f) * s, (pixelPos.y - Screen.height * 0.5f) * s);
		return GetComponent<BoxCollider2D>().OverlapPoint(p);
	}

	void Send(string message) {
		if(!string.IsNullOrEmpty(message))
			target.SendMessage(message, this);
	}

	void ShowState() {
		bool pressed = fingerId >= 0 && transform.FindChild("over") != null;
		ShowChild("normal", state == StateType.Normal && !pressed);
		ShowChild("over", state == StateType.Normal && pressed);
		ShowChild("disabled", state == StateType.Disabled);
	}

	void ShowChild(string childName, bool show) {
		Transform child = transform.FindChild(childName);
		if(child != null)
			child.gameObject.SetActive(show);
	}
}
