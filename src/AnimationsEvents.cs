/*
 * Holds handlers that animation events or SendMessage can call by name. They spawn or play
 * particle effects whose object name matches the argument, forward sound and music requests to the
 * AudioManager singleton, or re-send a message on this object or its ancestors without requiring a
 * receiver.
 */
using UnityEngine;

public class AnimationsEvents : MonoBehaviour {

	public GameObject[] gameObjectFxList;
	public ParticleSystem[] prefabFxList;
	public AudioSource[] audioSourceList;
	
	void PlayFx (string name){
		for(int i=0; i<prefabFxList.Length; i++) {
			ParticleSystem pc = prefabFxList[i];
			// Every entry with a matching name is spawned, not just the first one found.
			if(pc.name.Equals(name)) {
				ParticleSystem aux = GameObject.Instantiate(pc, transform.position, Quaternion.identity) as ParticleSystem;
				aux.Play();
				Destroy(aux.gameObject, 4.0f);
			}
		}
	}
	
	void PlayGameObjectFx(string name) {
		for(int i=0; i<gameObjectFxList.Length; i++) {
			GameObject go = gameObjectFxList[i];
			if(go.name.Equals(name)) {
				ParticleSystem pc = go.GetComponent<ParticleSystem>();
				pc.Play();
			}
		}
	}
	
	void PlaySound(string name) {
		AudioManager.Instance.PlaySound(name);
	}
	
	void PlayMusic(string name) {
		AudioManager.Instance.PlayMusic(name, 1.0f);
	}
	
	void PlayMusicNoLoop(string name) {
		AudioManager.Instance.PlayMusicNoLoop(name, 1.0f);
	}
	
	void SendMsg(string msg) {
		gameObject.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
	}
	
	void SendMsgUpwards(string msg) {
		gameObject.SendMessageUpwards(msg, SendMessageOptions.DontRequireReceiver);
	}
}
