/*
 * Runs a shop and inventory screen that shows one category of items in a horizontal scroller, plus
 * the player's coins, lives and life-recharge timer. Awake caches child objects and Update runs
 * SetupPage on its first frame. PlayEnterAnim and the category button handlers fill the scroller
 * with one prefab per item. A category change first closes the doors, and Update refills and
 * reopens them once the close clip ends. Each frame, Update also redraws the arrows, the timer and
 * the selected item's name and description, using currentItem to spot a change of selection. The
 * buy and equip callbacks change InventoryManager and PlayerData, refresh the item views and the
 * nav bar, and save both locally and through the saved-game manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopPageController : MonoBehaviour 
{
	public UITextField coinsTextField;
	/// <summary>
	/// Turns to the over-max color whenever Lifes is greater than MAX_LIFES, here and in every
	/// method that rewrites it.
	/// </summary>
	public UITextField lifesTextField;
	/// <summary>
	/// Shown only while PlayerData.LifeRechargeTime is above zero. Update moves both it and
	/// lifesTextField vertically depending on whether it is visible.
	/// </summary>
	public UITextField lifeTimeTextField;
	
	/// <summary>
	/// Update shows or hides both arrows every frame from the scroller's current index and item
	/// count.
	/// </summary>
	public UIButton arrowLeftBtn;
	public UIButton arrowRightBtn;
	
	/// <summary>
	/// The holder's children are the item prefabs in creation order. Several buy and equip methods
	/// use a child's index as the matching position in an inventory list.
	/// </summary>
	public Scroller scroller;
	
	private GameManager gameManager;
	private GameInterface interfaces;
	/// <summary>
	/// False after Awake. The first Update calls SetupPage, which sets it true. Category handlers
	/// call SetupPage directly, so signs and buttons change at once.
	/// </summary>
	private bool setupped;

	private GameObject headerShopGo;
	private GameObject headerInventoryGo;
	
	private UIButton inventoryBtn;
	
	private GameObject signShopGo;
	private GameObject signInventoryGo;
	
	private GameObject signShurikensGo;
	private GameObject signScrollsGo;
	private GameObject signElixirGo;
	private GameObject signCurrencyGo;
	private GameObject signShurikenCollectionsGo;

	private UIButton shurikenCollectionsShopBtn;
	private UIButton scrollsShopBtn;
	private UIButton elixirsShopBtn;
	private UIButton currencyShopBtn;
	
	private UIButton shurikensInventoryBtn;
	private UIButton scrollsInventoryBtn;
	private UIButton shurikenCollectionsInventoryBtn;
	
	/// <summary>
	/// -1 means no selection text should be written. FillScroller sets it to 1000 so that it
	/// differs from the scroller's index and Update rewrites the name and description on the next
	/// frame. Update then stores the shown index here.
	/// </summary>
	private int currentItem = -1;

	public UnityEngine.GameObject shopItemPrefab;
	public UnityEngine.GameObject buyCollectionItemFxPrefab;

	/// <summary>
	/// Activated only when the inventory scrolls page has no owned scrolls. Awake and each
	/// FillScroller start it hidden.
	/// </summary>
	public UnityEngine.GameObject NoScrollLeftGo;

	private UITextField shopItemDescrTxt;
	private UITextField shopItemNameTxt;

	public Animation coinIcoAnim;
	public Animation lifesIcoAnim;

	private GameObject inventoryDescrBg;
	private Animation doorsAnim;
	/// <summary>
	/// True from a category button press until the close-doors clip reaches its end. While true,
	/// Update skips the text refresh, then refills the scroller and opens the doors.
	/// </summary>
	private bool doorsClosing;
	
	/// <summary>
	/// Together with pageCategory, this selects which list FillScroller shows. Both are saved
	/// through SaveShopPagePlayerPrefs when the player leaves or switches page type.
	/// </summary>
	public PageType pageType;
	public PageCategory pageCategory;
	
	public GameObject coinSpentFxPrefab;
	
	/// <summary>
	/// In FillScroller the shop page handles SHURIKENS_COLLECTIONS, SCROLLS, ELIXIRS and CURRENCY.
	/// The inventory page handles SHURIKENS, SCROLLS and SHURIKENS_COLLECTIONS. Any other pairing
	/// leaves the scroller empty.
	/// </summary>
	public enum PageCategory 
	{
		SHURIKENS = 0,
		SCROLLS,
		ELIXIRS,
		CURRENCY,
		SHURIKENS_COLLECTIONS
	}
	
	public enum PageType 
	{
		SHOP = 0,
		INVENTORY
	}
	
	/// <summary>
	/// Caches every child it needs by fixed hierarchy path and tag. A renamed child or a missing
	/// tagged object gives a null result and an exception here. Every other method assumes these
	/// fields are set.
	/// </summary>
	void  Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
	inventoryBtn = transform.FindChild("ShopHolder/InventoryBtn").GetComponent<UIButton>();
	
	signShopGo = transform.FindChild("SignLeft/UI_ShopSignShop").gameObject;
	signInventoryGo = transform.FindChild("SignLeft/UI_ShopSignInventory").gameObject;
	
	signShurikensGo = transform.FindChild("SignRight/UI_ShopSignShurikens").gameObject;
	signScrollsGo = transform.FindChild("SignRight/UI_ShopSignScrolls").gameObject;
	signElixirGo = transform.FindChild("SignRight/UI_ShopSignElixir").gameObject;
	signCurrencyGo = transform.FindChild("SignRight/UI_ShopSignCurrency").gameObject;
	signShurikenCollectionsGo = transform.FindChild("SignRight/UI_ShopSignCollections").gameObject;
	
	headerShopGo = transform.FindChild("ShopHolder").gameObject;
	headerInventoryGo = transform.FindChild("InventoryHolder").gameObject;
				
	shurikenCollectionsShopBtn = headerShopGo.transform.FindChild("CollectionsBtn").GetComponent<UIButton>();
	scrollsShopBtn = headerShopGo.transform.FindChild("ScrollsBtn").GetComponent<UIButton>();
	elixirsShopBtn = headerShopGo.transform.FindChild("ElixirBtn").GetComponent<UIButton>();
	currencyShopBtn = headerShopGo.transform.FindChild("CurrencyBtn").GetComponent<UIButton>();

	shurikensInventoryBtn = headerInventoryGo.transform.FindChild("WeaponsBtn").GetComponent<UIButton>();
	scrollsInventoryBtn = headerInventoryGo.transform.FindChild("ScrollsBtn").GetComponent<UIButton>();
	shurikenCollectionsInventoryBtn = headerInventoryGo.transform.FindChild("CollectionsBtn").GetComponent<UIButton>();

	inventoryDescrBg =  headerInventoryGo.transform.FindChild("UI_ShopDescription").gameObject; 

	shopItemDescrTxt = transform.FindChild("ItemDescriptionTxt").GetComponent<UITextField>();
	shopItemNameTxt = transform.FindChild("ItemNameTxt").GetComponent<UITextField>();
		
		doorsAnim = transform.FindChild ("DoorsRoot").GetComponent<Animation>();
		doorsClosing = false;
		
		// Kept hidden until FillScroller finds an empty owned-scrolls list.
		NoScrollLeftGo.SetActive(false);
		
		setupped = false;
	}
	
	/// <summary>
	/// The left sign shows the page type. Each of the five categories maps to exactly one right
	/// sign, so one right sign is active at a time.
	/// </summary>
	void  SetupCategorySigns()
	{
		if(pageType == PageType.INVENTORY) {
			signShopGo.SetActive(false);
			signInventoryGo.SetActive(true);
		} else {
			signShopGo.SetActive(true);
			signInventoryGo.SetActive(false);
		}
		
		signShurikensGo.SetActive(pageCategory == PageCategory.SHURIKENS);
		signShurikenCollectionsGo.SetActive(pageCategory == PageCategory.SHURIKENS_COLLECTIONS);
		signScrollsGo.SetActive(pageCategory == PageCategory.SCROLLS);
		signElixirGo.SetActive(pageCategory == PageCategory.ELIXIRS);
		signCurrencyGo.SetActive(pageCategory == PageCategory.CURRENCY);
		
	}
	
	/// <summary>
	/// Shows only the header for the current page type and disables the button of the current
	/// category so it cannot be picked again. The other buttons return to Normal. A category with
	/// no branch for this page type leaves the button states as they were.
	/// </summary>
	void  SetupCategoryBtns()
	{
		headerInventoryGo.SetActive(pageType == PageType.INVENTORY);
		headerShopGo.SetActive(pageType == PageType.SHOP);
		
		if(pageType == PageType.SHOP) {
			if(pageCategory == PageCategory.SHURIKENS_COLLECTIONS) {
				shurikenCollectionsShopBtn.State = UIButton.StateType.Disabled;
				scrollsShopBtn.State = UIButton.StateType.Normal;
				elixirsShopBtn.State = UIButton.StateType.Normal;
				currencyShopBtn.State = UIButton.StateType.Normal;
			}  else if(pageCategory == PageCategory.SCROLLS) {
				shurikenCollectionsShopBtn.State = UIButton.StateType.Normal;
				scrollsShopBtn.State = UIButton.StateType.Disabled;
				elixirsShopBtn.State = UIButton.StateType.Normal;
				currencyShopBtn.State = UIButton.StateType.Normal;				
			} else if(pageCategory == PageCategory.ELIXIRS) {
				shurikenCollectionsShopBtn.State = UIButton.StateType.Normal;
				scrollsShopBtn.State = UIButton.StateType.Normal;
				elixirsShopBtn.State = UIButton.StateType.Disabled;
				currencyShopBtn.State = UIButton.StateType.Normal;				
			} else if(pageCategory == PageCategory.CURRENCY) {
				shurikenCollectionsShopBtn.State = UIButton.StateType.Normal;
				scrollsShopBtn.State = UIButton.StateType.Normal;
				elixirsShopBtn.State = UIButton.StateType.Normal;
				currencyShopBtn.State = UIButton.StateType.Disabled;				
			}
		} else {
			if(pageCategory == PageCategory.SHURIKENS) {
				shurikensInventoryBtn.State = UIButton.StateType.Disabled;
				scrollsInventoryBtn.State = UIButton.StateType.Normal;
				shurikenCollectionsInventoryBtn.State = UIButton.StateType.Normal;
			}  else if(pageCategory == PageCategory.SCROLLS) {
				shurikensInventoryBtn.State = UIButton.StateType.Normal;
				scrollsInventoryBtn.State = UIButton.StateType.Disabled;
				shurikenCollectionsInventoryBtn.State = UIButton.StateType.Normal;
			} else if(pageCategory == PageCategory.SHURIKENS_COLLECTIONS) {
				shurikensInventoryBtn.State = UIButton.StateType.Normal;
				scrollsInventoryBtn.State = UIButton.StateType.Normal;
				shurikenCollectionsInventoryBtn.State = UIButton.StateType.Disabled;	
			} 
		}
	}
	
	void  SetupPage()
	{
		SetupCategorySigns();
		SetupCategoryBtns();
		setupped = true;
	}
	
	/// <summary>
	/// Rebuilds the scroller for the current page type and category. Each branch instantiates
	/// shopItemPrefab under the scroller holder and resets its local position and scale. It then
	/// sets the ScrollerItem id and hands the ShopInventoryItem this controller and its data. Init
	/// and Setup run after all children exist. The names and descriptions are blanked here and
	/// rewritten by Update once currentItem differs from the scroller index.
	/// </summary>
	void  FillScroller()
	{
		scroller.Clear();
		currentItem = -1;
		shopItemDescrTxt.text = " ";
		shopItemNameTxt.text = " ";
		
		int itemId = -1;
		
		this.NoScrollLeftGo.SetActive (false);
		
		if(pageType == PageType.SHOP) {
			
			
			
			if(pageCategory == PageCategory.SHURIKENS_COLLECTIONS) {
				
				// Completed collections move to the end by adding 10000 to their sort key. For
				// example, a completed collection with sort 3 gets key 10003, so it follows an
				// incomplete one with sort 5. OrderBy is stable, so equal keys keep list order.
				List<Inventory.ShurikenCollection> shurikenCollectionsOrderedBySort = InventoryManager.Instance.ShurikenCollections.OrderBy(x => x.IsCompleted() ? x.sort + 10000 : x.sort).ToList();
				
				
				// Counts the children created so far, so ids run 0, 1, 2… in scroller order.
				int itemId2 = -1;
				for(int i = 0; i < shurikenCollectionsOrderedBySort.Count; i++) {
				Inventory.ShurikenCollection shurikenCollectionItem = shurikenCollectionsOrderedBySort[i];
					itemId2++;
					GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
					instGo.transform.parent = scroller.holder.transform;
					instGo.transform.localPosition = Vector3.zero;
					instGo.transform.localScale = Vector3.one;
					// The name uses the source index i. In branches that skip entries, names can
					// have gaps while ids do not.
					instGo.name = "item_" + i;
					
					instGo.GetComponent<ScrollerItem>().id = itemId2;
					
					ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
					shopInventoryItem.shopPageController = this;
					shopInventoryItem.SetupShopItem(shurikenCollectionItem);

				}
				
				// Setup runs only when at least one item exists and starts on the first item.
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(0);
				
				currentItem = 1000; //Forza il passaggio in update
				
			} else if(pageCategory == PageCategory.SCROLLS) {
				for(int i = 0; i < InventoryManager.Instance.ScrollItems.Count; i++) {
					GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
					instGo.transform.parent = scroller.holder.transform;
					instGo.transform.localPosition = Vector3.zero;
					instGo.transform.localScale = Vector3.one;
					instGo.name = "item_" + i;
					
					// Every scroll gets a child here, so the list index i is also the scroller
					// position.
					instGo.GetComponent<ScrollerItem>().id = i;
					
					ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
					shopInventoryItem.shopPageController = this;
					shopInventoryItem.SetupShopItem(InventoryManager.Instance.ScrollItems[i]);
				}
				
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(0);
				
				currentItem = 1000; //Forza il passaggio in update
			} else if(pageCategory == PageCategory.ELIXIRS) {
				for(int i = 0; i < InventoryManager.Instance.ElixirItems.Count; i++) {
					GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
					instGo.transform.parent = scroller.holder.transform;
					instGo.transform.localPosition = Vector3.zero;
					instGo.transform.localScale = Vector3.one;
					instGo.name = "item_" + i;
					
					instGo.GetComponent<ScrollerItem>().id = i;
					
					ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
					shopInventoryItem.shopPageController = this;
					shopInventoryItem.SetupShopItem(InventoryManager.Instance.ElixirItems[i]);
				}
				
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(0);
				
				currentItem = 1000; //Forza il passaggio in update
			} else if(pageCategory == PageCategory.CURRENCY) {
				for(int i = 0; i < InventoryManager.Instance.CoinPackItems.Count; i++) {
					GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
					instGo.transform.parent = scroller.holder.transform;
					instGo.transform.localPosition = Vector3.zero;
					instGo.transform.localScale = Vector3.one;
					instGo.name = "item_" + i;
					
					instGo.GetComponent<ScrollerItem>().id = i;
					
					ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
					shopInventoryItem.shopPageController = this;
					shopInventoryItem.SetupShopItem(InventoryManager.Instance.CoinPackItems[i]);
				}
				
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(0);
				
				currentItem = 1000; //Forza il passaggio in update
			}
		} else if (pageType == PageType.INVENTORY) {
			// This object is a child of the inventory header, so SetupCategoryBtns hides it on the
			// shop page by hiding the header.
			inventoryDescrBg.SetActive(true);
			
			if(pageCategory == PageCategory.SHURIKENS) {
				
				// Holds the scroller position of the equipped shuriken, counted among owned items
				// only. For owned flags [T,F,T] with the third equipped, itemId goes to 0 and then
				// 1, so Setup(1) runs. It stays 0 when nothing owned is equipped.
				int equippedItemId = 0;
				
				for(int i = 0; i < InventoryManager.Instance.ShurikenItems.Count; i++) {
					if(InventoryManager.Instance.ShurikenItems[i].owned) 
					{
						itemId++;
						GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
						instGo.transform.parent = scroller.holder.transform;
						instGo.transform.localPosition = Vector3.zero;
						instGo.transform.localScale = Vector3.one;
						instGo.name = "item_" + i;
						
						// The ScrollerItem id here is the full-list index i. When unowned items
						// are skipped, it can differ from the scroller position in itemId.
						instGo.GetComponent<ScrollerItem>().id = i;
						
						ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
						shopInventoryItem.shopPageController = this;
						shopInventoryItem.SetupInventoryItem(InventoryManager.Instance.ShurikenItems[i]);
						if(InventoryManager.Instance.ShurikenItems[i].equipped) equippedItemId = itemId;
					}
				}
				
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(equippedItemId);
				
				currentItem = 1000; //Forza il passaggio in update
				
			} else if(pageCategory == PageCategory.SCROLLS) {
				int equippedItemId = 0;
				
				for(int i = 0; i < InventoryManager.Instance.ScrollItems.Count; i++) {
					if(InventoryManager.Instance.ScrollItems[i].owned) 
					{
						itemId++;
						GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
						instGo.transform.parent = scroller.holder.transform;
						instGo.transform.localPosition = Vector3.zero;
						instGo.transform.localScale = Vector3.one;
						instGo.name = "item_" + i;
						
						instGo.GetComponent<ScrollerItem>().id = i;
						
						ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
						shopInventoryItem.shopPageController = this;
						shopInventoryItem.SetupInventoryItem(InventoryManager.Instance.ScrollItems[i]);
						// Same position counting as the shurikens branch, so Setup opens on the
						// equipped scroll among the owned ones.
						if(InventoryManager.Instance.ScrollItems[i].equipped) equippedItemId = itemId;
					}
					
				}
				
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(equippedItemId);
				else {
					// With no owned scrolls the message is shown instead. Update and PlayEnterAnim
					// open the doors only when ItemCount is above zero, so the doors stay shut.
					this.NoScrollLeftGo.SetActive (true);

				}

				currentItem = 1000; //Forza il passaggio in update
			} else if(pageCategory == PageCategory.SHURIKENS_COLLECTIONS) {
				
				int itemId2 = -1;
				for(int i = 0; i < InventoryManager.Instance.ShurikenCollections.Count; i++) {
					Inventory.ShurikenCollection shurikenCollectionItem = InventoryManager.Instance.ShurikenCollections[i];
					// The SOCIAL family is left out of the inventory collections. itemId2 is
					// incremented after this check, so ids stay contiguous.
					if(shurikenCollectionItem.id == Inventory.SHURIKEN_FAMILY.SOCIAL) continue;
					itemId2++;
					GameObject instGo = Instantiate(shopItemPrefab) as GameObject;
					instGo.transform.parent = scroller.holder.transform;
					instGo.transform.localPosition = Vector3.zero;
					instGo.transform.localScale = Vector3.one;
					instGo.name = "item_" + i;
					
					instGo.GetComponent<ScrollerItem>().id = itemId2;
					
					ShopInventoryItem shopInventoryItem = instGo.GetComponent<ShopInventoryItem>();
					shopInventoryItem.shopPageController = this;
					shopInventoryItem.SetupInventoryItem(shurikenCollectionItem);
				}
				
				scroller.Init();
				if(scroller.ItemCount > 0) scroller.Setup(0);
				
				currentItem = 1000; //Forza il passaggio in update
			}
		}
	}
	
	void  LocalizeTexts()
	{
		// Looks up the child by path on each call, because no field caches it.
		transform.FindChild("NoScrollsLeftTXT").GetComponent<UITextField>().text = Translator.Instance.GetText("no_scrolls_available");
	}
	
	/// <summary>
	/// Runs once after Awake. The swipe threshold is multiplied by screenScaleX here, and calling
	/// this again would scale it a second time.
	/// </summary>
	void  Start()
	{
		LocalizeTexts();
		
		FillNavBar();
		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0f);
		scroller.minDistToStartSwipe *= GameInterface.screenScaleX;
		
		
	}
	
	/// <summary>
	/// A press records the pointer position and arms the check. Update disarms it if the pointer
	/// moves more than 50 × screenScaleX away, and a release steps the scroller only while it is
	/// still armed. With screenScaleX 1.5 the limit is 75, so an 80-unit drag cancels the arrow
	/// step.
	/// </summary>
	private bool arrowLeftCheck;
	private Vector2 arrowLeftStartInputPos;
	
	private bool arrowRightCheck;
	private Vector2 arrowRightStartInputPos;
	void  Update()
	{
		// Lazy first-frame setup, so the signs and buttons reflect any pageType and pageCategory
		// assigned after Awake.
		if(!setupped) SetupPage();
		
		// With ItemCount 3 and currentId 2, the right arrow hides and the left one shows. With an
		// empty scroller, both hide.
		arrowRightBtn.gameObject.SetActive(scroller.ItemCount > 0 && scroller.currentId < scroller.ItemCount - 1);
		arrowLeftBtn.gameObject.SetActive(scroller.ItemCount > 0 && scroller.currentId > 0);
		
		if(arrowLeftBtn.gameObject.activeSelf && arrowLeftCheck) {
			if((arrowLeftBtn.PressedPos - arrowLeftStartInputPos).magnitude > 50 * GameInterface.screenScaleX) {
				
				arrowLeftCheck = false;
			}
		}
		
		if(arrowRightBtn.gameObject.activeSelf && arrowRightCheck) {
			if((arrowRightBtn.PressedPos - arrowRightStartInputPos).magnitude > 50 * GameInterface.screenScaleX) {
				arrowRightCheck = false;
			}
		}
		
		
		// Refreshed every frame, so the countdown text follows PlayerData.LifeRechargeTime as it
		// changes.
		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0f);
		if(PlayerData.LifeRechargeTime > 0f) {
			lifeTimeTextField.text = Core.StringUtils.MillisecondsToTime(PlayerData.LifeRechargeTime, false);
		}

		// While the timer is visible, the timer goes to y 2.32 and the lives count to 2.62.
		// Otherwise they go to 2.2 and 2.5.
		bool lifeTimeTxtIsVisible = lifeTimeTextField.gameObject.activeSelf;
		if(lifeTimeTxtIsVisible) {
			Vector3 lifeTimeTxtPos = lifeTimeTextField.transform.localPosition;
			lifeTimeTxtPos.y = 2.32f;
			lifeTimeTextField.transform.localPosition = lifeTimeTxtPos;

			
			Vector3 lifeTxtPos = lifesTextField.transform.localPosition;
			lifeTxtPos.y = 2.62f;
			lifesTextField.transform.localPosition = lifeTxtPos;
		} else {
			Vector3 lifeTimeTxtPos = lifeTimeTextField.transform.localPosition;
			lifeTimeTxtPos.y = 2.2f;
			lifeTimeTextField.transform.localPosition = lifeTimeTxtPos;
			
			
			Vector3 lifeTxtPos = lifesTextField.transform.localPosition;
			lifeTxtPos.y = 2.5f;
			lifesTextField.transform.localPosition = lifeTxtPos;
		}
		
	
		
		// Rewrites the name and description once per selection change. Each text comes from a
		// translation key built from the lowercased enum name of the item's id or category. The
		// description key adds "_descr", so an id named X reads the keys "x" and "x_descr".
		if(currentItem >= 0 && !doorsClosing) {
			
			if(scroller.ItemCount > 0 && scroller.currentId != currentItem) {
				
				if(pageCategory == PageCategory.SHURIKENS_COLLECTIONS) {
					Inventory.ShurikenCollection item = scroller.GetCurrentItem().gameObject.GetComponent<ShopInventoryItem>().shurikenCollectionItem;
					
					shopItemDescrTxt.text = Translator.Instance.GetText(item.id.ToString().ToLower() + "_descr");
					shopItemNameTxt.text = Translator.Instance.GetText(item.id.ToString().ToLower());
				} else if(pageCategory == PageCategory.SHURIKENS) {
					Inventory.ShurikenItem item = scroller.GetCurrentItem().gameObject.GetComponent<ShopInventoryItem>().shurikenItem;
						
						
						string descrText = Translator.Instance.GetText(item.shurikenId.ToString().ToLower() + "_descr");
						// On the inventory page the GOOGLEPLUS_SHURIKEN shows its own owned-state
						// description instead of the default one.
						if(item.shurikenId == Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN && pageType == PageType.INVENTORY) {
							descrText = Translator.Instance.GetText("googleplus_shuriken_descr_owned");
						}


						shopItemDescrTxt.text = descrText;
						shopItemNameTxt.text = Translator.Instance.GetText(item.shurikenId.ToString().ToLower());


				}  else if(pageCategory == PageCategory.SCROLLS) {
					Inventory.ScrollItem item = scroller.GetCurrentItem().gameObject.GetComponent<ShopInventoryItem>().scrollItem;
					
					shopItemDescrTxt.text = Translator.Instance.GetText(item.category.ToString().ToLower() + "_descr");
					shopItemNameTxt.text = Translator.Instance.GetText(item.category.ToString().ToLower());
				} 
				
				// This starts a new if chain instead of continuing with else-if. The categories
				// exclude each other, so at most one branch of either chain runs.
				if(pageCategory == PageCategory.ELIXIRS) {
					Inventory.ElixirItem item = scroller.GetCurrentItem().gameObject.GetComponent<ShopInventoryItem>().elixirItem;
					
					shopItemDescrTxt.text = Translator.Instance.GetText(item.id.ToString().ToLower() + "_descr");
					shopItemNameTxt.text = Translator.Instance.GetText(item.id.ToString().ToLower());
				} else if(pageCategory == PageCategory.CURRENCY) {
					Inventory.CoinPackItem item = scroller.GetCurrentItem().gameObject.GetComponent<ShopInventoryItem>().coinPackItem;
					
					shopItemDescrTxt.text = Translator.Instance.GetText(item.id.ToString().ToLower() + "_descr");
					shopItemNameTxt.text = Translator.Instance.GetText(item.id.ToString().ToLower());
				}
				
				// Storing the index stops the lookups from repeating until the scroller moves to
				// another item.
				currentItem = scroller.currentId;
			}
		}
		

		if(doorsClosing) {
			// A normalizedTime of 1 or more means the close clip has reached its end. The flag is
			// cleared before FillScroller, whose currentItem of 1000 then lets the next frame
			// write the item texts.
			if(doorsAnim["ShopInventoryCloseDoorsAnim"].normalizedTime >= 1f) {
				interfaces.CheckShopInventoryTutorialCondition(pageCategory, pageType);
				doorsClosing = false;
				FillScroller();
				
				if(scroller.ItemCount > 0) {
					doorsAnim.Play("ShopInventoryOpenDoorsAnim");
					AudioManager.Instance.PlaySound("SlidingDoorOpen");
				}
			}
		}
		
		if(Application.platform == RuntimePlatform.Android) {
			// On Android the Escape key works as exit, but only while no popup or tutorial is in
			// front. GetKeyDown is true only on the frame the key goes down, so exit runs once.
			if(UIManager.Instance.FrontPopup == null && !interfaces.IsTutorialActive() && Input.GetKeyDown(KeyCode.Escape)) {
				// Passes the exit button of whichever header matches the current page type.
				OnExitRelease(pageType == PageType.INVENTORY ? transform.FindChild("InventoryHolder/ExitBtn").gameObject.GetComponent<UIButton>() : transform.FindChild("ShopHolder/ExitBtn").gameObject.GetComponent<UIButton>());
			}
		}
	}
	
	/// <summary>
	/// Called from Start. It sets the coin and life counts and picks the lives color with the same
	/// over-max rule used elsewhere.
	/// </summary>
	void  FillNavBar()
	{
		coinsTextField.text = PlayerData.Coins.ToString();
		
		lifesTextField.text = PlayerData.Lifes.ToString();
		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
	}
	
	/// <summary>
	/// Setting normalizedTime to 0 before Play restarts the life icon clip from its first frame,
	/// even if it was mid-play.
	/// </summary>
	void OnLifeRechargedByTime()
	{
		lifesTextField.text = PlayerData.Lifes.ToString();
		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
		lifesIcoAnim[lifesIcoAnim.clip.name].normalizedTime = 0f;
		lifesIcoAnim.Play();
		AudioManager.Instance.PlaySound("Tump");
	}
	
	/// <summary>
	/// Each category handler follows the same sequence. It sets the category, runs SetupPage so the
	/// signs and buttons switch immediately, and starts closing the doors. Update refills the
	/// scroller once the close clip finishes.
	/// </summary>
	void OnShurikenCollectionsRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		pageCategory = PageCategory.SHURIKENS_COLLECTIONS;
		SetupPage();
		// The cross-fade blends into the close clip over 0.5 seconds. doorsClosing makes Update
		// poll that clip's normalizedTime.
		doorsAnim.CrossFade("ShopInventoryCloseDoorsAnim", 0.5f);
		doorsClosing = true;
		AudioManager.Instance.PlaySound("SlidingDoorOpen");
	}
	
	void OnShurikensRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		// Same sequence as OnShurikenCollectionsRelease, for the SHURIKENS category.
		pageCategory = PageCategory.SHURIKENS;
		SetupPage();
		doorsAnim.CrossFade("ShopInventoryCloseDoorsAnim", 0.5f);
		doorsClosing = true;
		AudioManager.Instance.PlaySound("SlidingDoorOpen");
	}
	
	void OnScrollsRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		pageCategory = PageCategory.SCROLLS;
		SetupPage();
		doorsAnim.CrossFade("ShopInventoryCloseDoorsAnim", 0.5f);
		doorsClosing = true;
		AudioManager.Instance.PlaySound("SlidingDoorOpen");
	}
	
	void OnElixirsRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		pageCategory = PageCategory.ELIXIRS;
		SetupPage();
		doorsAnim.CrossFade("ShopInventoryCloseDoorsAnim", 0.5f);
		doorsClosing = true;
		AudioManager.Instance.PlaySound("SlidingDoorOpen");
	}
	
	void OnCurrencyRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		pageCategory = PageCategory.CURRENCY;
		SetupPage();
		doorsAnim.CrossFade("ShopInventoryCloseDoorsAnim", 0.5f);
		doorsClosing = true;
		AudioManager.Instance.PlaySound("SlidingDoorOpen");
	}
	
	/// <summary>
	/// Records where the press began and arms the drift check that Update may cancel.
	/// </summary>
	void OnArrowLeftPressed(UIButton button)
	{
		arrowLeftStartInputPos = button.PressedPos;
		arrowLeftCheck = true;
		
	}
	
	/// <summary>
	/// Steps left only if the press was not cancelled by drifting and the scroller is past its
	/// first item.
	/// </summary>
	void OnArrowLeft(UIButton button)
	{

		if(arrowLeftCheck) {
			if(scroller.currentId > 0) {
				scroller.MoveTo(scroller.currentId - 1);
				AudioManager.Instance.PlaySound("Click");
			}
		} 
	}
	
	void OnArrowRightPressed(UIButton button)
	{
		arrowRightStartInputPos = button.PressedPos;
		arrowRightCheck = true;
	}
	
	/// <summary>
	/// Steps right only if the press was not cancelled and the current index is below the last one,
	/// ItemCount - 1.
	/// </summary>
	void OnArrowRight(UIButton button)
	{
		if(arrowRightCheck) {
			if(scroller.currentId < scroller.ItemCount - 1) {
				scroller.MoveTo(scroller.currentId + 1);
				AudioManager.Instance.PlaySound("Click");
			}
		} 
	}
	
	/// <summary>
	/// Saves the current type and category, then opens the other page type: shop goes to inventory
	/// and inventory goes to shop.
	/// </summary>
	void OnInventoryShopRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		interfaces.SaveShopPagePlayerPrefs(pageType, pageCategory);
		interfaces.GoToShop(pageType == PageType.SHOP ? PageType.INVENTORY : PageType.SHOP);
	}
	
	/// <summary>
	/// Saves the page state before returning to the worlds page.
	/// </summary>
	void OnExitRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		interfaces.SaveShopPagePlayerPrefs(pageType, pageCategory);
		interfaces.State = GameInterface.WorldsPage;
	}
	
	/// <summary>
	/// Returns to the worlds page without saving the page state.
	/// </summary>
	void OnBackRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		interfaces.State = GameInterface.WorldsPage;
	}
	
	/// <summary>
	/// Collections open a single-item confirm popup. Scrolls and elixirs use the general confirm
	/// popup.
	/// </summary>
	public void  OnBuyRelease(Inventory.ShurikenCollection item)
	{
		interfaces.ShowPurchaseSingleItemConfirmPopup(item);
	}

	public void  OnBuyRelease(Inventory.ScrollItem item)
	{
		interfaces.ShowPurchaseConfirmPopup(item);
	}
	
	public void  OnBuyRelease(Inventory.ElixirItem item)
	{
		interfaces.ShowPurchaseConfirmPopup(item);
	}
	
	/// <summary>
	/// Coin packs skip the confirm popup and start the in-app purchase straight away. Coins are
	/// credited only in OnPurchasedItem, which looks the pack up by the SKU string.
	/// </summary>
	public void OnBuyRelease(Inventory.CoinPackItem item)
	{
		InAppPurchaseManager.Purchase(item.id);
		interfaces.ShowPurchasingFeedbackPopup(item);
	}

	/// <summary>
	/// Looks the pack up by SKU, and an unknown SKU throws KeyNotFoundException. Each known SKU
	/// enables a set of rewards: pack 1 gives the golden shuriken, packs 2 and 4 add no-ads, and
	/// pack 3 adds both plus the life cap. An unmatched SKU keeps the default COINPACK1 tutorial
	/// and enables no reward flags.
	/// </summary>
	public void OnPurchasedItem(string SKU)
	{
		Inventory.CoinPackItem item = InventoryManager.Instance.CoinPackItemDictionary[SKU];
		bool isGold = false;
		bool isNoAds = false;
		bool isMaxEdit = false;
		bool isMaxEdit2 = false;
		
		GameManager.TutorialType tutorialType = GameManager.TutorialType.BOUGHT_COINPACK1;
		
		if(SKU.Equals("coinpack_1")) {
			isGold = true;
			
			tutorialType = GameManager.TutorialType.BOUGHT_COINPACK1;
		} else if(SKU.Equals("coinpack_2")) {
			isGold = true;
			isNoAds = true;
			
			tutorialType = GameManager.TutorialType.BOUGHT_COINPACK2;
			
		} else if(SKU.Equals("coinpack_3")) {
			isGold = true;
			isNoAds = true;
			isMaxEdit = true;
			tutorialType = GameManager.TutorialType.BOUGHT_COINPACK3;
			
		}  else if(SKU.Equals("coinpack_4")) {
			isGold = true;
			isNoAds = true;
			isMaxEdit2 = false;
			tutorialType = GameManager.TutorialType.BOUGHT_COINPACK4;
			
		} 
		
		if(isGold) {
			Inventory.ShurikenItem goldenItem = InventoryManager.Instance.ShurikenItemDictionary[Inventory.SHURIKEN_ID.GOLDEN_SHURIKEN];
			
			// If the golden shuriken is not yet owned, it is marked owned and becomes the only
			// equipped shuriken among owned items. Unowned items keep their flag. If it is already
			// owned, equipment is left as it was.
			if(!goldenItem.owned) {
				goldenItem.owned = true;
				int itemsCount = InventoryManager.Instance.ShurikenItems.Count;
				for(int j = 0; j < itemsCount; j++) {
					if(InventoryManager.Instance.ShurikenItems[j].owned) {
						InventoryManager.Instance.ShurikenItems[j].equipped = Inventory.SHURIKEN_ID.GOLDEN_SHURIKEN == InventoryManager.Instance.ShurikenItems[j].shurikenId;
					}
				}
			}
		}
		if(isNoAds) {
			PlayerData.NoAds = true; 
			AdsManager.AdsEnabled = false;

		}
		if(isMaxEdit) {
			// Raises MAX_LIFES to at least 4 and caps it at 5. For example, 3 becomes 4, 5 stays 5
			// and 6 becomes 5.
			PlayerData.MAX_LIFES = Mathf.Min(Mathf.Max(PlayerData.MAX_LIFES, 4), 5);
		}if(isMaxEdit2) {
			PlayerData.MAX_LIFES = Mathf.Min(Mathf.Max(PlayerData.MAX_LIFES, 5), 5);
		}
		
		interfaces.ShowTutorial(tutorialType);
		
		// Coins go into both the balance and the lifetime earned total before the two saves below.
		PlayerData.BoughtCoinPack = true;
		PlayerData.Coins += item.coins;
		PlayerData.CoinsEarn += item.coins;
		
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
		
		SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_COINPACK);
		
		if(item.coins > 0) {
			// Animation.Play does not rewind a clip that is already playing. Jumping to 0.2
			// visibly restarts the coin bounce on repeat purchases.
			if(coinIcoAnim.isPlaying) {
				coinIcoAnim[coinIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			coinIcoAnim.Play();
		}
		coinsTextField.text = PlayerData.Coins.ToString();
	}
	
	public void  OnShowCollectionRelease(Inventory.ShurikenCollection item)
	{
		// Opens the collection popup with no highlighted shuriken and 0f, whereas OnBoughtItem
		// passes the bought id and 2f.
		interfaces.ShowCollectionPopup(item.id, Inventory.SHURIKEN_ID.NONE, 0f);
	}
	
	/// <summary>
	/// Caches the child count once. The guard skips any index that is no longer present if a
	/// Refresh reduces the number of children during the loop.
	/// </summary>
	public void  RefreshScroller()
	{
		int itemsCount = scroller.holder.transform.childCount;
		for(int i = 0; i < itemsCount; i++) {
			if(i >= scroller.holder.transform.childCount) continue;
			scroller.holder.transform.GetChild(i).gameObject.GetComponent<ShopInventoryItem>().Refresh();
		}
	}
	
	void  StartCoinSpentFx()
	{
		// Spawns the particle effect at the coin icon and parents it there. It is moved 0.1 back
		// along local z and destroyed after 2 seconds.
		GameObject coinSpentFxGo = Instantiate(coinSpentFxPrefab, coinIcoAnim.transform.position, Quaternion.identity) as GameObject;
		coinSpentFxGo.transform.parent = coinIcoAnim.transform;
		coinSpentFxGo.transform.localPosition -= Vector3.forward * 0.1f;
		coinSpentFxGo.GetComponent<ParticleSystem>().Play();
		Destroy(coinSpentFxGo, 2f);
	}

	public void  OnGetGooglePlusShurikenRequest()
	{
		interfaces.ShowGooglePlusConfirmPopup();
	}

	/// <summary>
	/// Grants and equips the GOOGLEPLUS_SHURIKEN and removes the first entry from the SOCIAL
	/// collection's missing list. The loop indexes holder children up to the collection count, so
	/// it expects the shop collections page, where every collection, SOCIAL included, has a child.
	/// If no SOCIAL child is found, socialShopInventoryItem stays null and the effect code throws.
	/// </summary>
	public void OnGetGooglePlusShurikenClicked()
	{
		InventoryManager.Instance.ShurikenItemDictionary[Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN].owned = true;
		
		int itemsCount = InventoryManager.Instance.ShurikenItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			if(InventoryManager.Instance.ShurikenItems[j].owned) {
				InventoryManager.Instance.ShurikenItems[j].equipped = Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN == InventoryManager.Instance.ShurikenItems[j].shurikenId;
			}
		}
		
		InventoryManager.Instance.ShurikenCollectionsDictionary[Inventory.SHURIKEN_FAMILY.SOCIAL].shurikenCategoriesMissing.RemoveAt(0);
		
		ShopInventoryItem socialShopInventoryItem = null;
		
		itemsCount = InventoryManager.Instance.ShurikenCollections.Count;
		
		for(int i = 0; i < itemsCount; i++) {
			ShopInventoryItem shopInventoryItem = scroller.holder.transform.GetChild(i).gameObject.GetComponent<ShopInventoryItem>();
			shopInventoryItem.Refresh();
			
			if(shopInventoryItem.shurikenCollectionItem.id == Inventory.SHURIKEN_FAMILY.SOCIAL) {
				socialShopInventoryItem = shopInventoryItem;
			}
		}
		
		GameObject instGo = Instantiate(buyCollectionItemFxPrefab, socialShopInventoryItem.transform.position, Quaternion.identity) as GameObject;
		instGo.transform.parent = socialShopInventoryItem.transform;
		instGo.transform.localPosition = Vector3.zero;
		instGo.transform.localRotation = Quaternion.identity;
		
		Destroy(instGo, 4f);
		
		socialShopInventoryItem.ShowShurikenCollectionItemBought(Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN);
		
		SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_GOOGLE_PLUS);
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound. With 3 missing entries it picks an index
	/// from 0 to 2. An empty missing list makes Range return 0 and the indexing throw, so this must
	/// only run for incomplete collections.
	/// </summary>
	public void  OnBoughtItem(Inventory.ShurikenCollection item)
	{
		int itemFromCollection = UnityEngine.Random.Range(0, item.shurikenCategoriesMissing.Count);
		Inventory.SHURIKEN_ID boughtShurikenId = item.shurikenCategoriesMissing[itemFromCollection];
		item.shurikenCategoriesMissing.RemoveAt(itemFromCollection);
		
		// The same exclusive-equip loop as the other purchases: among owned shurikens, only the
		// newly bought one ends up equipped.
		InventoryManager.Instance.ShurikenItemDictionary[boughtShurikenId].owned = true;
		
		int itemsCount = InventoryManager.Instance.ShurikenItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			if(InventoryManager.Instance.ShurikenItems[j].owned) {
				InventoryManager.Instance.ShurikenItems[j].equipped = boughtShurikenId == InventoryManager.Instance.ShurikenItems[j].shurikenId;
			}
		}
		
		PlayerData.Coins -= item.cost;
		PlayerData.CoinsSpent += item.cost;
		
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
		
		if(item.cost > 0) {
			if(coinIcoAnim.isPlaying) {
				coinIcoAnim[coinIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			coinIcoAnim.Play();
			
			StartCoinSpentFx();
		}
		coinsTextField.text = PlayerData.Coins.ToString();
		
		interfaces.ShowCollectionPopup(item.id, boughtShurikenId, 2f);

		ShopInventoryItem boughtShopInventoryItem = null;

		itemsCount = scroller.holder.transform.childCount;
		for(int i = 0; i < itemsCount; i++) {
			ShopInventoryItem shopInventoryItem = scroller.holder.transform.GetChild(i).gameObject.GetComponent<ShopInventoryItem>();
			shopInventoryItem.Refresh();

			// Matches by reference, so the child showing the same collection object is the one
			// that plays the bought animation and effect.
			if(shopInventoryItem.shurikenCollectionItem == item) {
				boughtShopInventoryItem = shopInventoryItem;
			}
		}

		boughtShopInventoryItem.ShowShurikenCollectionItemBought(boughtShurikenId);

		//Instantiate effect
		GameObject instGo = Instantiate(buyCollectionItemFxPrefab, boughtShopInventoryItem.transform.position, Quaternion.identity) as GameObject;
		instGo.transform.parent = boughtShopInventoryItem.transform;
		instGo.transform.localPosition = Vector3.zero;
		instGo.transform.localRotation = Quaternion.identity;

		Destroy(instGo, 4f);

		SA_Singleton<AchievementsManager>.instance.NotifyShurikenCollectionBought();

		// Rechecks completion after the removal above, so the achievement fires on the purchase
		// that empties the missing list.
		if(InventoryManager.Instance.ShurikenCollectionsDictionary[item.id].IsCompleted()) {
			SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_COLLECTION_COMPLETED);

		}

		//Amazing flyer
		string[] titles = new string[] {
			Translator.Instance.GetText("well_done"),
			Translator.Instance.GetText("awesome"),
			Translator.Instance.GetText("great"),
			Translator.Instance.GetText("amazing")
		};
		// Shows the flyer at screen center with one of the four translated titles. Random.Range(0,
		// 4) returns 0 to 3.
		gameManager.ShowAmazingFlyer(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), titles[UnityEngine.Random.Range(0, titles.Length)]);
	}
	
	/// <summary>
	/// Adds the quantity, marks the shuriken owned and makes it the only equipped owned shuriken.
	/// The coin cost is unit cost × quantity, so cost 50 × 3 deducts 150 from the balance and adds
	/// it to the spent total.
	/// </summary>
	public void  OnBoughtItem(Inventory.ShurikenItem item, int quantity)
	{
		item.quantity += quantity;
		item.owned = true;
		int itemsCount = InventoryManager.Instance.ShurikenItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			if(InventoryManager.Instance.ShurikenItems[j].owned) {
				InventoryManager.Instance.ShurikenItems[j].equipped = item.shurikenId == InventoryManager.Instance.ShurikenItems[j].shurikenId;
			}
		}
		
		PlayerData.Coins -= item.cost * quantity;
		
		PlayerData.CoinsSpent += item.cost * quantity;
		
		coinsTextField.text = PlayerData.Coins.ToString();
		
		if(item.cost > 0) {
			if(coinIcoAnim.isPlaying) {
				coinIcoAnim[coinIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			coinIcoAnim.Play();
			
			StartCoinSpentFx();
		}

		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
	}
	
	public void  OnBoughtItem(Inventory.ScrollItem item, int quantity)
	{
		// Same ownership and exclusive-equip steps as the shuriken overload, keyed by scroll id.
		item.quantity += quantity;
		item.owned = true;
		int itemsCount = InventoryManager.Instance.ScrollItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			if(InventoryManager.Instance.ScrollItems[j].owned) {
				InventoryManager.Instance.ScrollItems[j].equipped = item.id == InventoryManager.Instance.ScrollItems[j].id;
			}
		}
		
		PlayerData.Coins -= item.cost * quantity;
		
		PlayerData.CoinsSpent += item.cost * quantity;
		
		coinsTextField.text = PlayerData.Coins.ToString();
		
		if(item.cost > 0) {
			if(coinIcoAnim.isPlaying) {
				coinIcoAnim[coinIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			coinIcoAnim.Play();
			
			StartCoinSpentFx();
		}
		
		// Refreshes children 0 to ScrollItems.Count - 1, so it expects the shop scrolls page,
		// which has one child per scroll in list order.
		for(int i = 0; i < itemsCount; i++) {
			scroller.holder.transform.GetChild(i).gameObject.GetComponent<ShopInventoryItem>().Refresh();
		}
		
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
		
		SA_Singleton<AchievementsManager>.instance.NotifyScrollBought(quantity);
		
		//Amazing flyer
		string[] titles = new string[] {
			Translator.Instance.GetText("well_done"),
			Translator.Instance.GetText("awesome"),
			Translator.Instance.GetText("great"),
			Translator.Instance.GetText("amazing")
		};
		gameManager.ShowAmazingFlyer(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), titles[UnityEngine.Random.Range(0, titles.Length)]);
		
		AudioManager.Instance.PlaySound("Bonus");
		
		AudioManager.Instance.PlaySound("FXScroll");

	}
	
	/// <summary>
	/// Lives rise by lifes × quantity. Reaching or passing MAX_LIFES sets the recharge time to -1,
	/// which makes Update hide the timer. With MAX_LIFES 5, 3 lives and a 1-life elixir bought
	/// twice, lives become 5 and the timer stops.
	/// </summary>
	public void  OnBoughtItem(Inventory.ElixirItem item, int quantity)
	{
		PlayerData.Coins -= item.cost * quantity;
		PlayerData.CoinsSpent += item.cost * quantity;
		PlayerData.Lifes += item.lifes * quantity;
		if(PlayerData.Lifes >= PlayerData.MAX_LIFES) {
			PlayerData.LifeRechargeTime = -1f;
		}
		
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
		
		coinsTextField.text = PlayerData.Coins.ToString();
		lifesTextField.text = PlayerData.Lifes.ToString();
		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
		if(item.cost > 0) {
			if(coinIcoAnim.isPlaying) {
				coinIcoAnim[coinIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			coinIcoAnim.Play();
			
			StartCoinSpentFx();
		}
		lifesIcoAnim[lifesIcoAnim.clip.name].normalizedTime = 0f;
		// Sample applies the first frame's pose immediately so the restart shows before Play
		// advances the clip.
		lifesIcoAnim.Sample();
		lifesIcoAnim.Play();
		// Refreshes one child per elixir, matching the shop elixirs page, which creates a child
		// for every elixir in list order.
		int itemsCount = InventoryManager.Instance.ElixirItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			scroller.holder.transform.GetChild(j).gameObject.GetComponent<ShopInventoryItem>().Refresh();
		}

		SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_ELIXIR);
		//Amazing flyer
		string[] titles = new string[] {
			Translator.Instance.GetText("well_done"),
			Translator.Instance.GetText("awesome"),
			Translator.Instance.GetText("great"),
			Translator.Instance.GetText("amazing")
		};
		gameManager.ShowAmazingFlyer(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), titles[UnityEngine.Random.Range(0, titles.Length)]);
		
		
		AudioManager.Instance.PlaySound("Bonus");
	}
	
	/// <summary>
	/// itemCount counts owned items only, which matches the child index on the inventory shurikens
	/// page because FillScroller created a child only for each owned item, in the same order. With
	/// owned flags [T,F,T], j=0 maps to child 0 and j=2 to child 1.
	/// </summary>
	public void  OnEquipRelease(Inventory.ShurikenItem item)
	{
		int itemCount = -1;
		
		int itemsCount = InventoryManager.Instance.ShurikenItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			if(InventoryManager.Instance.ShurikenItems[j].owned) {
				itemCount++;
				
				InventoryManager.Instance.ShurikenItems[j].equipped = InventoryManager.Instance.ShurikenItems[j].shurikenId == item.shurikenId;
				scroller.holder.transform.GetChild(itemCount).gameObject.GetComponent<ShopInventoryItem>().Refresh();
			}
		}
		
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
	}
	
	/// <summary>
	/// Same owned-position mapping as the shuriken overload, applied to the inventory scrolls page.
	/// </summary>
	public void  OnEquipRelease(Inventory.ScrollItem item)
	{
		int itemCount = -1;
		
		int itemsCount = InventoryManager.Instance.ScrollItems.Count;
		for(int j = 0; j < itemsCount; j++) {
			if(InventoryManager.Instance.ScrollItems[j].owned) {
				itemCount++;
				
				InventoryManager.Instance.ScrollItems[j].equipped = InventoryManager.Instance.ScrollItems[j].id == item.id;
				scroller.holder.transform.GetChild(itemCount).gameObject.GetComponent<ShopInventoryItem>().Refresh();
			}
		}
		
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);
		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();
	}
	
	
	
	/// <summary>
	/// Plays the optional root entry clip. It then jumps the close-doors clip to its end so the
	/// doors start shut while FillScroller builds the page. The doors open only if items exist.
	/// doorsClosing is not set, so Update does not refill a second time.
	/// </summary>
	void  PlayEnterAnim()
	{
		Animation anim = GetComponent<Animation>();
		if(anim != null) {
			anim.Play("ShopEnterAnim");
		}
		
		doorsAnim.Play("ShopInventoryCloseDoorsAnim");
		doorsAnim["ShopInventoryCloseDoorsAnim"].normalizedTime = 1f;
		
		
		
		
		FillScroller();
		
		if(scroller.ItemCount > 0) {
			doorsAnim.Play("ShopInventoryOpenDoorsAnim");
			AudioManager.Instance.PlaySound("SlidingDoorOpen");
		}
		interfaces.CheckShopInventoryTutorialCondition(pageCategory, pageType);
	}
	
	/// <summary>
	/// Stops both nav-bar icon animations so no bounce continues after leaving.
	/// </summary>
	void  PlayExitAnim()
	{
		lifesIcoAnim.Stop();
		coinIcoAnim.Stop();
	}
}
