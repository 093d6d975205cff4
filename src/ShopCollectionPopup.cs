/*
 * Shows a five-slot popup for one shuriken collection and optionally stages the reveal of a newly
 * obtained item. SetupCollection fills the slots from InventoryManager data and resets the
 * sequence flags. PlayEnterAnim then schedules the entrance, and Update advances frame by frame:
 * it waits out the delay, plays popupAnim, replays the new item's slot animation and marks it
 * selected. If that item completes the collection, Update shows a flyer after a short pause and
 * lowers the music until the flyer is gone. Equipping by tapping slots only works while no new
 * item is being revealed, and exit is refused while any stage is still running.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopCollectionPopup : MonoBehaviour
{
	#region Variables

    /// <summary>
    /// Tint for the background copy of each slot icon; since the foreground icon is hidden for
    /// unowned items, those slots show only this tinted copy.
    /// </summary>
    public Color icoBgColor = Color.black;

	// Description
    public UITextField titleTextField;
	/// <summary>
	/// These four lists are parallel and indexed 0 to 4 like collection.shurikenCategories, so each
	/// needs at least five entries.
	/// </summary>
	public List<SpriteRenderer> itemIcoList;
	public List<SpriteRenderer> itemIcoBgList;
	public List<SpriteRenderer> itemIcoSelectedList;
	public List<GameObject> itemGoList;
    public UIButton shareButton;

    private GameInterface gameInterface;
    private GameManager gameManager;

	private Animation anim;

	/// Collection state
	private Inventory.SHURIKEN_FAMILY shurikenFamily;
	/// <summary>
	/// The item being revealed, or NONE when the popup is only browsed; NONE is also what allows
	/// EquipMe to act.
	/// </summary>
	private Inventory.SHURIKEN_ID shurikenId;
	/// <summary>
	/// True from the moment popupAnim starts until it reaches its end.
	/// </summary>
	private bool enteringAnim;
	/// <summary>
	/// Absolute TimeManager time at which the entrance starts; any negative value means no entrance
	/// is pending.
	/// </summary>
	private float enterAnimTimer = -1;
	private bool showNewItem;
    private bool showCollectionCompletedFx;
    /// <summary>
    /// Time at which the finished reveal was first seen; -1 means not recorded yet.
    /// </summary>
    private float showCollectionCompletedFxTime = -1f;
    private Animation newItemAnim;

    /// <summary>
    /// Set when the completion flyer is created and cleared once that flyer object is gone, which
    /// restores the music volume.
    /// </summary>
    private bool waitCollectionCompletedFxEnd;
    private GameObject CollectionCompletedFlyer;

    /// <summary>
    /// Lets sharing happen once per PlayEnterAnim call.
    /// </summary>
    private bool shared = false;

    #endregion

    #region MonoBehaviour functions

	/// <summary>
	/// The child paths must exist under this object, or FindChild yields null and the gameObject
	/// access fails.
	/// </summary>
	private void LocalizeTexts()
	{
		GameObject exitBtn = (transform.FindChild("holder/ExitBtn/Txt")).gameObject;
		exitBtn.GetComponent<UITextField>().text = Translator.Instance.GetText("exit");

        GameObject shareBtn = (transform.FindChild("holder/ShareBtn/Txt")).gameObject;
        shareBtn.GetComponent<UITextField>().text = Translator.Instance.GetText("share");

	}

    private void Awake()
    {
        // Places the holder at y = 10 before any animation plays and caches its Animation for
        // Update.
        transform.FindChild("holder").transform.localPosition = new Vector3(0, 10, 0);

        anim = transform.FindChild("holder").gameObject.GetComponent<Animation>();
    }
    
	// Use this for initialization
	void Start ()
	{
		// Requires objects tagged "interface" and "gameManagers" in the scene when Start runs.
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();

		LocalizeTexts();
	}

    #endregion

    #region Event Handlers

	/// <summary>
	/// Equips the item behind a tapped slot. The slot button's parent name picks the index: for
	/// example, "Item3" maps to shurikenCategories[2].
	/// </summary>
	private void EquipMe(UIButton button)
	{
		if (enteringAnim)
			return;
		
		// Only in browse mode; during a reveal, tapping slots does nothing.
		if (shurikenId != Inventory.SHURIKEN_ID.NONE)
            return;

        Inventory.ShurikenCollection collection = InventoryManager.Instance.ShurikenCollectionsDictionary[shurikenFamily];
        Inventory.SHURIKEN_ID item = Inventory.SHURIKEN_ID.NONE;
        string buttonName = button.transform.parent.gameObject.name;
        switch (buttonName)
        {
            case "Item1":
                item = collection.shurikenCategories[0];
                break;

            case "Item2":
                item = collection.shurikenCategories[1];
                break;

            case "Item3":
                item = collection.shurikenCategories[2];
                break;

            case "Item4":
                item = collection.shurikenCategories[3];
                break;

            case "Item5":
                item = collection.shurikenCategories[4];
                break;
        }

        // A parent name outside Item1 to Item5 leaves item as NONE and ends here.
        if (item == Inventory.SHURIKEN_ID.NONE)
            return;
		
		Inventory.ShurikenItem shurikenItem = InventoryManager.Instance.ShurikenItemDictionary[item];
		if (!shurikenItem.owned)
			return;
		
		if (shurikenItem.equipped)
			return;
		
		AudioManager.Instance.PlaySoundDuringPause("Click");
		
        // Owned shurikens get equipped set to whether they match the chosen id, so the chosen one
        // is equipped and other owned ones are unequipped; unowned items are not touched.
        for (int i = 0, n = InventoryManager.Instance.ShurikenItems.Count; i < n; ++i)
        {
            if (InventoryManager.Instance.ShurikenItems[i].owned)
            {
                InventoryManager.Instance.ShurikenItems[i].equipped = InventoryManager.Instance.ShurikenItems[i].shurikenId == item;
            }
        }
		
        // Moves the selection marker to the tapped slot and clears the other four.
        for (int i = 0; i < 5; ++i)
        {
            itemIcoSelectedList[i].enabled = buttonName.Equals("Item" + (i + 1).ToString());
        }
	}
	
    private void OnExitRelease(UIButton button)
    {
        // Exit waits until the entrance, the reveal, the completion pause and the flyer have all
        // finished.
        if (enteringAnim || showNewItem || showCollectionCompletedFx || waitCollectionCompletedFxEnd)
            return;

        AudioManager.Instance.PlaySoundDuringPause("Click");

        gameInterface.RemoveCollectionPopup();

        showCollectionCompletedFx = false;
    }

    private void OnShareRelease(UIButton button)
    {
        // Repeated taps are ignored until PlayEnterAnim resets the flag.
        if (shared)
        {
            return;
        }
        shared = true;


        AudioManager.Instance.PlaySoundDuringPause("Click");

        Inventory.ShurikenCollection collection = InventoryManager.Instance.ShurikenCollectionsDictionary[shurikenFamily];
        // The text key is built from the lowercased collection name, so a collection named "Fire"
        // uses "share_collection_fire".
        gameManager.ShareScreenshot(Translator.Instance.GetText("share_collection_title"), Translator.Instance.GetText("share_collection_" + collection.name.ToLower()));


    }
    #endregion

    #region Init methods
    /// <summary>
    /// Must run before PlayEnterAnim, because Update reads shurikenFamily and shurikenId once the
    /// entrance finishes.
    /// </summary>
    public void SetupCollection(Inventory.SHURIKEN_FAMILY _shurikenFamily, Inventory.SHURIKEN_ID _shurikenId)
	{
		shurikenFamily = _shurikenFamily;
		shurikenId = _shurikenId;

		Inventory.ShurikenCollection collection = InventoryManager.Instance.ShurikenCollectionsDictionary[shurikenFamily];
        titleTextField.text = collection.name;
		
        for (int i = 0; i < 5; ++i)
		{
            Inventory.ShurikenItem shurikenItem = InventoryManager.Instance.ShurikenItemDictionary[collection.shurikenCategories[i]];
            itemIcoList[i].sprite = shurikenItem.icoSprite;
            itemIcoList[i].color = Color.white;
            itemIcoBgList[i].sprite = shurikenItem.icoSprite;
            itemIcoBgList[i].color = icoBgColor;
			// In browse mode the equipped item's marker shows at once; in reveal mode markers stay
			// off and Update turns on the new item's marker later.
			itemIcoSelectedList[i].enabled = (shurikenId == Inventory.SHURIKEN_ID.NONE) && shurikenItem.owned && shurikenItem.equipped;
            Animation anim = itemGoList[i].GetComponent<Animation>();
            // Playing and then setting normalizedTime to 1 snaps every slot to the final pose of
            // its animation.
            anim.Play("ShurikenCollectionItemAnim");
            anim["ShurikenCollectionItemAnim"].normalizedTime = 1f;
            // The new item's icon stays hidden so its reveal can turn it on.
            itemIcoList[i].enabled = shurikenItem.owned && shurikenItem.shurikenId != shurikenId;
		}
		
		enteringAnim = false;
		newItemAnim = null;
		showCollectionCompletedFx = false;
        waitCollectionCompletedFxEnd = false;
        showCollectionCompletedFxTime = -1f;
		showNewItem = shurikenId != Inventory.SHURIKEN_ID.NONE;
	}

	/// <summary>
	/// For example, with delay 0.5 at time 10 the entrance starts on the first frame at or after
	/// 10.5; the black backdrop stays hidden until then.
	/// </summary>
	public void PlayEnterAnim(float delay)
	{
        shared = false;
		enterAnimTimer = TimeManager.GetTime + delay;
        transform.FindChild("bgBlack").gameObject.GetComponent<SpriteRenderer>().enabled = false;

        // The share button only appears when LoginManager reports a connected player.
        shareButton.gameObject.SetActive(LoginManager.instance.IsPlayerConnected);
	}

	#endregion

	#region Interface FSM update
	void Update ()
	{
        // Fires once per scheduled entrance, because the timer is set back to -1.
        if (enterAnimTimer >= 0 && TimeManager.GetTime >= enterAnimTimer)
        {
            transform.FindChild("bgBlack").gameObject.GetComponent<SpriteRenderer>().enabled = true;
            anim.Play("popupAnim");
            AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
            AudioManager.Instance.PlaySoundDuringPause("PopUp");
            enteringAnim = true;

            enterAnimTimer = -1;
        }

        if (enteringAnim)
        {
            // The reveal only starts after the popup animation has fully played.
            if (anim["popupAnim"].normalizedTime >= 1f)
            {
                enteringAnim = false;

                if (showNewItem)
                {
                    Inventory.ShurikenCollection collection = InventoryManager.Instance.ShurikenCollectionsDictionary[shurikenFamily];
                    for (int i = 0; i < 5; ++i)
                    {
                        if (collection.shurikenCategories[i] == shurikenId)
                        {
                            Animation anim = itemGoList[i].GetComponent<Animation>();
                            // Rewinds to frame zero and samples it so the slot shows its first
                            // pose at once, then plays it at 1.5 times the normal speed.
                            anim["ShurikenCollectionItemAnim"].normalizedTime = 0f;
                            anim["ShurikenCollectionItemAnim"].speed = 1.5f;
                            anim.Sample();
                            anim.Play("ShurikenCollectionItemAnim");
                            AudioManager.Instance.PlaySound("Whoosh3");
                            itemIcoList[i].enabled = true;
                            // Completion is checked at reveal time, after the new item is already
                            // counted as owned.
                            showCollectionCompletedFx = collection.IsCompleted();
                            newItemAnim = anim;
                        }       
                    }
                }
            }
        }
        else
        {
            if (showNewItem && newItemAnim != null)
            {
                // Once the reveal animation finishes, the selection marker appears on the new
                // slot.
                if ((newItemAnim)["ShurikenCollectionItemAnim"].normalizedTime >= 1f)
                {
                    showNewItem = false;
                    Inventory.ShurikenCollection collection = InventoryManager.Instance.ShurikenCollectionsDictionary[shurikenFamily];
                    for (int i = 0; i < 5; ++i)
                    {
                        if (collection.shurikenCategories[i] == shurikenId)
                        {
                             itemIcoSelectedList[i].enabled = true;
                        }
                    }
                    AudioManager.Instance.PlaySound("WoodImpact");
                }
            }
        }

        // newItemAnim is only assigned during a reveal, so the completion effect can only follow a
        // reveal.
        if (showCollectionCompletedFx && newItemAnim["ShurikenCollectionItemAnim"].normalizedTime >= 1f)
        {           
            // The first qualifying frame records the time; the flyer appears more than 0.9 s
            // later. For example, recorded at 20.0, it appears on the first frame after 20.9.
            if (showCollectionCompletedFxTime < 0)
            {
                showCollectionCompletedFxTime = TimeManager.GetTime;
            }
            else
            {
                if (TimeManager.GetTime - showCollectionCompletedFxTime > 0.9f)
                {
                    showCollectionCompletedFx = false;

                    CollectionCompletedFlyer = gameInterface.AddFlyer("UI/Flyer/CollectionCompletedFlyer", Vector3.zero, 5);
                    CollectionCompletedFlyer.transform.FindChild("CollectionCompleteTEXT").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("collection_completed");
                    // Music drops to 0.35 while the flyer is shown.
                    AudioManager.Instance.SetMusicVolumeTo(0.35f);

                    waitCollectionCompletedFxEnd = true;
                }
            }
        }
        
        // A destroyed Unity object compares equal to null, which is how the end of the flyer is
        // detected.
        if (waitCollectionCompletedFxEnd && CollectionCompletedFlyer == null)
        {
            waitCollectionCompletedFxEnd = false;
            AudioManager.Instance.SetMusicVolumeTo(1f);
        }
	}
    #endregion
}
