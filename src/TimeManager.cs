using UnityEngine;

// The game's clock, in seconds. It stops while paused and runs TimeMultiplier times as fast as the engine.
public class TimeManager : MonoBehaviour {
	static TimeManager instance;
	TimeSource timeSource = new TimeSource();

	public static TimeManager Instance {
		get { return instance; }
	}

	public TimeSource TimeSource {
		get { return timeSource; }
	}

	public static float GetTime {
		get { return instance.timeSource.time; }
	}

	public static float GetDeltaTime {
		get { return instance.timeSource.DeltaTime; }
	}

	void Awake() {
		instance = this;
	}

	void Update() {
		timeSource.time += timeSource.DeltaTime;
	}
}

// Pauses stack: the first Pause and the last Resume tell the interface (OnPause / OnResume) at once. While paused
// the engine's scaled time stands still too, so only real-time animations (AnimationUnpausable) run.
public class TimeSource {
	internal float time;
	int pauses;
	float timeScaleBeforePause;
	float timeMultiplier = 1f;

	public bool IsPaused {
		get { return pauses > 0; }
	}

	public float TimeMultiplier {
		get { return timeMultiplier; }
		set { timeMultiplier = value; }
	}

	internal float DeltaTime {
		get { return IsPaused ? 0f : Time.deltaTime * timeMultiplier; }
	}

	public void Pause() {
		if(pauses++ > 0)
			return;
		timeScaleBeforePause = Time.timeScale;
		Time.timeScale = 0f;
		Notify("OnPause");
	}

	public void Resume() {
		if(pauses == 0 || --pauses > 0)
			return;
		Time.timeScale = timeScaleBeforePause;
		Notify("OnResume");
	}

	static void Notify(string message) {
		GameObject ui = GameObject.FindGameObjectWithTag("interface");
		if(ui != null)
			ui.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
