/*
 * Spawns a bonus pickup prefab for a bonus type, plays its sounds and destroys it after five
 * seconds. Simple money requests first count toward a persistent counter and can be upgraded to
 * super money. NONE, or an unassigned prefab, yields null.
 */
using UnityEngine;

public class BonusManager : MonoBehaviour {
	public enum BonusType {
		NONE,
		MONEY_SIMPLE,
		MONEY_SUPER,
		ENERGY,
	}
	
	public GameObject bonusMoneySimplePrefab;
	public GameObject bonusMoneySuperPrefab;
	public GameObject bonusEnergyPrefab;
	public	static int bonusMoneyCounterThresold =	100;
	public	static int bonusMoneyRandom = 20;

	
	public GameObject SpawnBonus(BonusType bonusType, Vector3 pos, Quaternion rot) {
		GameObject go = null;

				
		// roll for money bonus super
		if (bonusType == BonusType.MONEY_SIMPLE) {
			
			PlayerData.bonusMoneyCounter++;

			// The counter must exceed 100, and Random.Range(0, 100) gives 0 to 99, so 20 of 100
			// values upgrade; e.g. the 101st simple bonus is the first to get a 20% chance.
			if( PlayerData.bonusMoneyCounter > bonusMoneyCounterThresold && Random.Range(0, 100) < bonusMoneyRandom){
				bonusType = BonusType.MONEY_SUPER;
				
				PlayerData.bonusMoneyCounter =0;
			}
			// Saved on every simple money request, whether or not it was upgraded.
			PlayerData.Save ( LoginManager.instance.PlayerId);
		}
		

		
		GameObject prefabToInstantiate = null;
		if(bonusType == BonusType.MONEY_SIMPLE) {
			prefabToInstantiate = bonusMoneySimplePrefab;
			AudioManager.Instance.PlaySound("Bonus");
		}
		else if(bonusType == BonusType.MONEY_SUPER) {
			prefabToInstantiate = bonusMoneySuperPrefab;
			AudioManager.Instance.PlaySound("Bonus");
			AudioManager.Instance.PlaySound("Combox2");
		}
		else if(bonusType == BonusType.ENERGY) {
			prefabToInstantiate = bonusEnergyPrefab;
			AudioManager.Instance.PlaySound("Bonus");
		}
		
		if(prefabToInstantiate != null) {
			GameObject clone = Instantiate(prefabToInstantiate, pos, rot) as GameObject;
			
			Animation animation = clone.GetComponent<Animation>();
			if(animation != null) {
				// Rewinds the spawn animation so each clone plays it from the start.
				animation["bonusSpawnAnimation"].normalizedTime = 0.0f;
				animation.Play("bonusSpawnAnimation");
			}
			
			go = clone;
			
			Destroy(clone, 5.0f); // destroy the object after X seconds
		}
		
		return go;
	}
}
