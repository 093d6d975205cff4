/*
 * PlayEnterAnim draws the prize from GameManager and maps its category to a scroll category and a
 * text key. It adds the prize to the coins or to that scroll, saves under the player's id, then
 * writes the text.
 */
using UnityEngine;

// Shown after the daily rewarded video: draws the daily prize, grants it as the minigame reward does, saves, and
// shows what was won until its button closes it.
public class DailyRewardPopup : MonoBehaviour {
	public UITextField prizeTextField;

	public void PlayEnterAnim() {
		animation.Play();

		GameManager.MinigamePrize prize = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>().GetDailyRewardPrize();
		// Coins are the default: a category not matched below keeps NONE and is paid in coins.
		string textKey = "minigame_prize_coins";
		Inventory.SCROLL_CATEGORY category = Inventory.SCROLL_CATEGORY.NONE;
		switch(prize.prizeCategory) {
			case GameManager.MinigamePrizeCategory.SHIELDS:
				category = Inventory.SCROLL_CATEGORY.SHIELDS;
				textKey = "minigame_prize_shield";
				break;
			case GameManager.MinigamePrizeCategory.KUNAI:
				category = Inventory.SCROLL_CATEGORY.KUNAI;
				textKey = "minigame_prize_kunai";
				break;
			case GameManager.MinigamePrizeCategory.KUNAI_STORN:
				category = Inventory.SCROLL_CATEGORY.KUNAI_STORM;
				textKey = "minigame_prize_kunaistorm";
				break;
			case GameManager.MinigamePrizeCategory.DRAGON_SHURIKEN:
				category = Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN;
				textKey = "minigame_prize_dragonshuriken";
				break;
		}
		if(category == Inventory.SCROLL_CATEGORY.NONE) {
			PlayerData.Coins += prize.quantity;
			PlayerData.CoinsEarn += prize.quantity;
		}
		else {
			// The category must be a key of ScrollItemDictionary, or the indexer throws.
			Inventory.ScrollItem item = InventoryManager.Instance.ScrollItemDictionary[category];
			// Marks the scroll owned, so the prize can be the player's first of that kind.
			item.owned = true;
			item.quantity += prize.quantity;
		}
		PlayerData.Save(LoginManager.instance.PlayerId);

		// Each $ in the text becomes the quantity; a prize of 3 shields shows 3.
		prizeTextField.text = Translator.Instance.GetText(textKey).Replace("$", prize.quantity.ToString());
	}

	void OnCloseRelease(UIButton button) {
		AudioManager.Instance.PlaySound("Click");
		GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>().RemoveDailyPrizePopup();
	}
}
