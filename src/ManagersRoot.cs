/*
 * Keeps this object and its direct children across scene loads, and after each load parents itself
 * under the scene's LevelRoot. On OnLoadNewLevel it detaches itself and forwards that message
 * through each child's hierarchy.
 */
using UnityEngine;

public class ManagersRoot : MonoBehaviour {
	
	void Awake() {
		foreach( Transform t  in transform ) {
			DontDestroyOnLoad(  t.gameObject );	
		}
		DontDestroyOnLoad( gameObject );
	}
	
	void OnLevelWasLoaded() {
		Object lr = FindObjectOfType( typeof( LevelRoot ) );
		if( lr != null ) {
			transform.parent = ((LevelRoot)lr).transform;
		}
	}
	
	void OnLoadNewLevel() {
		transform.parent = null;
		
		for( int i=0; i<transform.childCount; i++ ) {
			transform.GetChild(i).gameObject.BroadcastMessage("OnLoadNewLevel", SendMessageOptions.DontRequireReceiver );
		}
	}
}
