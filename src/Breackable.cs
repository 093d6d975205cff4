/*
 * Swaps an intact object for its broken version when it is hit by a player shuriken or a damage
 * effect, spawning a bonus that faces the camera and updating the break counter. Renderer
 * visibility doubles as the broken flag, so an object breaks once until OnRestart restores it.
 * OnLevelStarted must run before any hit, since it fetches the game manager.
 */
using UnityEngine;

public class Breackable : MonoBehaviour {
	public GameObject broken;
	public ParticleSystem brokenFx;
	public BonusManager.BonusType bonusType;
	
	[System.NonSerialized]
	public GameObject bonusFlyer3D;
	
	GameManager gameManager;

	void Awake() {	
		bonusFlyer3D = null;
	}
	
	public void OnLevelStarted() {
		broken.renderer.enabled = false;
		
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
	}
	
	void OnRestart() {
		renderer.enabled = true;
		broken.renderer.enabled = false;
		collider.enabled = true;
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.transform.CompareTag("shuriken")) {
			Shuriken s = other.gameObject.GetComponent<Shuriken>();
			if(!s.IsEnemyShuriken) {
				// Marks the player shuriken as having hit a target; enemy shurikens pass through
				// without breaking anything.
				other.gameObject.GetComponent<Shuriken>().hitTarget = true;
				Broke();
			}
		} else if(other.gameObject.name.Contains("damageEffect")) {
			Broke();
		}
	}
		
	void Broke() {
		// The visibility guard makes repeated hits harmless.
		if(renderer.enabled) {
			renderer.enabled = false;
			broken.renderer.enabled = true;
			brokenFx.Play();
			
			collider.enabled = false;
			
			// look at camera
			Vector3 lookAt = (gameManager.GetGameCamera().transform.position - transform.position).normalized;
			
			bonusFlyer3D = gameManager.GetBonusManager().SpawnBonus(bonusType, transform.position, Quaternion.LookRotation(lookAt));
			
			gameManager.BreakableDone ++;
			gameManager.hudPageController.UpdateBreakablesCounter(gameManager.BreakableDone);
			
			// Sounds
			AudioManager.Instance.Play3DSound(gameObject, (gameObject.name.StartsWith("vase")) ? "VaseSmash" : "LanternSmash", false);
		}
	}
	
	public bool IsBroken() {
		return !renderer.enabled;
	}
}
