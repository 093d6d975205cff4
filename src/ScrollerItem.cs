using UnityEngine;

//---------------------------------------------------------------
// simple script meant to hold data for the Scroller.cs to work
// you need a 2d collider to work on top of this
//---------------------------------------------------------------

[RequireComponent(typeof(BoxCollider2D))]
public class ScrollerItem : MonoBehaviour {
    public int id;                  // id in the array
    public float w;                 // width
    public float h;                 // height
    /// <summary>
    /// The holder object is toggled instead of this object, so the collider and this script stay
    /// active.
    /// </summary>
    public GameObject holder;       // holder to activate on var changes

    // initalization function that could be called by the scroller or by another script (when not active/enabled)
    public void Init()
    {
        // w and h come from the collider size, not from render bounds, and ignore the transform's
        // scale.
        var ac = GetComponent<BoxCollider2D>();
        w = ac.size.x;
        h = ac.size.y;
    }

    public void Activate(bool value)
    {
        holder.SetActive(value);
    }
}
