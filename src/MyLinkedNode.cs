/*
 * Generic previous and next links between components, excluded from Unity serialization.
 */
using UnityEngine;

public class MyLinkedNode <T> : MonoBehaviour where T : MonoBehaviour {
	[System.NonSerialized]
	public T previous;
	[System.NonSerialized]
	public T next;
}
