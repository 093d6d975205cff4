/*
 * Drives one cell of a shop or inventory page. Each Setup overload stores the given item in its
 * matching field and switches the cell's child objects, buttons and price tag for that item kind.
 * Refresh re-runs setup for every stored item according to shopPageController.pageType. Button
 * handlers compare the release position with the position recorded by OnBtnPressed, ignore drags,
 * and pass the stored item to shopPageController.
 */
using UnityEngine;

public class ShopInventoryItem : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Tint for the collection box icon once its collection is completed.
    /// </summary>
    public Color collectionCompletedColor = Color.black;

    /// Controls
    public UIButton equippedBtn;
	public UIButton equipBtn;
	public UIButton buyBtn;
    public UIButton getItBtn;
	public GameObject priceTagGo;
	public UITextField priceTxt;
	public GameObject priceEurosGo;
	public GameObject priceCoinsGo;
	public UITextField freeTxt;
    public GameObject itemSelectionGo;

    public GameObject quantityPanelGo;
    public UITextField quantityPanelAmountTxt;

    public SpriteRenderer itemIco;
    public GameObject shopItemBg;

	public GameObject scrollIcoGo;
    public GameObject elixirIcoGo;
    public GameObject collectionsBoxGo;

    public SpriteRenderer collectionsBoxIco;
    public UIButton showCollectionBtn;

    public GameObject completedGo;

    /// <summary>
    /// These item references are set at runtime and are not serialized by Unity; shopPageController
    /// must be assigned before Refresh or any button handler runs.
    /// </summary>
    [System.NonSerialized]
    public ShopPageController shopPageController;
    [System.NonSerialized]
    public Inventory.ScrollItem scrollItem;
    [System.NonSerialized]
    public Inventory.ShurikenItem shurikenItem;
    [System.NonSerialized]
    public Inventory.ElixirItem elixirItem;
    [System.NonSerialized]
    public Inventory.CoinPackItem coinPackItem;
    [System.NonSerialized]
    public Inventory.ShurikenCollection shurikenCollectionItem;

    /// <summary>
    /// Press position recorded by OnBtnPressed and used by every release handler to tell a tap from
    /// a drag.
    /// </summary>
    private Vector2 tapStartInputPos;

    #endregion

	#region MonoBehaviour functions
    /// <summary>
    /// Clears all item references so Refresh and the handlers only see items set by later Setup
    /// calls.
    /// </summary>
    private void Awake()
    {
        scrollItem = null;
        shurikenItem = null;
        elixirItem = null;
        coinPackItem = null;
        shurikenCollectionItem = null;

        // Init button text
        (buyBtn.transform.FindChild("disabled/Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("get_it");
        (buyBtn.transform.FindChild("normal/Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("get_it");
        (buyBtn.transform.FindChild("over/Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("get_it");
        (equippedBtn.transform.FindChild("Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("equipped");
        (equipBtn.transform.FindChild("Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("equip");
        (getItBtn.transform.FindChild("disabled/Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("get_it");
        (getItBtn.transform.FindChild("normal/Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("get_it");
        (getItBtn.transform.FindChild("over/Txt")).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("get_it");

        // Init price text
        freeTxt.text = Translator.Instance.GetText("free");
    }
    #endregion

    #region Init methods
    /// <summary>
    /// Shop pages re-apply scroll, collection, elixir and coin pack items; inventory pages re-apply
    /// scroll, shuriken and collection items. When several fields are set, the last setup call
    /// decides what the cell shows.
    /// </summary>
    public void Refresh()
	{
        if (shopPageController.pageType == ShopPageController.PageType.SHOP)
        {
            if (scrollItem != null)
                SetupShopItem(scrollItem);
        
            if (shurikenCollectionItem != null)
                SetupShopItem(shurikenCollectionItem);
            
            if (elixirItem != null)
                SetupShopItem(elixirItem);
        
            if (coinPackItem != null)
                SetupShopItem(coinPackItem);
        }
        else
        {
            if (scrollItem != null)
                SetupInventoryItem(scrollItem);
            
            if (shurikenItem != null)
                SetupInventoryItem(shurikenItem);

            if (shurikenCollectionItem != null)
                SetupInventoryItem(shurikenCollectionItem);
        }
	}
    
    /// <summary>
    /// The buy button is disabled only when a coin price exceeds PlayerData.Coins: a cost of 150
    /// with 100 coins disables it, while euro prices never do.
    /// </summary>
    public void SetupShopItem(Inventory.ScrollItem _item)
    {
        scrollItem = _item;

        scrollIcoGo.SetActive(true);
        elixirIcoGo.SetActive(false);
        collectionsBoxGo.SetActive(false);
        shopItemBg.SetActive(false);
        completedGo.SetActive(false);

        buyBtn.gameObject.SetActive(true);
        UIButton.StateType buyBtnState = UIButton.StateType.Normal;
        if (_item.currencyType == CURRENCY_TYPE.COINS && _item.cost > PlayerData.Coins)
            buyBtnState = UIButton.StateType.Disabled;
        buyBtn.State = buyBtnState;
        equippedBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(false);
        itemSelectionGo.SetActive(false);
        
        priceTagGo.SetActive(true);
        // A cost of 0 or less shows the free label and hides the number and both currency icons.
        freeTxt.gameObject.SetActive(_item.cost <= 0);
        priceTxt.gameObject.SetActive(_item.cost > 0);
        priceTxt.text = _item.cost.ToString();
        priceEurosGo.SetActive(_item.currencyType == CURRENCY_TYPE.EURO && _item.cost > 0);
        priceCoinsGo.SetActive(_item.currencyType == CURRENCY_TYPE.COINS && _item.cost > 0);
        
        itemIco.gameObject.SetActive(true);
        itemIco.sprite = _item.icoSprite;
    }

    /// <summary>
    /// Swaps the box for the bought shuriken's icon and hides every control. The stored item fields
    /// stay unchanged, so a later Refresh redraws the box.
    /// </summary>
    public void ShowShurikenCollectionItemBought(Inventory.SHURIKEN_ID shurikenId)
    {
        scrollIcoGo.SetActive(false);
        elixirIcoGo.SetActive(false);
        collectionsBoxGo.SetActive(false);
        
        showCollectionBtn.State = UIButton.StateType.Disabled;

        shopItemBg.SetActive(true);
        completedGo.SetActive(false);
        
        buyBtn.gameObject.SetActive(false);
        equippedBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(false);
        itemSelectionGo.SetActive(false);

        priceTagGo.SetActive(false);

        itemIco.gameObject.SetActive(true);
        itemIco.sprite = InventoryManager.Instance.ShurikenItemDictionary[shurikenId].icoSprite;

        AudioManager.Instance.PlaySound("CollectionBoxOpen");
    }

    /// <summary>
    /// A completed collection shows completedGo and its tint, and hides the price tag and both
    /// purchase buttons.
    /// </summary>
    public void SetupShopItem(Inventory.ShurikenCollection _item)
    {
        shurikenCollectionItem = _item;
        
        scrollIcoGo.SetActive(false);
        elixirIcoGo.SetActive(false);
        collectionsBoxGo.SetActive(true);

        // In the shop the box cannot be opened; only the inventory setup enables this button.
        showCollectionBtn.State = UIButton.StateType.Disabled;
        collectionsBoxIco.sprite = _item.icoSprite;
        collectionsBoxIco.color = shurikenCollectionItem.IsCompleted() ? collectionCompletedColor : Color.white;

        shopItemBg.SetActive(false);
        completedGo.SetActive(_item.IsCompleted());

        // The SOCIAL family shows the get-it button instead of buy; all other families use buy.
        buyBtn.gameObject.SetActive(!shurikenCollectionItem.IsCompleted() && _item.id != Inventory.SHURIKEN_FAMILY.SOCIAL);
        UIButton.StateType buyBtnState = UIButton.StateType.Normal;
        if (_item.currencyType == CURRENCY_TYPE.COINS && _item.cost > PlayerData.Coins)
            buyBtnState = UIButton.StateType.Disabled;
        buyBtn.State = buyBtnState;
        equippedBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        getItBtn.gameObject.SetActive(!shurikenCollectionItem.IsCompleted() && _item.id == Inventory.SHURIKEN_FAMILY.SOCIAL);
        quantityPanelGo.SetActive(false);
        itemSelectionGo.SetActive(false);
        
        priceTagGo.SetActive(!shurikenCollectionItem.IsCompleted());
        freeTxt.gameObject.SetActive(_item.cost <= 0);
        priceTxt.gameObject.SetActive(_item.cost > 0);
        priceTxt.text = _item.cost.ToString();
        priceEurosGo.SetActive(_item.currencyType == CURRENCY_TYPE.EURO && _item.cost > 0);
        priceCoinsGo.SetActive(_item.currencyType == CURRENCY_TYPE.COINS && _item.cost > 0);
        
        itemIco.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Unlike the scroll and collection setups, the currency icons here depend only on
    /// currencyType, not on whether the cost is above zero.
    /// </summary>
    public void SetupShopItem(Inventory.ElixirItem _item)
    {
        elixirItem = _item;

        scrollIcoGo.SetActive(false);
        elixirIcoGo.SetActive(true);
        collectionsBoxGo.SetActive(false);
        shopItemBg.SetActive(true);
        completedGo.SetActive(false);

        buyBtn.gameObject.SetActive(true);
        UIButton.StateType buyBtnState = UIButton.StateType.Normal;
        if (_item.currencyType == CURRENCY_TYPE.COINS && _item.cost > PlayerData.Coins)
            buyBtnState = UIButton.StateType.Disabled;
        buyBtn.State = buyBtnState;
        
        equippedBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(false);
        itemSelectionGo.SetActive(false);

        priceTagGo.SetActive(true);
        freeTxt.gameObject.SetActive(_item.cost <= 0);
        priceTxt.gameObject.SetActive(_item.cost > 0);
        priceTxt.text = _item.cost.ToString();
        priceEurosGo.SetActive(_item.currencyType == CURRENCY_TYPE.EURO);
        priceCoinsGo.SetActive(_item.currencyType == CURRENCY_TYPE.COINS);

        itemIco.gameObject.SetActive(false);
    }

    /// <summary>
    /// Coin packs follow the same layout as elixirs, but show the pack's own sprite instead of the
    /// elixir icon.
    /// </summary>
    public void SetupShopItem(Inventory.CoinPackItem _item)
    {
        coinPackItem = _item;

        scrollIcoGo.SetActive(false);
        elixirIcoGo.SetActive(false);
        collectionsBoxGo.SetActive(false);
        shopItemBg.SetActive(true);
        completedGo.SetActive(false);

        buyBtn.gameObject.SetActive(true);
        UIButton.StateType buyBtnState = UIButton.StateType.Normal;
        if (_item.currencyType == CURRENCY_TYPE.COINS && _item.cost > PlayerData.Coins)
            buyBtnState = UIButton.StateType.Disabled;
        buyBtn.State = buyBtnState;

        equippedBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(false);
        itemSelectionGo.SetActive(false);

        priceTagGo.SetActive(true);
        freeTxt.gameObject.SetActive(_item.cost <= 0);
        priceTxt.gameObject.SetActive(_item.cost > 0);
        priceTxt.text = _item.cost.ToString();
        priceEurosGo.SetActive(_item.currencyType == CURRENCY_TYPE.EURO);
        priceCoinsGo.SetActive(_item.currencyType == CURRENCY_TYPE.COINS);

        itemIco.gameObject.SetActive(true);
        itemIco.sprite = _item.icoSprite;
    }

    /// <summary>
    /// For an owned scroll, exactly one of equip or equipped is shown, along with the quantity; an
    /// unowned scroll shows neither and no quantity.
    /// </summary>
    public void SetupInventoryItem(Inventory.ScrollItem _item)
    {
        scrollItem = _item;
        
        scrollIcoGo.SetActive(true);
        elixirIcoGo.SetActive(false);
        shopItemBg.SetActive(false);
        collectionsBoxGo.SetActive(false);
        completedGo.SetActive(false);
        
        buyBtn.gameObject.SetActive(false);
        equippedBtn.gameObject.SetActive(_item.owned && _item.equipped);
        equipBtn.gameObject.SetActive(_item.owned && !_item.equipped);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(_item.owned);
        quantityPanelAmountTxt.text = _item.quantity.ToString();
        itemSelectionGo.SetActive(_item.owned && _item.equipped);
        priceTagGo.SetActive(false);

        itemIco.gameObject.SetActive(true);
        itemIco.sprite = _item.icoSprite;
    }

    /// <summary>
    /// Like the scroll layout, but with the shop background and with the quantity panel kept
    /// hidden.
    /// </summary>
    public void SetupInventoryItem(Inventory.ShurikenItem _item)
    {
        shurikenItem = _item;

        scrollIcoGo.SetActive(false);
        elixirIcoGo.SetActive(false);
        shopItemBg.SetActive(true);
        collectionsBoxGo.SetActive(false);
        completedGo.SetActive(false);
        
        buyBtn.gameObject.SetActive(false);
        equippedBtn.gameObject.SetActive(_item.owned && _item.equipped);
        equipBtn.gameObject.SetActive(_item.owned && !_item.equipped);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(false);
        quantityPanelAmountTxt.text = _item.quantity.ToString();
        itemSelectionGo.SetActive(_item.owned && _item.equipped);
        priceTagGo.SetActive(false);
        
        itemIco.gameObject.SetActive(true);
        itemIco.sprite = _item.icoSprite;
    }
    
    /// <summary>
    /// Inventory collections show the box, tinted when completed, with the show-collection button
    /// enabled, and have no price or purchase controls.
    /// </summary>
    public void SetupInventoryItem(Inventory.ShurikenCollection _item)
    {
        shurikenCollectionItem = _item;
        
        scrollIcoGo.SetActive(false);
        elixirIcoGo.SetActive(false);
        shopItemBg.SetActive(true);
        collectionsBoxGo.SetActive(true);
        collectionsBoxIco.sprite = _item.icoSprite;
        collectionsBoxIco.color = _item.IsCompleted() ? collectionCompletedColor : Color.white;
        showCollectionBtn.State = UIButton.StateType.Normal;

        completedGo.SetActive(false);
        
        buyBtn.gameObject.SetActive(false);
        equippedBtn.gameObject.SetActive(false);
        equipBtn.gameObject.SetActive(false);
        getItBtn.gameObject.SetActive(false);
        quantityPanelGo.SetActive(false);
        itemSelectionGo.SetActive(false);
        priceTagGo.SetActive(false);

        itemIco.gameObject.SetActive(false);
    }
    #endregion

    #region Event Handlers

    private void OnShowCollectionRelease(UIButton button)
    {
        // A release more than 50 × screenScaleX from the press point counts as a drag and is
        // ignored; with screenScaleX at 2 the limit is 100.
        if ((tapStartInputPos - button.PressedPos).magnitude > 50 * GameInterface.screenScaleX)
            return;
        
        AudioManager.Instance.PlaySound("Click");

        if (shurikenCollectionItem != null)
            shopPageController.OnShowCollectionRelease(shurikenCollectionItem);
    }

    /// <summary>
    /// When several items are stored, they are checked in the order collection, scroll, elixir,
    /// coin pack, and the first non-null one is bought.
    /// </summary>
    private void OnBuyRelease(UIButton button)
	{
        if ((tapStartInputPos - button.PressedPos).magnitude > 50 * GameInterface.screenScaleX)
            return;

        AudioManager.Instance.PlaySound("Click");

        if (shurikenCollectionItem != null)
            shopPageController.OnBuyRelease(shurikenCollectionItem);
        else if (scrollItem != null)
			shopPageController.OnBuyRelease(scrollItem);
        else if (elixirItem != null)
            shopPageController.OnBuyRelease(elixirItem);
        else if (coinPackItem != null)
            shopPageController.OnBuyRelease(coinPackItem);
	}
	
	/// <summary>
	/// A shuriken takes priority over a scroll. The selection highlight turns on locally right
	/// away, even if neither reference is set.
	/// </summary>
	private void OnEquipRelease(UIButton button)
	{
        if ((tapStartInputPos - button.PressedPos).magnitude > 50 * GameInterface.screenScaleX)
            return;

        AudioManager.Instance.PlaySound("Click");

		if (shurikenItem != null)
			shopPageController.OnEquipRelease(shurikenItem);
		else if (scrollItem != null)
			shopPageController.OnEquipRelease(scrollItem);
		itemSelectionGo.SetActive(true);
	}

    private void OnGetItRelease(UIButton button)
    {
        if ((tapStartInputPos - button.PressedPos).magnitude > 50 * GameInterface.screenScaleX)
            return;

        AudioManager.Instance.PlaySound("Click");
        // The get-it button only appears for the SOCIAL collection, so this request is tied to
        // that family.
        shopPageController.OnGetGooglePlusShurikenRequest();
    }

    /// <summary>
    /// Every release handler reads tapStartInputPos, so this must be wired to each button's press
    /// event.
    /// </summary>
    private void OnBtnPressed(UIButton button)
    {
        tapStartInputPos = button.PressedPos;
    }
    #endregion
}
