using UnityEngine;

/// <summary>
/// Slow motion ("rallenty") on the game clock: BeginRallenty and StopRallenty arrive as broadcasts from LevelRoot.
/// </summary>
public class RallentyManager : MonoBehaviour {

	public class RallentyData {
		public float timeMultiplier;
		public float duration;

		/// <summary>
		/// duration is in game seconds; 0 lasts until StopRallenty.
		/// </summary>
		public RallentyData(float _timeMultiplier, float _duration) {
			timeMultiplier = _timeMultiplier;
			duration = _duration;
		}
	}

	float endTime = -1.0f;

	void BeginRallenty(RallentyData data) {
		TimeManager.Instance.TimeSource.TimeMultiplier = data.timeMultiplier;
		endTime = data.duration > 0.0f ? TimeManager.GetTime + data.duration : -1.0f;
	}

	void StopRallenty() {
		TimeManager.Instance.TimeSource.TimeMultiplier = 1.0f;
		endTime = -1.0f;
	}

	void Update() {
		if(endTime >= 0.0f && TimeManager.GetTime >= endTime)
			StopRallenty();
	}

	void OnLoadNewLevel() {
		StopRallenty();
	}
}
