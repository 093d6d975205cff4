using UnityEngine;
using System.Collections.Generic;

// this script needs a BoxCollider2D for distance and UI detection
[RequireComponent(typeof(BoxCollider2D))]
public class Scroller : MonoBehaviour {
    public float scrollSpeedCoeff    = 5f;
    public float scrollOffsetLimit   = 1.5f;
    public float swipeVelThreshold   = 400f;
    public float swipeCoeff          = 1f;
    public float timeToStartSwipe    = 1f;    // used for screen-hold-swipe
    public float minDistToStartSwipe = 25f;   // -''-

    public float distance;               // distance between consecutive items
    public GameObject holder;            // to move
    public bool initializeOnStart;       // call Init() on start
    public bool swipable;                // can you swipe with the mouse?

    // inner use only
    static public bool ScrollersInputEnabled = true;
    private bool inputEnabled  = true;

    // swipe inner use only
    private bool isSwiping;
    private int  fingerId;
    private Vector2 prevSwipePos;
    private int  idOnStartSwipe;
    private float swipeVel;
    private float prevSwipeVel;
    private float startSwipeTime;     // on screen hold (not touch) we need to wait before start swiping
    private Vector2 startSwipePos;    // used to detect whether a touch is a move

    // state inner use only
    public int currentId;
    public List<ScrollerItem> items;
    public List<float> posX;
    public List<float> posY;
    private bool initialized;

    // move inner use only
    private bool  moving;
    private float moveTo;

    // inner use only
    private BoxCollider2D theCollider2D;
    private Vector2 center;
    private int   itemCount;
    private float sizeX, sizeY;

    //-------------------------------------------------------
    // Extract int from string
    private int ExtractInt(string str)
    {
        int ret = -1;
        string n = string.Empty;
        
        foreach (char c in str)
        {
            if (char.IsDigit(c))
              { n += c; }
        }
        
        if (n.Length > 0)
        {
            // All digits in the name are joined, so "a1b2" gives 12. A very long digit run
            // overflows int and makes int.Parse throw.
            ret = int.Parse(n);
        }

        return ret;
    }

    //-------------------------------------------------------
    // Sorting comparing function
    private int SortByName(ScrollerItem a, ScrollerItem b)
    {
        // Orders items by the digits found in their names, so "Item2" comes before "Item10". Never
        // returns 0, so names with equal numbers, or with no digits (both -1), keep no defined
        // order between them.
        return ( ExtractInt(b.gameObject.name) > ExtractInt(a.gameObject.name) ) ? -1 : +1;
    }

    //-------------------------------------------------------
    public void Clear()
    {
        initialized = false;
        items = new List<ScrollerItem>();
        itemCount = 0;
        int count = holder.transform.childCount;
        for (int i = count-1; i >= 0; i--)
        {
            // Destroyed from the last child down so the remaining indices stay valid while
            // children are removed.
            DestroyImmediate(holder.transform.GetChild(i).gameObject);
        }
        holder.transform.DetachChildren();
    }
    public void Init()
    {
        // fill the array of items
        initialized = true;
        theCollider2D = GetComponent<BoxCollider2D>();
        center = new Vector2(transform.position.x, transform.position.y);
        items = new List<ScrollerItem>();
        var childItems = holder.transform.GetComponentsInChildren<ScrollerItem>();
        foreach (var item in childItems)
        {
            item.Init();
            items.Add(item);
        }

        // sort items by name
        items.Sort(SortByName);

        // initialize items local positions
        posX = new List<float>();
        float coordinate = 0;
        itemCount        = items.Count;
        for (int i = 0; i < itemCount; i++)
        {
            // A z of 0.01 keeps items just behind the holder plane.
            items[i].transform.localPosition = new Vector3(coordinate, 0, 0.01f);
            items[i].id = i;
            // posX holds the holder offset that centres item i, which is the negative of the
            // item's local x. With distance 0.5 and widths 1 and 2, item 1 sits at 0 + 0.5 + 0.5 +
            // 1 = 2, so the holder goes to -2.
            posX.Add(-coordinate);
            if (i+1 < itemCount)
                coordinate += distance + (items[i].w*0.5f) + (items[i+1].w*0.5f);
        }
        moving = false;
        moveTo = 0f;
        startSwipeTime = -1;
    }
    
