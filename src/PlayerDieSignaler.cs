/*
 * Watches the Health component every frame and tells the GameManager once when the player dies; a
 * level start clears that once-only flag and restores full health.
 */
using UnityEngine;

public class PlayerDieSignaler : MonoBehaviour
{
	GameManager gameManager;
	Health health;
	bool	dead;
	
	void Awake()
	{
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		health = GetComponent<Health>();
		dead = false;
	}
	
	void Update()
	{
		if (!dead && health.Dead)
		{
			dead = true;
			gameManager.PlayerDie();
		}
	}
	
	
	void OnLevelStarted()
	{
		dead = false;
		health.Lifes = 3;
		health.HitsCount = health.hitsForLossLife;
		health.Dead = false;
		health.isEnabled = true;
	}
}
