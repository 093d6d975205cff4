/*
 * Keeps this object at a fixed offset from a target and turns it toward the main camera every
 * frame. Setup must run before the first Update, because Update reads the target's position each
 * frame. Disabling the component destroys the whole object.
 */
using UnityEngine;

public class Label3D : MonoBehaviour
{
	[System.NonSerialized]
	public GameObject targetGo = null;
	[System.NonSerialized]
	public Vector3 offset = Vector3.zero;
	public UITextField labelTextField = null;

	GameObject camRef = null;

	public void Setup( GameObject _go, Vector3 _offset, string _str, Color _color )
	{
		this.targetGo = _go;
		this.offset = _offset;
	}

	// Use this for initialization
	void Start ()
	{
		this.camRef = GameObject.FindGameObjectWithTag( "MainCamera" );
	}
	
	// Update is called once per frame
	void Update ()
	{
		this.transform.position = this.targetGo.transform.position + this.offset;
		Vector3 dir2Cam = this.camRef.transform.position - this.transform.position;
		// Zeroing y turns the label only about the vertical axis, so it stays upright whatever the
		// camera's height.
		dir2Cam.y = 0f;
		this.transform.LookAt( this.transform.position + dir2Cam * 10f, Vector3.up );
	}

	void OnDisable()
	{
		Destroy( this.gameObject );
	}
}