    //-------------------------------------------------------
    // setup to a given id (usage outside of the update)
    public void Setup(int id)
    {
        currentId = id;
        // Setting moveTo as well keeps Update from gliding back to the previous target.
        moveTo = posX[currentId];
        holder.transform.localPosition = new Vector3(posX[currentId], holder.transform.localPosition.y, holder.transform.localPosition.z);
        UpdateScrollerItemsActivation();
    }


    //-------------------------------------------------------
    // moveTo a given id (usage inside of the update)
    public void MoveTo(int id)
    {
        // if it does not exist
        if (id < 0 || id >= itemCount) return;
        
        // target position, reached over time in Update
        moveTo = posX[id];
        moving = true;

        // this does not call HandleMove, so we need to reset the swipe if someone clicks arrows
        if (swipable && isSwiping)
        {
            ResetInputs();
        }
    }


    //-------------------------------------------------------
    // if there are no items we return null
    public ScrollerItem GetCurrentItem()
    {
        // Assumes currentId is in range once there is at least one item.
        return (items.Count == 0) ? null : items[currentId];
    }

    //-------------------------------------------------------
    // get ScrollerItem by id
    public ScrollerItem GetItem(int id)
    {
        // id is not range checked, so an id outside 0..ItemCount-1 throws when items exist.
        return (items.Count == 0) ? null : items[id];
    }

    //-------------------------------------------------------
    // get count (protect setting)
    public int ItemCount { get { return itemCount; } }
    
    
    public bool IsSwiping()
    {
        return swipable && isSwiping;
    }
    
    //-------------------------------------------------------
    // (protect setting) 
    public bool InputEnabled
    {
        get
        {
            return inputEnabled && ScrollersInputEnabled;
        }
        set
        {
            inputEnabled = value;
            if (inputEnabled == false)
            {
                // Turning input off also clears the last velocity, so no flick fires afterwards.
                ResetInputs();
                prevSwipeVel = 0f;
            }
        }
    }

    //-------------------------------------------------------
    // activate all items in the current view only
    private void UpdateScrollerItemsActivation()
    {
        bool visible;
        foreach (var item in items)
        {
            if (item == null) continue;
            
            // An item counts as visible when either its left or its right edge lies inside the
            // collider, so partly visible items stay active.
            visible = theCollider2D.OverlapPoint(new Vector2(item.transform.position.x - item.w*0.5f, item.transform.position.y));
            if (visible == false)
                visible = theCollider2D.OverlapPoint(new Vector2(item.transform.position.x + item.w*0.5f, item.transform.position.y));

            item.Activate(visible);
        }
    }

    //-------------------------------------------------------
    // update the current id
    private void UpdateCurrentId()
    {
        foreach (var item in items)
        {
            // fast distance check
            if ( Mathf.Abs(item.transform.position.x-center.x) < item.w*0.5f + distance*0.5f )
            {
                currentId = item.id;
            }
        }
    }

    //-------------------------------------------------------
    // validates the position of the cursor to see if it is 
    // inside the collider2D bounds
    private bool ValidateSwipePos(Vector3 pos)
    {
        Vector2 p = GameInterface.ConvertScreenPosToUiPos(new Vector2(pos.x, pos.y));
        // sizeX and sizeY are half extents taken in Start, so they are in collider units and
        // ignore scale.
        return (p.x >= transform.position.x - sizeX && p.x <= transform.position.x + sizeX && p.y >= transform.position.y - sizeY && p.y <= transform.position.y + sizeY);
    }

    //-------------------------------------------------------
    private void ResetInputs()
    {
        isSwiping      = false;
        swipeVel       = 0;
        startSwipeTime = -1;
    }


