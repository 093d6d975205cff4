/*
 * Maps keyboard keys to game actions. Keys 1 and 2 broadcast BeginRallenty and StopRallenty across
 * the level, 3 sets the time multiplier, and 4 logs the camera's velocity. Keys 5 and 6 change
 * lives, 7 sends PlayerDie, and 8 resets and saves player data. A clears the wave and moves the
 * camera on, and S sets lives to 200 and raises the minigame error limit.
 */
using UnityEngine;

public class CheatsManager : MonoBehaviour {
	protected GameManager gameManager;
		
	private void HandleCheats() {
		if( Input.GetKeyDown("1") ) {
			LevelRoot.Instance.BroadcastMessage( "BeginRallenty",
					new RallentyManager.RallentyData( 0.25f, 0.0f ),
					SendMessageOptions.DontRequireReceiver );
		}
		if( Input.GetKeyDown("2") ) {
			LevelRoot.Instance.BroadcastMessage( "StopRallenty",
					SendMessageOptions.DontRequireReceiver );
		}
		if( Input.GetKeyDown("3") ) {
			TimeManager.Instance.TimeSource.TimeMultiplier = 3.0f;
		}
		if( Input.GetKeyDown("4") ) {
			Debug.Log("VEL: " + GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameCamera>().rigidbody.velocity);
		}
		if( Input.GetKeyDown("5") ) {
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Health>().Lifes += 1;
		}
		if( Input.GetKeyDown("6") ) {
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Health>().Lifes -= 1;
		}
		
		if( Input.GetKeyDown("7") ) {
			GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>().SendMessage( "PlayerDie" );
		}
		if( Input.GetKeyDown("8") ) {
			PlayerData.Reset();
			PlayerData.Save( LoginManager.instance.PlayerId );
		}
		
		if( Input.GetKeyDown(KeyCode.A) ) {
			// The current wave is cleared first, and then the camera is stepped forward, so the
			// level advances by one step.
			GameObject.FindGameObjectWithTag("gameManagers").GetComponent<EntityManager>().ClearActualWave();
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraStepMovementController>().GoToNextStep();
		}
		
		if( Input.GetKeyDown(KeyCode.S) ) {
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Health>().Lifes = 200;
			// The null check lets S work when no MinigameLaunchManager instance exists.
			if( MinigameLaunchManager.Instance != null )
				MinigameLaunchManager.Instance.maxErrors = 100;
		}
	}
		
	private void OnLevelStarted() {
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
	}
}
