/*
 * A confirmation popup for buying one shop item, with an optional quantity picker. Awake decides
 * whether the picker exists by looking for a holder/quantityTxt child, and caches the fields it
 * needs, so it must run before any SetItem call. Each of the four SetItem overloads stores its
 * item, clears the others and calls Init. Init reads the unit price, resets the quantity to 1,
 * works out how many units the player's coins cover, and refreshes the labels and the more/less
 * buttons. Confirm and cancel close the popup through GameInterface, and confirm also hands the
 * item and quantity to the shop page controller.
 */
using UnityEngine;

public class PopupPurchaseConfirm : MonoBehaviour
{
    private GameInterface gameInterface;

    /// <summary>
    /// At most one of these four holds the item being bought. Init and OnConfirmRelease test them
    /// in this same order, so the first non-null one wins.
    /// </summary>
    private Inventory.ShurikenItem shurikenItem;
    private Inventory.ScrollItem scrollItem;
    private Inventory.ElixirItem elixirItem;
    private Inventory.ShurikenCollection shurikenCollectionItem;

    /// <summary>
    /// itemCost is the unit price, cost is the running total (itemCost times quantity), and
    /// maxQuantity is how many units PlayerData.Coins can pay for.
    /// </summary>
    private int itemCost;
    private int quantity;
    private int cost;
    private int maxQuantity;

    private UITextField quantityTextField;
    private UITextField costTextField;
    private UIButton moreButton;
    private UIButton lessButton;
    
    private Animation anim;

    /// <summary>
    /// True when the prefab has a holder/quantityTxt child. It decides which description text is
    /// shown, whether the quantity field and buttons are used, and which GameInterface remove
    /// method closes the popup.
    /// </summary>
    private bool hasQuantity;

    private void LocalizeTexts()
    {
		transform.FindChild("holder/titleTxt").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("purchase_confirm_title");
        if (hasQuantity)
        {
            transform.FindChild ("holder/confirmTxt").gameObject.GetComponent<TextMesh> ().text = Translator.Instance.GetText ("purchase_confirm_descr");
        }
        else
        {
            transform.FindChild ("holder/confirmTxt").gameObject.GetComponent<TextMesh> ().text = Translator.Instance.GetText ("purchase_confirm_single_descr");
        }
        transform.FindChild("holder/forTxt").gameObject.GetComponent<TextMesh> ().text = Translator.Instance.GetText ("for");        
		transform.FindChild("holder/confirmBtn/Txt").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("confirm");
		transform.FindChild("holder/cancelBtn/Txt").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("cancel");
	}

    public void SetItem(Inventory.ShurikenItem _item)
    {
        // Clearing all four first means a reused popup never keeps an item from an earlier SetItem
        // call.
        shurikenItem = null;
        scrollItem = null;
        elixirItem = null;
        shurikenCollectionItem = null;

        shurikenItem = _item;
        Init();
    }

    public void SetItem(Inventory.ScrollItem _item)
    {
        shurikenItem = null;
        scrollItem = null;
        elixirItem = null;
        shurikenCollectionItem = null;

        scrollItem = _item;
        Init();
    }

    public void SetItem(Inventory.ElixirItem _item)
    {
        shurikenItem = null;
        scrollItem = null;
        elixirItem = null;
        shurikenCollectionItem = null;

        elixirItem = _item;
        Init();
    }

    public void SetItem(Inventory.ShurikenCollection _item)
    {
        shurikenItem = null;
        scrollItem = null;
        elixirItem = null;
        shurikenCollectionItem = null;

        shurikenCollectionItem = _item;
        Init();
    }

    private void Init()
    {
        // If no item field is set, itemCost stays 0.
        itemCost = 0;
        if (shurikenItem != null)
        {
            itemCost = shurikenItem.cost;
        }
        else if (scrollItem != null)
        {
            itemCost = scrollItem.cost;
        }
        else if (elixirItem != null)
        {
            itemCost = elixirItem.cost;
        }
        else if (shurikenCollectionItem != null)
        {
            itemCost = shurikenCollectionItem.cost;
        }

        // Quantity and total are reset on every SetItem, so values from the previous item are not
        // kept.
        quantity = 1;
        cost = itemCost;

        // Integer division rounds down. With 250 coins and a unit cost of 40, maxQuantity is 6, so
        // the more button turns off at quantity 6. With fewer coins than one unit, maxQuantity is
        // 0 and more starts disabled.
        maxQuantity = PlayerData.Coins / cost;
        UpdateTotals();
        UpdateQuantityBtnsState();
        LocalizeTexts();
    }

