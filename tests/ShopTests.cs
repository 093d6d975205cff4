/*
 * Drives the shop and inventory pages end to end: each test saves player data into PlayerPrefs,
 * boots to the worlds page, taps buttons by name and checks the rendered page text, the front
 * popup, PlayerData and the saved keys. ToWorldsPage comes first in every test, since it builds
 * the save that every later step reads, and TapAndShow pairs each tap with enough host time for
 * doors and popups to settle. Purchases are checked both in memory (PlayerData and
 * InventoryManager items) and in PlayerPrefs under the signed-in id. The last test carries an
 * equipped shuriken into a mission and throws it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop and the inventory, from the worlds page's shop and inventory buttons.
public class ShopTests
{
	/// <summary>
	/// Every saved key is this id followed directly by the key name, as in Pid + "cheathere" or Pid
	/// + shurikenId + "_owned".
	/// </summary>
	static string Pid { get { return GooglePlayConnection.StandInPlayerId; } }

	// Saves the player's data the way the game keeps it (PlayerPrefs under the id the boot signs in with; coins count
	// as earned so the load's cheat check keeps them; the tutorials and the minigame offer already over), boots and
	// opens the worlds page.
	static void ToWorldsPage(int coins, params (string key, int value)[] saved)
	{
		// Both coin keys take the same amount, so the purchase test can read its 1000 loaded coins
		// minus a 500 cost.
		List<(string, int)> data = new List<(string, int)> { ("cheathere", coins), ("c_ea", coins) };
		foreach (string tutorial in new[] { "firstshop", "firstshopcoll", "firstshopscrolls", "firstshopelix", "firstshopcoinpack", "firstinvent", "firstinventshuri", "firstinventscrolls", "firstinventcoll" })
			data.Add(("tut_" + tutorial, 0));
		// Per-test pairs are added after the defaults, and the whole list is saved before the boot
		// reads it.
		data.AddRange(saved);
		Play.ToStartPage(Play.Saved(data.ToArray()));
		Play.ToWorlds();
	}

	// Taps a button and lets the doors or popup animations play.
	static string TapAndShow(string button, float seconds = 2)
	{
		Play.Tap(button);
		Host.Run(seconds);
		return GameHost.Show();
	}

	/// <summary>
	/// This is null when no popup is stacked, so Assert.Null(Front) checks that every popup has
	/// closed.
	/// </summary>
	static string Front { get { return UIManager.Instance.FrontPopup == null ? null : UIManager.Instance.FrontPopup.name; } }

	static Inventory.ShurikenItem Shuriken(Inventory.SHURIKEN_ID id) { return InventoryManager.Instance.ShurikenItemDictionary[id]; }

	[Fact]
	public void ShopAndInventoryOpenFromTheWorldsPageSwitchListsAndExitBack()
	{
		ToWorldsPage(1000);
		// The shop opens on the collections list, and the selected list's button renders disabled;
		// the later asserts use the same pattern for ScrollsBtn, CurrencyBtn and WeaponsBtn.
		string page = TapAndShow("shopBtn");
		Assert.Equal(GameInterface.ShopPage, Play.State);
		Assert.Contains("button CollectionsBtn (disabled)", page);
		Assert.Contains("text ItemNameTxt: Classic", page);
		Assert.Contains("text ItemNameTxt: Pottery", TapAndShow("arrowRightBtn"));

		page = TapAndShow("ScrollsBtn");
		Assert.Contains("button ScrollsBtn (disabled)", page);
		Assert.Contains("text ItemNameTxt: Dragon shuriken", page);
		Assert.Contains("text ItemNameTxt: Small elixir", TapAndShow("ElixirBtn"));
		Assert.Contains("text ItemNameTxt: Coin bag", TapAndShow("CurrencyBtn"));

		// InventoryBtn switches straight from the shop to the inventory, which opens on weapons
		// with the starting Shuriken equipped.
		page = TapAndShow("InventoryBtn");
		Assert.Contains("button WeaponsBtn (disabled)", page);
		Assert.Contains("text ItemNameTxt: Shuriken", page);
		Assert.Contains("button equippedBtn", page);
		// No scrolls are saved, so the inventory's scrolls list shows only its empty-list text.
		Assert.Contains("text NoScrollsLeftTXT: No scrolls available", TapAndShow("ScrollsBtn"));

		Play.Tap("ExitBtn");
		Play.UntilState(GameInterface.WorldsPage, 5);

		// The shop reopens on the list it was left on; Escape leaves it too.
		Assert.Contains("button CurrencyBtn (disabled)", TapAndShow("shopBtn"));
		Host.Key(KeyCode.Escape);
		Play.UntilState(GameInterface.WorldsPage, 5);
		// The inventory likewise reopens on scrolls, the list it showed before ExitBtn.
		Assert.Contains("button ScrollsBtn (disabled)", TapAndShow("inventoryBtn"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BuyingACollectionSpendsItsCostAndEquipsOneOfItsShurikensWhileADearerOneCannotBeBought()
	{
		ToWorldsPage(1000);
		TapAndShow("shopBtn");
		// item_0 is the Classic collection, and one second lets the confirm popup rise.
		TapAndShow("item_0/holder/buyBtn", 1);
		Assert.Equal("PopupPurchaseItemConfirm(Clone)", Front);
		string page = TapAndShow("confirmBtn");

		// 1000 - 500 leaves 500 coins and records 500 as spent, so the collection costs 500.
		Assert.Equal((500, 500), (PlayerData.Coins, PlayerData.CoinsSpent));
		Assert.Contains("text coinsTxt: 500", page);
		// Single fails unless exactly one Classic shuriken became owned, so the purchase grants
		// one member and not the whole family.
		Inventory.ShurikenItem bought = InventoryManager.Instance.ShurikenItems.Single(s => s.family == Inventory.SHURIKEN_FAMILY.CLASSIC && s.owned);
		// The bought shuriken replaces the starting one as the only equipped item.
		Assert.Equal(new[] { bought }, InventoryManager.Instance.ShurikenItems.Where(s => s.equipped));
		// The purchase is already in PlayerPrefs: 500 coins under the coin key, and both flags are
		// set for the bought id.
		Assert.Equal((500, 1, 1), (PlayerPrefs.GetInt(Pid + "cheathere"), PlayerPrefs.GetInt(Pid + bought.shurikenId + "_owned"), PlayerPrefs.GetInt(Pid + bought.shurikenId + "_equipped")));
		Assert.Equal("ShopCollectionFrame(Clone)", Front);
		// Five seconds let the collection frame finish showing before ExitBtn is tapped.
		Host.Run(5);
		TapAndShow("ExitBtn");
		Assert.Null(Front);

		// Pottery costs 750: its buy button is disabled and a tap on it opens nothing.
		Assert.Equal(UIButton.StateType.Disabled, GameHost.FindButton("item_1/holder/buyBtn").State);
		TapAndShow("item_1/holder/buyBtn", 1);
		Assert.Null(Front);
		Assert.Equal(500, PlayerData.Coins);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CollectionViewerEquipsAnOwnedMemberAndShares()
	{
		ToWorldsPage(0, ("SHURIKEN_CLASSIC_1_owned", 1), ("SHURIKEN_CLASSIC_2_owned", 1), ("inventoryCat", 2));
		TapAndShow("inventoryBtn");
		TapAndShow("item_0/holder/showCollectionBtn");
		Assert.Equal("ShopCollectionFrame(Clone)", Front);

		// In the collection frame, Item3 equips SHURIKEN_BASE and Item2 equips SHURIKEN_CLASSIC_2,
		// as the asserts below show.
		TapAndShow("Item3/ico", 0.5f);
		Assert.True(Shuriken(Inventory.SHURIKEN_ID.SHURIKEN_BASE).equipped);
		TapAndShow("Item2/ico", 0.5f);
		// Equipping through the viewer unequips the previous shuriken, so Classic 2 ends up as the
		// only equipped id.
		Assert.Equal(new[] { Inventory.SHURIKEN_ID.SHURIKEN_CLASSIC_2 }, InventoryManager.Instance.ShurikenItems.Where(s => s.equipped).Select(s => s.shurikenId));

		// The share text goes to the console, so it is captured here; the finally restores the
		// console even if the tap throws, so later tests keep their output.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { TapAndShow("ShareBtn", 0.5f); }
		finally { Console.SetOut(console); }
		Assert.Contains("Share stand-in: New collection!: I completed the Classic collection!", log.ToString());

		TapAndShow("ExitBtn");
		Assert.Null(Front);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ScrollQuantityIsBoundedByCoinsAndAddsToTheKeptCount()
	{
		// The player starts with 400 coins and 3 Dragon scrolls already owned.
		ToWorldsPage(400, ("shopCat", 0), ("scroll_dragonshuriken_owned", 1), ("scroll_dragonshuriken_quantity", 3));
		TapAndShow("shopBtn");
		TapAndShow("item_0/holder/buyBtn", 1);
		Assert.Equal("PopupPurchaseConfirm(Clone)", Front);
		// A lessBtn tap at quantity 1 leaves it at 1, so the quantity does not drop below one.
		TapAndShow("lessBtn", 0.2f);
		Assert.Contains("text quantityTxt: 1", GameHost.Show());
		TapAndShow("moreBtn", 0.2f);
		// Each scroll costs 150 here: 2 cost 300, and a third would bring the cost to 450, past
		// the 400 coins. So moreBtn is disabled and this second tap changes nothing.
		string popup = TapAndShow("moreBtn", 0.2f);
		Assert.Contains("text quantityTxt: 2", popup);
		Assert.Contains("text costTxt: 300", popup);
		Assert.Contains("button moreBtn (disabled)", popup);
		TapAndShow("confirmBtn");

		Inventory.ScrollItem dragon = InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN];
		// 400 - 300 leaves 100 coins; the 2 bought add to the 3 kept, giving 5, and the scroll
		// becomes equipped.
		Assert.Equal((100, 5, true), (PlayerData.Coins, dragon.quantity, dragon.equipped));
		Assert.Equal((5, 1), (PlayerPrefs.GetInt(Pid + "scroll_dragonshuriken_quantity"), PlayerPrefs.GetInt(Pid + "scroll_dragonshuriken_equipped")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ElixirAddsLivesAndStopsTheRechargeAtTheCap()
	{
		// The player starts with 300 coins, 1 life and a saved lrt of 60, which loads as a running
		// recharge, as the next line checks.
		ToWorldsPage(300, ("shopCat", 2), ("lifes", 1), ("lrt", 60));
		Assert.True(PlayerData.LifeRechargeTime > 0);
		TapAndShow("shopBtn");
		TapAndShow("item_1/holder/buyBtn", 1);
		TapAndShow("confirmBtn");

		// 300 - 250 leaves 50 coins and 1 life becomes 4; the recharge time is then -1, ending the
		// running recharge.
		Assert.Equal((50, 4, -1f), (PlayerData.Coins, PlayerData.Lifes, PlayerData.LifeRechargeTime));
		Assert.Contains("text lifesTxt: 4", GameHost.Show());
		Assert.Equal(4, PlayerPrefs.GetInt(Pid + "lifes"));
		Assert.Empty(Host.Errors);
	}

	// The shuriken itself comes only from the native +1 button, which the player taps through the host.
	[Fact]
	public void GooglePlusShurikenIsGrantedByThePlusButtonAndNotByCancel()
	{
		// The player has no coins, so the shuriken can come only through the +1 flow.
		ToWorldsPage(0);
		TapAndShow("shopBtn");
		// Four arrow taps move the collections list from item_0 to item_4.
		for (int i = 0; i < 4; i++)
			TapAndShow("arrowRightBtn", 1);
		TapAndShow("item_4/holder/getItBtn", 1);
		Assert.Equal("PopupGooglePlusConfirm(Clone)", Front);
		// Cancel closes the confirm popup and grants nothing.
		TapAndShow("cancelBtn", 1);
		Assert.Null(Front);
		Assert.False(Shuriken(Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN).owned);

		Assert.Contains("button PlusOneButton", TapAndShow("item_4/holder/getItBtn", 1));
		// The +1 button closes the popup, and it both grants and equips the shuriken.
		TapAndShow("PlusOneButton", 1);
		Assert.Null(Front);
		Assert.True(Shuriken(Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN).owned);
		Assert.True(Shuriken(Inventory.SHURIKEN_ID.GOOGLEPLUS_SHURIKEN).equipped);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShurikenEquippedInTheInventoryIsKeptAndThrownInTheNextMission()
	{
		// The player owns Classic 1, which is listed as item_1 in the weapons list.
		ToWorldsPage(0, ("SHURIKEN_CLASSIC_1_owned", 1));
		TapAndShow("inventoryBtn");
		Assert.Contains("button equipBtn", TapAndShow("item_1/holder/equipBtn"));
		Assert.Equal((false, true), (Shuriken(Inventory.SHURIKEN_ID.SHURIKEN_BASE).equipped, Shuriken(Inventory.SHURIKEN_ID.SHURIKEN_CLASSIC_1).equipped));
		// The equip swap is saved right away: the base flag is 0 and the Classic 1 flag is 1.
		Assert.Equal((0, 1), (PlayerPrefs.GetInt(Pid + "SHURIKEN_BASE_equipped"), PlayerPrefs.GetInt(Pid + "SHURIKEN_CLASSIC_1_equipped")));
		Play.Tap("ExitBtn");
		Play.UntilState(GameInterface.WorldsPage, 5);

		Play.Mission(0, 0);
		// Assert.Same checks the reference: the database's first equipment slot holds the very
		// prefab of the equipped shuriken.
		Assert.Same(Shuriken(Inventory.SHURIKEN_ID.SHURIKEN_CLASSIC_1).prefab, ShurikenDatabase.Instance.shurikenEquipments[0].prefab);
		// A swipe from near the bottom centre up to 60% of the screen height throws the shuriken,
		// and the thrown object is then found among the host's objects by its Shuriken id.
		GameHost.Swipe(new Vector2(Screen.width * 0.5f, 40), new Vector2(Screen.width * 0.5f, Screen.height * 0.6f));
		Assert.Contains(Host.Objects, o => o.activeInHierarchy && o.GetComponent<Shuriken>() != null && o.GetComponent<Shuriken>().shurikenId == Inventory.SHURIKEN_ID.SHURIKEN_CLASSIC_1);
		Assert.Empty(Host.Errors);
	}
}
