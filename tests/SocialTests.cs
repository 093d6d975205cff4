/*
 * Checks the sign-in, achievement, cloud-save and billing wrappers. The tests cover a guest's
 * saved progress moving to the signed-in id, a counted achievement unlocking at its total, a cloud
 * copy that differs from the local data raising the choice popup, and a coin pack crediting coins
 * only once paid. StartGame boots and waits for GameManager.GameStarted, and a second boot on the
 * same data path reads the save the first boot left.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

// Sign-in, achievements, cloud save and purchases, through the game's wrappers over the stand-ins.
public class SocialTests
{
	// Boots scene startup as the example does and runs frames until the game has started.
	static GameInterface StartGame(string dataPath)
	{
		Play.Boot(dataPath);
		Play.Until(() => GameManager.GameStarted, 100, "game started");
		return Play.Interface;
	}

	[Fact]
	public void GuestProgressGoesToThePlayerWhoSignsIn()
	{
		Play.Boot();
		Assert.Equal("guest", LoginManager.instance.PlayerId);
		PlayerData.Load(LoginManager.instance.PlayerId);
		PlayerData.CoinsEarn = 40;
		PlayerData.Coins = 40;
		PlayerData.Save(LoginManager.instance.PlayerId);
		// Keys are the player id plus the name with no separator, so the guest's coins sit under
		// "guestcheathere".
		Assert.Equal(40, PlayerPrefs.GetInt("guestcheathere"));

		// Init signs in, and the asserts show the guest's saved coins moved to the signed-in id
		// and the guest key deleted.
		LoginManager.instance.Init();

		string player = GooglePlayConnection.StandInPlayerId;
		Assert.True(LoginManager.instance.IsReady);
		Assert.True(LoginManager.instance.IsPlayerConnected);
		Assert.Equal(player, LoginManager.instance.PlayerId);
		Assert.Equal(40, PlayerPrefs.GetInt(player + "cheathere"));
		Assert.False(PlayerPrefs.HasKey("guestcheathere"));
	}

	[Fact]
	public void CountedAchievementIsReportedWhenItsTotalReachesTheThreshold()
	{
		Play.Boot();
		LoginManager.instance.Init();
		AchievementsManager.instance.Init();

		AchievementsManager.instance.NotifyManekiNeko(6);
		Assert.False(GooglePlayManager.instance.IsAchievementUnlocked("achievement_maneki_neko_10"));
		// 6 + 4 reaches 10: six alone did not unlock the achievement, but the running total does.
		AchievementsManager.instance.NotifyManekiNeko(4);
		Assert.True(GooglePlayManager.instance.IsAchievementUnlocked("achievement_maneki_neko_10"));
	}

	// The cloud copy is saved on a device with German dates and read on one with American dates.
	[Fact]
	public void CloudSnapshotThatDiffersReachesTheChoicePopup()
	{
		// The culture is process-wide, so the finally restores it even when an assert fails.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			string dataPath = Play.Boot();
			Play.Until(() => GameManager.GameStarted, 100, "game started");
			// The cloud copy gets 100 coins; the local progress then spends them.
			PlayerData.CoinsEarn += 100;
			PlayerData.Coins += 100;
			PlayerData.Save(LoginManager.instance.PlayerId);
			GoogleSavedGameManager.instance.SaveGame();
			// The culture is switched before the local spend, so the second boot reads the save
			// with en-US.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			PlayerData.CoinsSpent += 100;
			PlayerData.Coins -= 100;
			PlayerData.Save(LoginManager.instance.PlayerId);

			// A second boot on the same data path compares the cloud copy with the local save,
			// which now has 100 fewer coins.
			StartGame(dataPath);

			PopupGoogleSavedGames popup = (PopupGoogleSavedGames)UnityEngine.Object.FindObjectOfType(typeof(PopupGoogleSavedGames));
			Assert.NotNull(popup);
			Assert.True(popup.gameObject.activeSelf);
			// The cloud copy's "co" entry holds, as a string, the coins from before the spend: the
			// local coins + 100.
			Assert.Equal((PlayerData.Coins + 100).ToString(), popup.cloudGame["co"]);
			Assert.Empty(Host.Errors);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void CoinPackPurchaseEndsUnpaidUnlessATestPaysIt()
	{
		GameInterface gameInterface = StartGame(null);
		gameInterface.GoToShop(ShopPageController.PageType.SHOP);
		Host.Run(1f);
		int coins = PlayerData.Coins;
		Inventory.CoinPackItem pack = InventoryManager.Instance.CoinPackItems[0];

		// With no payment marked, the buy ends with the coins unchanged and the feedback popup
		// reporting not paid.
		gameInterface.GetShopPageController().OnBuyRelease(pack);
		Host.Run(0.5f);

		Assert.Equal(coins, PlayerData.Coins);
		PopupPurchasingFeedback feedback = (PopupPurchasingFeedback)UnityEngine.Object.FindObjectOfType(typeof(PopupPurchasingFeedback));
		Assert.Contains("not paid", feedback.feedbackTextfield.text);

		// SetPaidForTest marks this pack's id as paid, so the same buy now credits coins.
		Billing.SetPaidForTest(pack.id);
		gameInterface.GetShopPageController().OnBuyRelease(pack);
		Host.Run(0.5f);
		Assert.True(PlayerData.Coins > coins);
	}
}
