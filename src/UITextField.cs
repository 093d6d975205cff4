using UnityEngine;

// A text label; the view sets its first text and colour.
public class UITextField : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;
}
