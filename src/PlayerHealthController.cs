/*
 * Reacts to hits on the player's Health while the game is in the Playing state. It shakes the
 * camera in proportion to damage, starts a 2D hit effect, plays an ouch sound, and applies a time
 * penalty on window bonus missions. On level start it turns health off for both bonus mission
 * types, so hits there cannot kill the player.
 */
using UnityEngine;

public class PlayerHealthController : MonoBehaviour
{
	CameraStepMovementController	cameraStepMovementController;
	GameInterface					gameInterface;
	GameManager						gameManager;
	
	
	void Awake()
	{
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		cameraStepMovementController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraStepMovementController>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
	}
	
	void	OnHit(Health.HitData hitData)
	{
		if (gameManager.GameState != GameManager.GameStates.Playing)
			return;
		
		float	currentTime = TimeManager.GetTime;
		
		// Launch camera shake to indicate hit
		if (hitData.hitBy != Health.HitBy.INNOCENT_HIT)
		{
			// Speed and amplitude grow with damage but are capped before the bomb doubling, so
			// damage 4 gives speed 6 and amplitude 1, while a damage 8 bomb gives speed 10 (12
			// capped) doubled to 20 and amplitude 2.
			float	shakeSpeed = hitData.hitDamageValue*1.5f;
			if (shakeSpeed > 10.0f) shakeSpeed = 10.0f;

			float	shakeAmpl = hitData.hitDamageValue*0.25f;
			if (shakeAmpl > 5.0f) shakeAmpl = 5.0f;

			if (hitData.hitBy == Health.HitBy.BOMB)
				shakeSpeed *= 2.0f;
			
			CameraStepMovementController.ShakeData	shakeData = new CameraStepMovementController.ShakeData(currentTime, shakeAmpl, shakeSpeed, true);
			cameraStepMovementController.StartShake(shakeData);
		}

		// The argument is true only for hits that are neither innocent nor bomb hits; innocent
		// hits still reach this call, just without a camera shake.
		gameInterface.StartHitFx2dEffect((hitData.hitBy != Health.HitBy.INNOCENT_HIT && hitData.hitBy != Health.HitBy.BOMB));
		
		// Once any game-over type is set, the sound and the time penalty are skipped, but the
		// shake and effect above still run.
		if (gameManager.GameOverType == GameManager.GameOverTypes.None)
		{
			AudioManager.Instance.PlaySound("PlayerOuch");

			if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS)
			{
				gameManager.OnTimePenalty();
			}
		}
		
		if (GameManager.ArrowHintEnabled && hitData.hitBy != Health.HitBy.INNOCENT_HIT)
			gameManager.CheckTutorialAvoidHits();
	}
	
	void OnLevelStarted()
	{
		WorldConfiguration.Mission			mission = WorldConfiguration.CurrentMission;
		bool	enableHealth = !(mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES ||
								 mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS);
		gameObject.GetComponent<Health>().isEnabled = enableHealth;
	}
}
