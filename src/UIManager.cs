using UnityEngine;
using System.Collections.Generic;

// The popup stack and the flyers on screen. It also hands each frame's touches to the UIButtons.
public class UIManager : MonoBehaviour {
	public float baseScreenWidth = 960f;
	public float baseScreenHeight = 640f;
	public Camera UICamera;

	static UIManager instance;
	List<GameObject> popups = new List<GameObject>();
	List<GameObject> flyers = new List<GameObject>();
	List<GameObject> hiddenFlyers = new List<GameObject>();

	public static UIManager Instance {
		get { return instance; }
	}

	// The popup added last and still open; null when none is.
	public GameObject FrontPopup {
		get {
			popups.RemoveAll(p => p == null);
			return popups.Count > 0 ? popups[popups.Count - 1] : null;
		}
	}

	void Awake() {
		instance = this;
	}

	// After every Update, so a page or popup a button opens starts before the interface first drives it.
	void LateUpdate() {
		UIButton.HandleTouches();
	}

	// Shows the popup in front. A pausing popup is pushed before the clock pauses, so GameInterface.OnPause finds
	// it in front and stacks no pause popup over it.
	public void AddPopup(GameObject popup, bool pausing = false) {
		popups.Remove(popup);
		popups.Add(popup);
		popup.SetActive(true);
		if(pausing)
			TimeManager.Instance.TimeSource.Pause();
	}

	public void RemovePopup(GameObject popup) {
		popups.Remove(popup);
	}

	public void ClearsPopups() {
		foreach(GameObject popup in popups)
			Destroy(popup);
		popups.Clear();
	}

	// While a tutorial is on screen a touch reaches only its buttons. While a popup is open a touch reaches its
	// buttons, and those in no popup that are not behind it, not the page under it nor the popups it covers.
	internal bool Reaches(Transform button) {
		TutorialPopup tutorial = (TutorialPopup)FindObjectOfType(typeof(TutorialPopup));
		if(tutorial != null)
			return button.IsChildOf(tutorial.transform);
		GameObject front = FrontPopup;
		if(front == null || button.IsChildOf(front.transform))
			return true;
		foreach(GameObject popup in popups)
			if(popup != null && button.IsChildOf(popup.transform))
				return false;
		return button.position.z <= front.transform.position.z;
	}

	// Flyers destroy themselves when their time is up, so the list skips destroyed ones.
	public void AddFlyer(GameObject flyer) {
		flyers.RemoveAll(f => f == null);
		flyers.Add(flyer);
	}

	public void HideFlyers() {
		foreach(GameObject flyer in flyers)
			if(flyer != null && flyer.activeSelf) {
				hiddenFlyers.Add(flyer);
				flyer.SetActive(false);
			}
	}

	// Shows again only the flyers HideFlyers hid, not those that had already hidden themselves.
	public void ShowFlyers() {
		foreach(GameObject flyer in hiddenFlyers)
			if(flyer != null)
				flyer.SetActive(true);
		hiddenFlyers.Clear();
	}

	public void ClearFlyers() {
		foreach(GameObject flyer in flyers)
			Destroy(flyer);
		flyers.Clear();
	}
}
