using UnityEngine;

// Moves a flyer to a point of the UI root over seconds of game time, so it lands when the callers' game-clock
// timers expect it.
public class FlyerDestination : MonoBehaviour {
	Vector3 from;
	Vector3 to;
	float duration;
	float elapsed = -1f;

	public void StartMovement(Vector3 destination, float seconds) {
		from = transform.localPosition;
		to = destination;
		duration = seconds;
		elapsed = 0f;
	}

	void Update() {
		if(elapsed < 0f)
			return;
		elapsed += TimeManager.GetDeltaTime;
		transform.localPosition = Vector3.Lerp(from, to, elapsed / duration);
		if(elapsed >= duration)
			elapsed = -1f;
	}
}
