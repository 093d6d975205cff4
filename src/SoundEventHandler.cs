/*
 * Plays a named 3D sound on this object when a message or event calls it, either once or looping.
 */
using UnityEngine;

public class SoundEventHandler : MonoBehaviour {

	void PlaySoundEvent(string name) {
		AudioManager.Instance.Play3DSound(gameObject, name, false);
	}

	void PlaySoundLoopEvent(string name) {
		AudioManager.Instance.Play3DSound(gameObject, name, true);
	}
}
