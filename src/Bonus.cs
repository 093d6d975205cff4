/*
 * Forwards the pickup to the game manager callback that matches its bonus type; NONE does nothing.
 */
using UnityEngine;

public class Bonus : MonoBehaviour {
	public BonusManager.BonusType bonusType;
	
	void GiveBonus() {
		GameManager gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		
		if(bonusType == BonusManager.BonusType.ENERGY)
			gameManager.OnBonusEnergy(gameObject);
		else if(bonusType == BonusManager.BonusType.MONEY_SUPER)
			gameManager.OnBonusMoneySuper(gameObject);
		else if(bonusType == BonusManager.BonusType.MONEY_SIMPLE)
			gameManager.OnBonusMoneySimple(gameObject);
	}
}