    private void UpdateTotals()
    {
        if (hasQuantity)
        {
            quantityTextField.text = quantity.ToString();
        }
        // Without a quantity picker, " ?" is appended to the cost text.
        costTextField.text = cost.ToString() + (hasQuantity ? string.Empty : " ?");
    }

    private void UpdateQuantityBtnsState()
    {
        if (hasQuantity)
        {
            // Less is disabled at quantity 1, so the total never drops below one unit. More is
            // disabled once quantity reaches maxQuantity.
            lessButton.State = quantity <= 1 ? UIButton.StateType.Disabled : UIButton.StateType.Normal;
            moreButton.State = quantity >= maxQuantity ? UIButton.StateType.Disabled : UIButton.StateType.Normal;
        }
    }

    private void Awake()
    {
        this.shurikenItem = null;
        this.scrollItem = null;
        this.elixirItem = null;
        this.shurikenCollectionItem = null;
        // Only the presence of this child is checked; it sets up every later hasQuantity branch.
        this.hasQuantity = transform.FindChild("holder/quantityTxt") != null;

        this.costTextField = transform.FindChild("holder/costTxt").gameObject.GetComponent<UITextField>();
        if (this.hasQuantity)
        {
            this.quantityTextField = transform.FindChild("holder/quantityTxt").gameObject.GetComponent<UITextField>();
            this.moreButton = transform.FindChild("holder/moreBtn").gameObject.GetComponent<UIButton>();
            this.lessButton = transform.FindChild("holder/lessBtn").gameObject.GetComponent<UIButton>();
        }
        // The holder starts at local position (0, 10, 0) before the enter animation plays.
        transform.FindChild("holder").transform.localPosition = new Vector3(0, 10, 0);
        this.anim = transform.FindChild("holder").gameObject.GetComponent<Animation>();
    }

    private void Start()
    {
        this.gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
    }

    private void OnConfirmRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        if (this.hasQuantity)
        {
            // The popup is removed before the purchase is reported to the shop page controller.
            this.gameInterface.RemovePurchaseConfirmPopup();
        }
        else
        {
            this.gameInterface.RemovePurchaseSingleItemConfirmPopup();
        }
        if (shurikenItem != null)
        {
            gameInterface.GetShopPageController().OnBoughtItem(shurikenItem, quantity);
        }
        else if (scrollItem != null)
        {
            gameInterface.GetShopPageController().OnBoughtItem(scrollItem, quantity);
        }
        else if (elixirItem != null)
        {
            gameInterface.GetShopPageController().OnBoughtItem(elixirItem, quantity);
        }
        else if (shurikenCollectionItem != null)
        {
            // A shuriken collection is reported without a quantity, even though quantity may be
            // above 1.
            gameInterface.GetShopPageController().OnBoughtItem(shurikenCollectionItem);
        }
    }

    private void OnCancelRelease(UIButton button)
    {             
		AudioManager.Instance.PlaySound("Click");
        if (this.hasQuantity)
        {
            this.gameInterface.RemovePurchaseConfirmPopup();
        }
        else
        {
            this.gameInterface.RemovePurchaseSingleItemConfirmPopup();
        }
    }

    private void OnMoreRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        // Quantity and total move together by one unit. This method does no range check; the
        // limits come only from the button states that UpdateQuantityBtnsState sets right after.
        quantity++;
        cost += itemCost;
        UpdateTotals();
        UpdateQuantityBtnsState();
    }

    private void OnLessRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        quantity--;
        cost -= itemCost;
		UpdateTotals();
        UpdateQuantityBtnsState();
    }

    public void PlayEnterAnim()
    {             
        anim.Play ("popupAnim");

		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");        
    }
	
	public void PlayExitAnim()
	{    
		// Unlike Awake, this sets the world position, not the local one, to (0, 10, 0), and it
		// also turns off the background nine-slice.
		transform.FindChild("holder").position = new Vector3(0, 10, 0);
		transform.FindChild("holder/bg").GetComponent<UINineSlice>().enabled = false;		
    }
}
