/*
 * At start, disables the MeshRenderer on this object and on every descendant, handling each
 * object's children before the object itself.
 */
using UnityEngine;

public class MeshRendererOffOnStart : MonoBehaviour {
	
	void SetRendererOff( GameObject go ) {
			int numChilds = go.transform.childCount;
			for( int i=0; i<numChilds; i++ ) {
				SetRendererOff(go.transform.GetChild(i).gameObject);
			}
			
			MeshRenderer mr = go.GetComponent<MeshRenderer>();
			if( mr != null ) {
				mr.enabled = false;
			}
	}
	
	void Start () {
		SetRendererOff(gameObject);
	}
}