    //-------------------------------------------------------
    // tracks inputs updates with position and velocity
    private Vector2 UpdateInputs()
    {
        Vector2 delta = Vector2.zero;
        swipeVel = 0;

        if ( !isSwiping )
        { 
            // A touch lifted before the swipe started leaves no hold time behind.
            if (Input.touchCount == 0) startSwipeTime = -1f;
            for (int i = 0, count = Input.touchCount; i < count; i++)
            {
                var t = Input.GetTouch(i);

                Vector2 pos = new Vector2(t.position.x, t.position.y);
                if ( ValidateSwipePos(pos) )
                {
                    if (startSwipeTime < 0f)
                    // 1. start swipe: no swipe yet, start counting time
                    {
                        // Touches outside the collider never start the hold timer.
                        startSwipeTime = TimeManager.GetTime;
                        startSwipePos  = pos;
                    }
                    else if ( TimeManager.GetTime - startSwipeTime > timeToStartSwipe || (startSwipeTime > 0f && Mathf.Abs(pos.x - startSwipePos.x) > minDistToStartSwipe) )
                    // 2. during swipe: swipe started for at least X ms or a finger moved a lot
                    {
                        isSwiping     = true;
                        idOnStartSwipe= currentId;
                        
                        fingerId      = t.fingerId;
                        prevSwipePos  = pos;
                    }
                }
            }
        }
        else
        // is swiping, update the swipe
        {
            bool stopSwipe = true;
            for (int i = 0, count = Input.touchCount; i < count; i++)
            {
                var t = Input.GetTouch(i);
                if (t.fingerId != fingerId)
                    continue;

                Vector2 pos = new Vector2(t.position.x, t.position.y);
                // Moving the tracked finger outside the bounds, or lifting it, ends the swipe.
                stopSwipe = !ValidateSwipePos(pos);
                if ( !stopSwipe )
                {
                    delta    = pos - prevSwipePos;
                    prevSwipePos = pos;
                    // Velocity is in screen pixels per second, and this is what swipeVelThreshold
                    // is compared against.
                    swipeVel = delta.x / TimeManager.GetDeltaTime;
                }
            }
            
            // stop swipe the on-release event
            if (stopSwipe)
            {
                ResetInputs();
            }
        }
        return delta;
    }

    //-------------------------------------------------------
    void Awake()
    {
        initialized = false;
    }
    //-------------------------------------------------------
    void Start()
    {
        var ac = GetComponent<BoxCollider2D>();
        // Stored as half sizes for the bounds test in ValidateSwipePos.
        sizeX = ac.size.x * 0.5f;
        sizeY = ac.size.y * 0.5f;
        if (initializeOnStart)
        {
            Init();
            UpdateScrollerItemsActivation();
        }
    }
    
    //-------------------------------------------------------
    void Update()
    {
        if ( initialized == false ) { return; }

        // abort on custom pause
        if (TimeManager.Instance.TimeSource.IsPaused) return;

        // update inputs (scroll position, velocity)
        float posX = holder.transform.localPosition.x;
        // Reads the backing field and the static flag directly rather than going through the
        // InputEnabled property.
        if (swipable && itemCount > 0 && inputEnabled && ScrollersInputEnabled)
        {
            // Converts the pixel delta into holder units, scaled by swipeCoeff.
            Vector2 delta = UpdateInputs() * 0.01f * swipeCoeff;
            
            // apply scrolling (when not auto-scrolling)
            if ( isSwiping && Mathf.Abs(delta.x) > float.Epsilon )
            {
                moveTo += delta.x;
                posX    = moveTo;
                // Dragging takes over from any running glide.
                moving  = false;// this stops the current auto-scroll of the while-not-swiping-but-auto-scrolling game frames
            }

            // inertia with swipe fast
            if ( Mathf.Abs(swipeVel) < float.Epsilon && Mathf.Abs(prevSwipeVel) > swipeVelThreshold && !isSwiping && idOnStartSwipe == currentId  )
            {
                // A positive (rightward) velocity steps to the previous item. The step is clamped
                // to the ends of the list.
                MoveTo( Mathf.Clamp(currentId - (int)Mathf.Sign(prevSwipeVel), 0, itemCount-1) );
            }
            prevSwipeVel = swipeVel;
        }

        //UI animation motion
        posX += (moveTo - posX) * TimeManager.GetDeltaTime * scrollSpeedCoeff;

        // snap ending motion
        if (Mathf.Abs(posX - moveTo) > float.Epsilon && Mathf.Abs(posX - moveTo) < 0.0075f)
        {
            if ( !IsSwiping() )
            {
                posX = moveTo;
                MoveTo(currentId);// here we stop the current smooth fast
                moving = false;
            }
        }
        else if (!IsSwiping() && !moving)
        {
            // Once no drag or glide is running, the holder settles on whichever item is closest to
            // the centre.
            MoveTo(currentId);// here we set the current smooth fast to the final motion
        }

        // update and track position
        holder.transform.localPosition = new Vector3(posX, holder.transform.localPosition.y, holder.transform.localPosition.z);
        
        // update current id
        UpdateScrollerItemsActivation();
        UpdateCurrentId();
    }
}
