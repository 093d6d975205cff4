/*
 * Exposes the most recently awakened LevelRoot as Instance, and sets it to null when any LevelRoot
 * is destroyed.
 */
using UnityEngine;

public class LevelRoot : MonoBehaviour {
	protected static LevelRoot instance = null;

	public static LevelRoot Instance {
		get {
			return instance;
		}
	}
	
	void Awake() {
		instance = this;
	}
	
	void OnDestroy() {
		instance = null;
	}
}
