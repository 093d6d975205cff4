using UnityEngine;

// A nine-sliced sprite stretched to height (UI units); disabling it hides it.
public class UINineSlice : MonoBehaviour {
	public float height;
}
