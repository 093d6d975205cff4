/*
 * Runs each level session and the player's saved progress around it. It starts the services in a
 * fixed order, moves the level through its states, scores kills and sends the player to the next
 * page when a level ends. Update does the timing: once the one-time start coroutine sets
 * GameStarted, it recharges lives outside levels and moves gameState from Intro to Playing to
 * Ending, timing flyers, fades and page changes from levelEndTime. Gameplay objects report events
 * through the Notify* and On* methods, which update session counters, the combo manager and
 * levelScore. The level-start handlers must run first, because they create the weapon lists and
 * cache the managers that these methods use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ANMiniJSON;

public class GameManager : MonoBehaviour {

	public static string version = "VER.1.4";

	/// <summary>
	/// Set true only at the end of StartGameCoroutine; until then Update sends only its first-frame
	/// messages and returns.
	/// </summary>
	public static bool GameStarted;

	public int MaxLifes = 3;
	/// <summary>
	/// 4*60 = 240, copied into PlayerData.RECHARGE_LIFE_TIME in Start, so edits in the inspector
	/// apply only from the next Start.
	/// </summary>
	public float RechargeLifeTime = 4*60;

	// score, star reward
	public int RewardStar1Score = 100;
	public int RewardStar2Score = 200;
	public int RewardStar3Score = 300;

	public int RewardBossCoinsPrize = 100;

	/// <summary>
	/// Read by GetEnemyDeadScore. A category not listed there scores 0, and a zero score also skips
	/// the combo increase and the score flyer in NotifyEnemyDead.
	/// </summary>
	public int NINJA_BLUE_Score = 2;
	public int NINJA_GREEN_Score = 4;
	public int NINJA_RED_Score = 6;
	public int KUNOICI1_Score = 8;
	public int KUNOICI2_Score = 8;

	public Color LifeRestoredColor = Color.white;
	public Color BonusFlyerColor = Color.white;
	/// <summary>
	/// Added to bonusMoneyCollected for each super bonus, while a simple bonus adds only 1.
	/// </summary>
	public int SuperBonusCoinsBonus = 50;
	public Color SuperBonusFlyerColor = Color.white;
	public Color InnocentHitColor = Color.white;

	[HideInInspector]
	public bool HaveToProposeMinigame;
	public int InviteToShopCoinThreshold = 3000;

	/// <summary>
	/// Update moves through these as Init to Intro (NewSession) to Playing (StartGameplay) to
	/// Ending (level end methods), then back to Init after the end sequence or on quit or restart.
	/// </summary>
	public enum GameStates {Init, Intro, Playing, Ending};
	/// <summary>
	/// Set together with gameState = Ending by the level end methods. Update reads it to choose the
	/// failed or completed flyer and the cinema bars.
	/// </summary>
	public enum GameOverTypes {None, Timeout, Energy, Finished, EndMinigame};
	
	public struct EndDragData {
		public string fingerId;
		public RaycastHit raycastHit; 
	}

	public GameStates GameState {
		get { return gameState; }
	}

	public float GameplayTime {
		get { return gameplayTime; }
	}

	public GameOverTypes GameOverType {
		get { return gameOverType; }
		set { gameOverType = value; }
	}

	public float StartGameplayTime {
		get { return startGameplayTime; }
	}

	/// <summary>
	/// Null until OnLevelStarted creates the list. The Notify*Launch methods and ClearEnemyWeapons
	/// need that to have happened.
	/// </summary>
	public List<GameObject> EnemyShurikenLaunched {
		get { return enemyShurikenLaunched; }
	}

	public List<GameObject> EnemyBombLaunched {
		get { return enemyBombLaunched; }
	}

	public int LevelScore {
		get { return levelScore; }
		set { levelScore = value; }
	}

	public int ShurikenLaunchedCount {
		get { return shurikenLaunchedCount; }
		set { shurikenLaunchedCount = value; }
	}

	public int ShirikenGoodHitCount {
		get { return shirikenGoodHitCount; }
		set { shirikenGoodHitCount = value; }
	}

	public int EnemyWeaponsHitCount {
		get { return enemyWeaponsHitCount; }
	}

	public int InnocentsHitsCount {
		get { return innocentsHitCount; }
	}

	public int ComboCount {
		get { return comboCount; }
	}

	public int KunaiLaunchedCount {
		get { return kunaiLaunchedCount; }
		set { kunaiLaunchedCount = value; }
	}

	public int KunaiGoodHitCount {
		get { return kunaiGoodHitCount; }
		set { kunaiGoodHitCount = value; }
	}

	public int BombLaunchedCount {
		get { return bombLaunchedCount; }
		set { bombLaunchedCount = value; }
	}

	public int EnemySpawned {
		get { return enemySpawned; }
		set { enemySpawned = value; }
	}
	
	public int EnemyKilled {
		get { return enemyKilled; }
		set { enemyKilled = value; }
	}

	public int BreakableDone {
		get { return breakableDone; }
		set { breakableDone = value; }
	}
	
	public int BreakableTot {
		get { return breakableTot; }
	}

	public int MaxComboReached {
		get { return maxComboReached; }
	}

	public int BonusMoneyCollected {
		get { return bonusMoneyCollected; }
	}

	/// <summary>
	/// Returns the value cached in OnLevelStarted_Managers, so it is null before a level has
	/// started.
	/// </summary>
	public CullingRoomManager GetGullingRoomManager() {
		return cullingRoomManager;
	}
	
	public ComboManager GetComboManager() {
		return comboManager;
	}

	public BonusManager GetBonusManager() {
		return bonusManager;
	}

	public GameCamera GetGameCamera() {
		return gameCamera;
	}

	/// <summary>
	/// A successful rewarded video grants one life. Reaching the maximum sets LifeRechargeTime to
	/// -1, which Update reads as no recharge pending and so stops the timer.
	/// </summary>
	public void UnityAdsRewardedVideoResult(bool success) {
		if (success) {
			// +1 vita
			PlayerData.Lifes++;
			if (PlayerData.Lifes >= PlayerData.MAX_LIFES) {
				PlayerData.LifeRechargeTime = -1f;
			}
			PlayerData.Save(LoginManager.instance.PlayerId);

			// Flyer amazing message user has won a vita by watching a video!
			string[] amazingList = new string[] {Translator.Instance.GetText("well_done"), Translator.Instance.GetText("awesome"), Translator.Instance.GetText("great"), Translator.Instance.GetText("amazing")};
			ShowAmazingFlyer(new Vector2(Screen.width*0.5f, Screen.height*0.5f), amazingList[UnityEngine.Random.Range(0, amazingList.Length)]);
			
			// Reuses the time-recharge message so listeners refresh their life display the same
			// way for both sources.
			LevelRoot.Instance.BroadcastMessage("OnLifeRechargedByTime", SendMessageOptions.DontRequireReceiver);
		}
		
		// Runs on success and on failure, so the no-lives popup closes whatever the video result.
		gameInterface.RemoveNoLifesLeftPopup();	
	}

	public void UnityAdsRewardedDailyVideoResult(bool success) {
		if (success) {
			// The "o" format writes a round-trip ISO 8601 timestamp, which DateTime.Parse can read
			// back without loss.
			PlayerData.DailyVideoRewardTime = DateTime.Now.ToString("o");
			PlayerData.Save(LoginManager.Instance.PlayerId);

			gameInterface.ShowDailyRewardPrizePopup();	
		}
	}

	/// <summary>
	/// Shows the popup at most once per session, because InitializeSession clears
	/// avoidWeaponsHitShown.
	/// </summary>
	public void CheckTutorialAvoidHits() {
		if (!avoidWeaponsHitShown) {
			avoidWeaponsHitShown = true;
			gameInterface.ShowTutorialAvoidWeaponsHitPopup();
		}
	}

	public void OnEnemyWeaponHit() {
		enemyWeaponsHitCount++;
	}

	/// <summary>
	/// Any hit from a kunai launch deletes its entry in kunaiLaunchResults, so later misses from
	/// that launch no longer reach the combo reset in NotifyShurikenMissed.
	/// </summary>
	public void NotifyEnemyHit(GameObject enemyGo, Shuriken shuriken) {
		if (shuriken.IsKunai) {
			kunaiLaunchResults.Remove(shuriken.ShotStartTime.ToString());
		}
	}

	/// <summary>
	/// Dictionary indexer, so a category missing from ScrollItemDictionary throws
	/// KeyNotFoundException.
	/// </summary>
	public float GetSpecialWeaponElapsedTime(Inventory.SCROLL_CATEGORY cat) {
		return InventoryManager.Instance.ScrollItemDictionary[cat].duration;
	}

	#region score management methods
	/// <summary>
	/// Star ids other than 1, 2 or 3 return 0.
	/// </summary>
	public int GetStarScore(int starId) {
		int score = 0;

		switch(starId) {
			case 1:
				score = RewardStar1Score;
				break;
			case 2:
				score = RewardStar2Score;
				break;
			case 3:
				score = RewardStar3Score;
				break;
		}
		return score;
	}

	private int GetEnemyDeadScore(EntityManager.EntityCategory category) {
		int enemyDeadScore = 0;
		switch(category) {
			case EntityManager.EntityCategory.NINJA_BLUE:
				enemyDeadScore = NINJA_BLUE_Score;
				break;
			case EntityManager.EntityCategory.NINJA_GREEN:
				enemyDeadScore = NINJA_GREEN_Score;
				break;
			case EntityManager.EntityCategory.NINJA_RED:
				enemyDeadScore = NINJA_RED_Score;
				break;
			case EntityManager.EntityCategory.KUNOICI1:
				enemyDeadScore = KUNOICI1_Score;
				break;
			case EntityManager.EntityCategory.KUNOICI2:
				enemyDeadScore = KUNOICI2_Score;
				break;
		}
		return enemyDeadScore;
	}

	public void NotifySamuraiBossDead(GameObject enemyGo) {
		LevelCompleted();
	}
	
	/// <summary>
	/// Splits kills into innocents, bonus-window enemies and normal enemies. Innocents cost the
	/// combo and feed counters. Window enemies only add time. Normal enemies build the combo and
	/// add score times the combo.
	/// </summary>
	public void NotifyEnemyDead(GameObject enemyGo) {
		Entity entity = enemyGo.GetComponent<Entity>();

		if (entity.Innocent) {
			// innocent counter
			if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT) {
				Vector2 flyerPos = Vector2.zero;
				// Projects a point 0.7 units above the victim to screen, converts it to UI units
				// and clamps it to a ±3.2 by ±1.8 box so the flyer stays in that area.
				Vector3 p = gameCamera.camera.WorldToScreenPoint(enemyGo.transform.position + Vector3.up*0.7f);
				flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
				flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -3.2f), 3.2f);
				flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -1.8f), 1.8f);
				
				GameObject flyer = gameInterface.AddFlyer("UI/Flyer/InnocentHitFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
				UITextField flyerTxt = flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>();
				flyerTxt.text = Translator.Instance.GetText("innocent_hit_flyer");
				flyerTxt.color = InnocentHitColor;

				// comboCount counts combos of 2 or more that were broken, not kills. It is read
				// before ResetCombo clears the value.
				if (comboManager.ComboValue >= 2) {
					comboCount++;
				}
				comboManager.ResetCombo();
			}
			
			// Counted in every mission type, while the flyer, combo reset and collectable counter
			// apply only to DEFAULT missions.
			innocentsHitCount++;
			
			if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT) {
				Health.HitData hitData = enemyGo.GetComponent<Health>().DeadHitData;
				if (hitData.hitBy == Health.HitBy.SHURIKEN) {
					// Only kills by a shuriken other than the base one or NONE count toward the
					// collectable counter sent to achievements.
					if (hitData.shurikenId != Inventory.SHURIKEN_ID.SHURIKEN_BASE && hitData.shurikenId != Inventory.SHURIKEN_ID.NONE) {
						innocentsHitCountWithCollectable++;
					}
				}
			}
			
			// ArrowHintEnabled is true only on the first level, so this tutorial appears there at
			// most once per session.
			if (ArrowHintEnabled && !avoidInnocentHitShown) {
				avoidInnocentHitShown = true;
				gameInterface.ShowTutorialAvoidHitInnocentsPopup();
			}
		}
		else {
			// In bonus-window missions an enemy kill gives time only: no boss notice, combo or
			// score.
			if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) {
				OnTimeBonusForEnemyDead(enemyGo);
			}
			// normal enemy
			else {
				EntityManager.EntityCategory category = entity.Category;
				// notify dead to boss manager
				if (category == EntityManager.EntityCategory.NINJA_BOSS || category == EntityManager.EntityCategory.KUNOICI_BOSS) {
					if (LevelBossManager.Instance != null) {
						LevelBossManager.Instance.OnBossDead();
					}
				}
				
				int enemyDeadScore = GetEnemyDeadScore(category);
				// Unscored categories get no combo, no collectable count and no flyer.
				if (enemyDeadScore > 0) {
					Health.HitData hitData = enemyGo.GetComponent<Health>().DeadHitData;
					// Shuriken, kunai and kunai-storm kills each raise the combo outside
					// BONUS_BOSS missions. Only shuriken kills with a collectable shuriken add to
					// enemyKillerWithCollectable.
					if (hitData.hitBy == Health.HitBy.SHURIKEN) {
						if (WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.BONUS_BOSS) {
							comboManager.IncreaseCombo();
						}

						if (hitData.shurikenId != Inventory.SHURIKEN_ID.SHURIKEN_BASE && hitData.shurikenId != Inventory.SHURIKEN_ID.NONE) {
							enemyKillerWithCollectable++;
						}
					}
					else if (hitData.hitBy == Health.HitBy.KUNAI) {
						if (WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.BONUS_BOSS) {
							comboManager.IncreaseCombo();
						}
					}
					else if (hitData.hitBy == Health.HitBy.KUNAI_STORM) {
						if (WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.BONUS_BOSS) {
							comboManager.IncreaseCombo();
						}
					}

					// BONUS_BOSS missions neither build the combo nor add kill score.
					if (WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.BONUS_BOSS) {
						int comboValue = comboManager.ComboValue;
						// ComboValue is read after IncreaseCombo, so the kill's own increase
						// counts. Example: red ninja 6 with combo value 3 adds 18; a combo value
						// of 0 counts as 1, adding 6.
						levelScore += enemyDeadScore * (comboValue > 0 ? comboValue : 1);
						Vector2 flyerPos = Vector2.zero;
						Vector3 p = gameCamera.camera.WorldToScreenPoint(enemyGo.transform.position + Vector3.up*0.7f);
						flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
						flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -4.3f), 4.3f);
						flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2.8f), 2.8f);
						
						GameObject flyer = gameInterface.AddFlyer("UI/Flyer/MinigameScoreFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
						flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = enemyDeadScore.ToString();
						// With no "xN" text shown, the score text moves right 0.16 so it sits
						// where the combo text would have been.
						if (comboValue < 2) {
							flyer.transform.FindChild("txt").localPosition += Vector3.right*0.16f;
						}
						flyer.transform.FindChild("comboTxt").gameObject.GetComponent<UITextField>().text = comboValue < 2 ? string.Empty : "x"+comboValue;

						hudPageController.UpdateScore();
					}
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// The label is parented to go with the given local offset, so it follows that object, and its
	/// arrow sprite takes the same color as the text.
	/// </summary>
	public void AddLabel3D(GameObject go, Vector3 offset, string str, Color color) {
		GameObject label3d = Instantiate(label3DPrefab) as GameObject;
		Label3D label3DScript = label3d.GetComponent<Label3D>();
		label3DScript.Setup(go, offset, str, color);
		label3d.transform.parent = go.transform;
		label3d.transform.localPosition = offset;
		label3d.transform.FindChild("arrow").gameObject.GetComponent<SpriteRenderer>().color = color;
	}

	#region minigame launch methods
	/// <summary>
	/// The three minigame flyers below share one placement: 0.7 above the object, converted to UI
	/// units and clamped to ±4.3 by ±2.6. Only the malus one is tinted red.
	/// </summary>
	public void ShowMinigameMalusFlyer(GameObject go) {
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(go.transform.position + Vector3.up*0.7f);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -4.3f), 4.3f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2.6f), 2.6f);

		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/MsgFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("minigame_malus");
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().color = Color.red;
	}

	public void ShowMinigameTimeBonusFlyer(GameObject go) {
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(go.transform.position + Vector3.up*0.7f);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -4.3f), 4.3f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2.6f), 2.6f);
		
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/MsgFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("minigame_bonus_time");
	}

	public void ShowMinigameLifeBonusFlyer(GameObject go) {
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(go.transform.position + Vector3.up*0.7f);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -4.3f), 4.3f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2.6f), 2.6f);
		
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/MsgFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("minigame_bonus_life");
	}

	/// <summary>
	/// Unlike kill scoring, this does not raise the combo; it multiplies by the current value, with
	/// 0 counting as 1. Example: score 5 at combo 4 adds 20.
	/// </summary>
	public void OnMinigameLaunchScore(int score, GameObject targetGo) {
		int comboValue = comboManager.ComboValue;
		levelScore += score * (comboValue > 0 ? comboValue : 1);
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(targetGo.transform.position + Vector3.up*0.7f);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -4.3f), 4.3f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2.6f), 2.6f);
		
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/MinigameScoreFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = score.ToString();
		if (comboValue < 2) {
			flyer.transform.FindChild("txt").localPosition += Vector3.right*0.16f;
		}
		flyer.transform.FindChild("comboTxt").gameObject.GetComponent<UITextField>().text = comboValue < 2 ? string.Empty : "x"+comboValue;
		
		hudPageController.UpdateScore();		
	}

	/// <summary>
	/// Takes the 5-coin entry fee, records it as spent and stores the chosen world and mission
	/// before the confirmation coroutine starts the mission.
	/// </summary>
	public void ConfirmMinigameMission(int worldId, int missionId) {
		// update coins
		PlayerData.Coins -= 5;
		PlayerData.CoinsSpent += 5;
		
		WorldConfiguration.CurrentWorldId = worldId;
		WorldConfiguration.CurrentMissionId = missionId;
		PlayerData.SaveWorldsPlayerPrefs(LoginManager.instance.PlayerId);
		
		StartCoroutine(MinigameConfirmedCoroutine());
	}

	/// <summary>
	/// The 1.35 s wait gives the confirmation popup time on screen before it is removed and the
	/// mission loads.
	/// </summary>
	private IEnumerator MinigameConfirmedCoroutine() {
		gameInterface.OnMinigameConfirmed();
		yield return new WaitForSeconds(1.35f);

		gameInterface.RemoveMinigameConfirmPopup();
		gameInterface.StartMission();
	}

	public void OnRefuseMinigameSaveMe() {
		gameInterface.ShowMinigameReward();
	}

	/// <summary>
	/// Update offers the save-me popup only when Coins &gt;= 5, so this 5-coin charge follows that
	/// check.
	/// </summary>
	public void OnMinigameSaveMe() {
		// update coins
		PlayerData.Coins -= 5;
		PlayerData.Save(LoginManager.instance.PlayerId);

		MinigameLaunchManager.Instance.OnSaveMe();

		// var reinit
		gameOverType = GameOverTypes.None;
		gameState = GameStates.Playing;
		levelEndTime = -1f;
		levelEndFadeoutStarted = false;
		levelEndFlyerStarted = false;
		minigameSaveMe = false;
		minigameBlockEndLevel = false;

		// The level end methods disabled all weapons, so the player cannot shoot again until this
		// call.
		gameCamera.ReEnableWeapons();

		AudioManager.Instance.PlayMusic("Music_MinigameLevel", 0.8f);
	}

	/// <summary>
	/// Clearing minigameBlockEndLevel lets Update's end block, still running on the old
	/// levelEndTime, fade out and go to the worlds page.
	/// </summary>
	public void GoToMinigameReward() {
		gameInterface.RemoveMinigameReward();
		minigameBlockEndLevel = false;
	}

	public enum MinigamePrizeCategory {
		COINS,
		LIFES,
		SHIELDS,
		KUNAI,
		DRAGON_SHURIKEN,
		KUNAI_STORN,
	}		

	public struct MinigamePrize {
		public MinigamePrizeCategory prizeCategory;
		public int quantity; 
	};

	/// <summary>
	/// Decides whether to propose the minigame and updates the two PlayerPrefs counters on every
	/// call. Example: propTot 1, minigame never played, stored event count 3: it becomes 4, and 4
	/// &gt; 1+2 proposes it. The event count then resets to 0 and prop_tot becomes 2.
	/// </summary>
	public bool CheckProposeMinigameWorld() {
		// salva prop_tot sul device (prop_tot++)
		int propTot = PlayerPrefs.GetInt("prop_tot", 0);
		// salva event_prop_minigame sul device (event_prop_minigame++)
		int eventPropMinigame = PlayerPrefs.GetInt("event_prop_minigame", 0);

		eventPropMinigame++;

		// minigame_played = getValue("minigame_played");
		int minigamePlayed = PlayerPrefs.GetInt("minigame_played", 0);
		
		// if coins >= 5 AND
		// ((minigame_played < 1 AND
		//   prop_tot == 0)
		// OR
		//  (minigame_played < 1 AND
		//   event_prop_minigame > prop_tot + 2)
		// OR
		//  (minigame_played < 5 AND
		//   prop_tot < 4 AND
		//   event_prop_minigame > prop_tot + 4))
		bool show = PlayerData.Coins >= 5 &&
					( (minigamePlayed < 1 && propTot == 0)
					|| (minigamePlayed < 1 && eventPropMinigame > propTot + 2)
					|| (minigamePlayed < 5 && 
		                propTot < 4 && 
		                eventPropMinigame > propTot + 4)
					);
		// Only a proposal resets the event count and raises prop_tot, so the gap needed before the
		// next proposal grows with each one.
		if (show) {
			eventPropMinigame = 0;
			PlayerPrefs.SetInt("prop_tot", propTot+1);
		}
		// Written on every call, so calls that do not propose still bring the next proposal
		// closer.
		PlayerPrefs.SetInt("event_prop_minigame", eventPropMinigame);

		return show;
	}
	
	public void ShowProposeMinigameWorldFlyer(Vector2 pos) {
		gameInterface.ShowTutorial(TutorialType.INVITE_TO_MINIGAME);
	}
	#endregion

	#region bonus management methods
	/// <summary>
	/// pos is in screen pixels and is converted here. The flyer plays its default animation clip
	/// and lasts 3 s.
	/// </summary>
	public void ShowAmazingFlyer(Vector2 pos, string text) {
		pos = GameInterface.ConvertScreenPosToUiPos(pos);
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/UserRewardMessage", new Vector3(pos.x, pos.y, 0f), 3f);
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = text;
		Animation anim = flyer.GetComponent<Animation>();
		anim.Play(anim.clip.name);
	}

	public void ShowNewWorldUnlockedFlyer(Vector2 pos) {
		pos = GameInterface.ConvertScreenPosToUiPos(pos);
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/WorldUnlockFlyer", new Vector3(pos.x, pos.y, 0f), 5f);
		Animation anim = flyer.GetComponent<Animation>();
		anim.Play(anim.clip.name);
	}
	#endregion

	/// <summary>
	/// A missed shuriken breaks the combo at once unless it already hit a target. Kunai launches
	/// are tracked per launch in kunaiLaunchResults instead.
	/// </summary>
	public void NotifyShurikenMissed(Shuriken shuriken) {
		if (!shuriken.IsKunai) {
			if (!shuriken.hitTarget) {
				if (comboManager.ComboValue >= 2) {
					comboCount++;
				}
				comboManager.ResetCombo();
			}
		}
		else {
			// The key is the launch time as text, the same key NotifyKunaiLaunch and
			// NotifyEnemyHit use. Launches with no entry, or whose entry a hit removed, do nothing
			// here.
			string indexStr = shuriken.ShotStartTime.ToString();
			if (kunaiLaunchResults.ContainsKey(indexStr)) {
				// Each miss without a hit adds 1. When a miss arrives with the count already at 2,
				// the combo breaks and the entry is removed. Example: misses 1 and 2 raise it to 1
				// and 2, and miss 3 resets the combo.
				if (kunaiLaunchResults[indexStr] == 2) {
					if (comboManager.ComboValue >= 2) {
						comboCount++;
					}
					comboManager.ResetCombo();
					kunaiLaunchResults.Remove(indexStr);
				}
				else if (!shuriken.hitTarget) {
					kunaiLaunchResults[indexStr] += 1;
				}
			}
		}
	}

	/// <summary>
	/// A bomb that killed nobody resets the combo. Otherwise the combo rises once per enemy killed,
	/// so 3 kills raise it three times.
	/// </summary>
	public void NotifyBombEnd(int enemyKilled) {
		if (enemyKilled == 0) {
			comboManager.ResetCombo();
		}
		else {
			for (int i = 0; i < enemyKilled; i++) {
				comboManager.IncreaseCombo();
			}
		}
	}

	#region start/end level methods
	/// <summary>
	/// Maps a kunai launch time, as text, to the misses counted so far. It is recreated in
	/// InitializeSession, so it is null before the first session.
	/// </summary>
	protected Dictionary<string, int> kunaiLaunchResults;
	
	/// <summary>
	/// A duplicate time string is ignored, so launches at the same time share one entry.
	/// </summary>
	public void NotifyKunaiLaunch(float t) {
		string indexStr = t.ToString();
		if (!kunaiLaunchResults.ContainsKey(indexStr)) {
			kunaiLaunchResults.Add(indexStr, 0);
		}
	}

	/// <summary>
	/// Picks the music from the mission type: boss music, bonus music at 0.8 volume for breakables
	/// and windows, minigame music at 0.8, otherwise the level music at full volume.
	/// </summary>
	private void StartGameplay() {
		float volume = 1f;
		string musicName = "Music_Level";

		if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS) {
			musicName = "Music_BossLevel";
		}
		else if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES ||
			WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) {
			musicName = "Music_BonusLevel";
			volume = 0.8f;
		}
		else if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH) {
			musicName = "Music_MinigameLevel";
			volume = 0.8f;
		}
		AudioManager.Instance.PlayMusic(musicName, volume);

		gameState = GameStates.Playing;
		// startGameplayTime is set only here, so it stays -1 until the intro finishes.
		startGameplayTime = TimeManager.GetTime;
		levelEndTime = -1f;

		LevelRoot.Instance.BroadcastMessage("OnStartGameplay", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Ends the level as Finished. Update then shows the completed flyer 0.5 s later and leaves
	/// about 6.5 s after levelEndTime.
	/// </summary>
	public void LevelCompleted() {
		gameState = GameStates.Ending;
		gameOverType = GameOverTypes.Finished;
		levelEndTime = TimeManager.GetTime;
		gameCamera.DisableAllWeapons();

		// Listeners receive the GameOverTypes value as the message argument.
		LevelRoot.Instance.BroadcastMessage("OnLevelEnded", gameOverType, SendMessageOptions.DontRequireReceiver);
		
		AchievementsOnLevelFinished();
	}
	
	private void TimeElapsed() {
		gameState = GameStates.Ending;
		gameOverType = GameOverTypes.Timeout;
		levelEndTime = TimeManager.GetTime;
		gameCamera.DisableAllWeapons();

		LevelRoot.Instance.BroadcastMessage("OnLevelEnded", gameOverType, SendMessageOptions.DontRequireReceiver);
		
		AchievementsOnLevelFinished();
	}

	public struct MinigameLaunchResult {
		public int difficulty;
		public int totalHitCount;
	};
	
	private MinigameLaunchResult minigameLaunchResult;
	public MinigameLaunchResult GetMinigameLaunchResult() {
		return minigameLaunchResult;
	}
	/// <summary>
	/// Stores the result before ending, so GetMinigameLaunchPrizes reads this run's difficulty.
	/// </summary>
	public void EndMinigame(MinigameLaunchResult _minigameLaunchResult) {
		minigameLaunchResult = _minigameLaunchResult;

		gameState = GameStates.Ending;
		gameOverType = GameOverTypes.EndMinigame;
		levelEndTime = TimeManager.GetTime;
		gameCamera.DisableAllWeapons();
		
		LevelRoot.Instance.BroadcastMessage("OnLevelEnded", gameOverType, SendMessageOptions.DontRequireReceiver);
		
		AchievementsOnLevelFinished();
	}

	/// <summary>
	/// Difficulty 1 gives no prizes (null). Difficulties 2 to 6 give two prizes that rise with
	/// difficulty. Any other value returns two default prizes: COINS with quantity 0.
	/// </summary>
	public MinigamePrize[] GetMinigameLaunchPrizes() {
		if (minigameLaunchResult.difficulty == 1) {
			return null;
		}
		
		MinigamePrize prize1 = new MinigamePrize();
		MinigamePrize prize2 = new MinigamePrize();
		MinigamePrize prize3 = new MinigamePrize();
		
		if (minigameLaunchResult.difficulty == 2) {
			prize1.prizeCategory = MinigamePrizeCategory.COINS;
			prize1.quantity = 5;
			prize2.prizeCategory = MinigamePrizeCategory.COINS;
			prize2.quantity = 2;
		}
		else if (minigameLaunchResult.difficulty == 3) {
			prize1.prizeCategory = MinigamePrizeCategory.COINS;
			prize1.quantity = 10;
			prize2.prizeCategory = MinigamePrizeCategory.COINS;
			prize2.quantity = 5;
		}
		else if (minigameLaunchResult.difficulty == 4) {
			prize1.prizeCategory = MinigamePrizeCategory.LIFES;
			prize1.quantity = 1;
			prize2.prizeCategory = MinigamePrizeCategory.COINS;
			prize2.quantity = 10;
		}
		else if (minigameLaunchResult.difficulty == 5) {
			// Picks one of the three item prizes with equal odds, since Random.Range with int
			// bounds excludes the upper bound.
			MinigamePrizeCategory[] possible = {MinigamePrizeCategory.SHIELDS, 
												MinigamePrizeCategory.KUNAI,
												MinigamePrizeCategory.DRAGON_SHURIKEN};
			prize1.prizeCategory = possible[UnityEngine.Random.Range(0, possible.Length)];
			prize1.quantity = 1;
			prize2.prizeCategory = MinigamePrizeCategory.LIFES;
			prize2.quantity = 1;
		}
		else if (minigameLaunchResult.difficulty == 6) {
			prize1.prizeCategory = MinigamePrizeCategory.KUNAI_STORN;
			prize1.quantity = 1;
			MinigamePrizeCategory[] possible = {MinigamePrizeCategory.SHIELDS, 
												MinigamePrizeCategory.KUNAI,
												MinigamePrizeCategory.DRAGON_SHURIKEN};
			prize2.prizeCategory = possible[UnityEngine.Random.Range(0, possible.Length)];
			prize2.quantity = 1;
		}
		
		return new MinigamePrize[] {prize1, prize2};
	}

	/// <summary>
	/// Random.Range(0, 100) returns 0 to 99, so each of the five bands covers 20 values: a 20%
	/// chance each.
	/// </summary>
	public MinigamePrize GetDailyRewardPrize() {
		MinigamePrize prize = new MinigamePrize();
		int value = UnityEngine.Random.Range(0, 100);
		if (value < 20) {
			// COINS: 10
			prize.prizeCategory = MinigamePrizeCategory.COINS;
			prize.quantity = 10;
		}
		else if (value < 40) {
			// SHIELD
			prize.prizeCategory = MinigamePrizeCategory.SHIELDS;
			prize.quantity = 1;
		}
		else if (value < 60) {
			// KUNAI STORM
			prize.prizeCategory = MinigamePrizeCategory.KUNAI_STORN;
			prize.quantity = 1;
		}
		else if (value < 80) {
			// KUNAI
			prize.prizeCategory = MinigamePrizeCategory.KUNAI;
			prize.quantity = 1;
		}
		else {
			// DRAGON SHURIKEN
			prize.prizeCategory = MinigamePrizeCategory.DRAGON_SHURIKEN;
			prize.quantity = 1;
		}
		return prize;
	}
	
	/// <summary>
	/// Sends only the counters above zero, so a level with no kills sends no enemy-killer notice.
	/// </summary>
	private void AchievementsOnLevelFinished() {
		if (shurikenLaunchedCount > 0) {
			AchievementsManager.instance.NotifyShurikenLaunch(shurikenLaunchedCount);
		}
		
		if (enemyWeaponsHitCount > 0) {
			AchievementsManager.instance.NotifyCounter(enemyWeaponsHitCount);
		}
		
		if (comboCount > 0) {
			AchievementsManager.instance.NotifyCombo(comboCount);
		}
		
		if (breakableDone > 0) {
			AchievementsManager.instance.NotifyBreakable(breakableDone);
		}
		
		if (enemyKilled > 0) {
			AchievementsManager.instance.NotifyEnemyKiller(enemyKilled);
		}

		if (innocentsHitCountWithCollectable > 0) {
			AchievementsManager.instance.NotifyInnocentKillerWithCollectable(innocentsHitCountWithCollectable);
		}

		if (enemyKillerWithCollectable > 0) {
			AchievementsManager.instance.NotifyEnemyKillerWithCollectable(enemyKillerWithCollectable);
		}
		
		if (manekiNekoCount > 0) {
			AchievementsManager.instance.NotifyManekiNeko(manekiNekoCount);
		}
	}
	#endregion

	#region life methods
	/// <summary>
	/// The recharge timer starts only when lives fall below the maximum and no recharge is already
	/// running (negative time), so a loss during a recharge does not restart it.
	/// </summary>
	public void LostLife() {
		// one life lost
		PlayerData.Lifes--;
		if (PlayerData.Lifes < PlayerData.MAX_LIFES && PlayerData.LifeRechargeTime < 0f) {
			PlayerData.LifeRechargeTime = PlayerData.RECHARGE_LIFE_TIME;
		}
		PlayerData.Save(LoginManager.instance.PlayerId);
	}

	/// <summary>
	/// Dying costs a life and ends the level as Energy, without calling the achievements report.
	/// </summary>
	public void PlayerDie() {
		// one life lost
		LostLife();

		gameCamera.DisableAllWeapons();

		// from ingame to end
		gameState = GameStates.Ending;
		gameOverType = GameOverTypes.Energy;
		// The extra 0.5 s pushes every step of Update's end sequence 0.5 s later than for other
		// endings.
		levelEndTime = TimeManager.GetTime + 0.5f;

		LevelRoot.Instance.BroadcastMessage("OnLevelEnded", gameOverType, SendMessageOptions.DontRequireReceiver);
	}
	#endregion

	#region restart/quit methods
	/// <summary>
	/// Quitting still sends OnLevelEnded with the current gameOverType and reports achievements
	/// before leaving for the worlds page.
	/// </summary>
	public void OnLevelQuit() {
		gameState = GameStates.Init;
		
		LevelRoot.Instance.BroadcastMessage("OnLevelEnded", gameOverType, SendMessageOptions.DontRequireReceiver);
		AchievementsOnLevelFinished();

		gameInterface.GoToWorldsPage();
	}

	public void ReturnToStartPageFromIngame() {
		gameState = GameStates.Init;
		
		LevelRoot.Instance.BroadcastMessage("OnLevelEnded", gameOverType, SendMessageOptions.DontRequireReceiver);
		
		gameInterface.ReturnToStartPageFromIngame();
	}

	/// <summary>
	/// Restarting costs a life like dying does, but does not end the level through the usual end
	/// sequence.
	/// </summary>
	public void RestartMission() {
		gameState = GameStates.Init;
		
		LostLife();
		
		gameInterface.RestartMission();
	}
	#endregion
	
	/// <summary>
	/// No method here calls this. Unity's SendMessage and BroadcastMessage can reach private
	/// methods by name, and it copies the combo manager's best combo into MaxComboReached.
	/// </summary>
	private void OnLevelEnded() {
		maxComboReached = comboManager.MaxComboReached;
	}
	
	/// <summary>
	/// The three bonus methods share a placement at the pickup itself, with no 0.7 lift, clamped to
	/// ±3.8 by ±2.
	/// </summary>
	public void OnBonusEnergy(GameObject go) {
		playerHealth.OnBonusEnergy();
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(go.transform.position);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -3.8f), 3.8f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2f), 2f);
		
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/BonusLifeRestoredFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		UITextField txt = flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>();
		txt.text = Translator.Instance.GetText("life_restored_flyer");
		txt.color = LifeRestoredColor;
	}
	
	public void OnBonusMoneySimple(GameObject go) {
		bonusMoneyCollected++;
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(go.transform.position);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -3.8f), 3.8f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2f), 2f);
		
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/CoinFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		UITextField txt = flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>();
		txt.text = Translator.Instance.GetText("bonus_flyer");
		txt.color = BonusFlyerColor;
	}
	
	public void OnBonusMoneySuper(GameObject go) {
		bonusMoneyCollected += SuperBonusCoinsBonus;
		Vector2 flyerPos = Vector2.zero;
		Vector3 p = gameCamera.camera.WorldToScreenPoint(go.transform.position);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		flyerPos.x = Mathf.Min(Mathf.Max(flyerPos.x, -3.8f), 3.8f);
		flyerPos.y = Mathf.Min(Mathf.Max(flyerPos.y, -2f), 2f);
		
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/BonusMoneySuperFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		UITextField txt = flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>();
		txt.text = Translator.Instance.GetText("superbonus_flyer");
		txt.color = SuperBonusFlyerColor;
		
		// Counted for achievements only at level end, through manekiNekoCount.
		manekiNekoCount++;
	}

	/// <summary>
	/// The flyer starts just below the center and moves to (0.5, 1.85) over 0.7 s.
	/// </summary>
	public void OnTimePenalty() {
		// time penalty
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/TimePenaltyFlyer", new Vector3(0f, -0.2f, 0f), 2f);
		UITextField txt = flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>();
		txt.text = Translator.Instance.GetText("time_penalty_flyer");
		FlyerDestination fd = flyer.GetComponent<FlyerDestination>();
		fd.StartMovement(new Vector3(0.5f, 1.85f, 0f), 0.7f);
		// Removes 15 s and clamps at 0. Example: 10 s left gives 0, and the next Playing frame
		// calls TimeElapsed unless a tutorial is active.
		gameplayTime -= 15; 
		if (gameplayTime < 0) {
			gameplayTime = 0;
		}
	}

	/// <summary>
	/// The flyer is not clamped, unlike the other kill flyers. The bonus seconds come from
	/// LevelBonusWindowsManager on LevelRoot.
	/// </summary>
	public void OnTimeBonusForEnemyDead(GameObject enemyGo) {
		Vector2 flyerPos = new Vector2(0f, 2f);
		Vector3 p = gameCamera.camera.WorldToScreenPoint(enemyGo.transform.position + Vector3.up*0.7f);
		flyerPos = GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y));
		
		int secsBonus = LevelRoot.Instance.gameObject.GetComponent<LevelBonusWindowsManager>().secsBonus;
		GameObject flyer = gameInterface.AddFlyer("UI/Flyer/TimeBonusForEnemyDeadFlyer", new Vector3(flyerPos.x, flyerPos.y, 0f), 2f);
		flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = "+"+secsBonus+(secsBonus > 1 ? Translator.Instance.GetText("time_bonus_flyer_secs"): Translator.Instance.GetText("time_bonus_flyer_secs"));
		// Adds to the remaining time, which Update counts down, so each window kill extends the
		// level.
		gameplayTime += secsBonus;
		
		FlyerDestination fd = flyer.GetComponent<FlyerDestination>();
		fd.StartMovement(new Vector3(0.5f, 1.85f, 0f), 0.7f);
	}
	
	/// <summary>
	/// Removes every tracked enemy bomb and shuriken, for example when a boss is hit or killed.
	/// </summary>
	private void ClearEnemyWeapons() {
		// Walks backward because NotifyEnemyBombElapsed removes the bomb from this same list
		// during the loop.
		for (int i = enemyBombLaunched.Count - 1; i >= 0; i--) {
			GameObject bomb = enemyBombLaunched[i];
			NotifyEnemyBombElapsed(bomb);
			bomb.SendMessage("UnspawnMe");
		}
		
		// Shurikens are only sent UnspawnMe here. The list is not changed by this loop.
		for (int i = 0; i < enemyShurikenLaunched.Count; i++) {
			enemyShurikenLaunched[i].SendMessage("UnspawnMe");
		}
	}
	
	private void OnBossIsDead() {
		ClearEnemyWeapons();
	}

	private void OnBossIsDamaged() {
		ClearEnemyWeapons();
	}
	
	public void OnUnloadResources() {
		StartCoroutine(UnloadResourcesCoroutine());
	}
	
	/// <summary>
	/// Resources.UnloadUnusedAssets starts an asynchronous unload, and the coroutine waits one end
	/// of frame after starting it.
	/// </summary>
	private IEnumerator UnloadResourcesCoroutine() {
		Resources.UnloadUnusedAssets();
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// These four methods keep the two lists in step with the weapons in flight, which
	/// ClearEnemyWeapons relies on.
	/// </summary>
	public void NotifyEnemyBombLaunch(GameObject go) {
		enemyBombLaunched.Add(go);
	}
	
	public void NotifyEnemyBombElapsed(GameObject go) {
		enemyBombLaunched.Remove(go);
	}

	public void NotifyEnemyShurikenLaunch(GameObject go) {
		enemyShurikenLaunched.Add(go);
	}

	public void NotifyEnemyShurikenElapsed(GameObject go) {
		enemyShurikenLaunched.Remove(go);
	}

	private List<GameObject> enemyShurikenLaunched;
	private List<GameObject> enemyBombLaunched;
	
	private int levelScore = 0;
	private int shurikenLaunchedCount = 0;
	private int shirikenGoodHitCount = 0;
	private int kunaiLaunchedCount = 0;
	private int kunaiGoodHitCount = 0;
	private int bombLaunchedCount = 0;
	private int enemyWeaponsHitCount = 0;
	private int innocentsHitCount = 0;
	private int innocentsHitCountWithCollectable = 0;
	private int enemyKillerWithCollectable = 0;
	private int manekiNekoCount = 0;
	private int comboCount = 0;
	private int enemySpawned = 0;
	private int enemyKilled = 0;
	private int breakableDone = 0;
	private int breakableTot = 0;
	private int maxComboReached = 0;
	private int bonusMoneyCollected = 0;
	
	/// <summary>
	/// Static, so it outlives a scene change until InitializeSession sets it again.
	/// </summary>
	public static bool ArrowHintEnabled;
	private bool avoidInnocentHitShown = false;
	private bool avoidWeaponsHitShown = false;

	/// <summary>
	/// NonSerialized keeps these public fields out of the inspector and scene data, so they start
	/// from these values at run time.
	/// </summary>
	[NonSerialized]
	public Inventory.SCROLL_CATEGORY SpecialWeapon = Inventory.SCROLL_CATEGORY.NONE;
	[NonSerialized]
	public Inventory.ScrollItem SpecialWeaponEquipped = null;
	[NonSerialized]
	public bool PlayedMinigame;

	/// <summary>
	/// Resets all per-session counters and reads the mission settings. OnInitSession is broadcast
	/// last, so listeners see the new values. maxComboReached is not reset here; OnLevelEnded sets
	/// it.
	/// </summary>
	private void InitializeSession() {
		levelScore = 0;
		
		shurikenLaunchedCount = 0;
		shirikenGoodHitCount = 0;
		
		kunaiLaunchedCount = 0;
		kunaiGoodHitCount = 0;
		
		bombLaunchedCount = 0;
		
		enemySpawned = 0;
		enemyKilled = 0;
		breakableDone = 0;

		bonusMoneyCollected = 0;
		
		innocentsHitCount = 0;
		enemyWeaponsHitCount = 0;
		comboCount = 0;
		
		avoidInnocentHitShown = false;
		avoidWeaponsHitShown = false;

		innocentsHitCountWithCollectable = 0;
		enemyKillerWithCollectable = 0;

		manekiNekoCount = 0;
		
		// Counted once from the tagged objects in the scene at session start, and used as the
		// total for the "perfect" check at level end.
		breakableTot = GameObject.FindGameObjectsWithTag("breakableSurface").Length;

		kunaiLaunchResults = new Dictionary<string, int>();

		WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;

		// A mission with a negative gameplayTime never counts down, because Update requires
		// gameplayTime >= 0.
		gameplayTime = mission.gameplayTime;

		PlayedMinigame = mission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH;

		ArrowHintEnabled = Application.loadedLevelName.Equals("Level_1_1");
		tutorialOnStartShown = false;
		tutorialTypeOnStart = TutorialType.NONE;
		// Only one start tutorial is chosen: the first-level swipe tutorial comes first, then
		// first-time breakables, then first-time windows.
		if (Application.loadedLevelName.Equals("Level_1_1") && !PlayerData.TutorialSwipeShown) {
			tutorialTypeOnStart = TutorialType.SWIPE;
			ArrowHintEnabled = true;
		} else if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES &&
			PlayerData.TutorialFirstTimeBreackables)  {
			tutorialTypeOnStart = TutorialType.FIRST_TIME_BREACKABLES;
		} else if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS &&
			PlayerData.TutorialFirstTimeWindows) {
			tutorialTypeOnStart = TutorialType.FIRST_TIME_WINDOWS;
		}

		// inform scripts that a new game has started
		LevelRoot.Instance.BroadcastMessage("OnInitSession", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The prefab is first parented to the camera to set its pose from camera-local values. It is
	/// then moved under LevelRoot, which keeps its world pose, so it does not follow the camera. It
	/// is destroyed after duration seconds.
	/// </summary>
	public void StartKunaiStorm(float duration) {
		kunaiStormGo = Instantiate(InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.KUNAI_STORM].prefab) as GameObject;
		kunaiStormGo.transform.parent = gameCamera.transform;
		kunaiStormGo.transform.localPosition = new Vector3(7.595631f, 16.10544f, 8.99271f);
		kunaiStormGo.transform.localRotation = Quaternion.Euler(new Vector3(-63.78012f, 90, -90));
		kunaiStormGo.transform.parent = LevelRoot.Instance.transform;
		kunaiStormGo.GetComponent<KunaiStorm>().StartKunaiStorm(duration);
		Destroy(kunaiStormGo, duration);
	}
			
	private GameObject kunaiStormGo;
		
	/// <summary>
	/// Clears the end and intro timers, then InitializeSession, then enters Intro. introTime set
	/// here is the start point for the intro delays in Update.
	/// </summary>
	private void NewSession() {
		levelEndTime = -1f;
		levelEndFadeoutStarted = false;
		introTime = TimeManager.GetTime;
		readyFlyerStarted = false;
		levelEndFlyerStarted = false;
		
		minigameSaveMe = false;
		minigameBlockEndLevel = false;
		
		SpecialWeapon = Inventory.SCROLL_CATEGORY.NONE;
		
		InitializeSession();

		gameState = GameStates.Intro;
		gameOverType = GameOverTypes.None;

		// Static flag read elsewhere. It is true only for bonus-window missions.
		GeishaController.IsLevelBonusWindow = WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS;
	}

	/// <summary>
	/// Checks unlocks for the two bonus mission types before the session counters reset. The weapon
	/// lists are created after NewSession, so they start empty each level.
	/// </summary>
	private void OnLevelStarted() {
		if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS ||
			WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES) {
			WorldConfiguration.Instance.CheckForUnlocks();
		}

		NewSession();
		
		enemyShurikenLaunched = new List<GameObject>();
		enemyBombLaunched = new List<GameObject>();
	}

	/// <summary>
	/// Caches the combo and culling managers from LevelRoot, which the scoring and flyer methods
	/// then use. BroadcastMessage with no options requires a receiver, so Unity logs an error if
	/// nothing handles OnLevelStarted.
	/// </summary>
	private void OnLevelStarted_Managers() {
		cullingRoomManager = LevelRoot.Instance.transform.gameObject.GetComponent<CullingRoomManager>();
		comboManager = LevelRoot.Instance.transform.gameObject.GetComponent<ComboManager>();
		bonusManager = gameObject.GetComponent<BonusManager>();
		
		LevelRoot.Instance.BroadcastMessage("InitializeCulling", SendMessageOptions.DontRequireReceiver);
		
		SpecialWeaponEquipped = null;
		// If several scroll items are marked equipped, the last one in ScrollItems wins.
		foreach (Inventory.ScrollItem item in InventoryManager.Instance.ScrollItems) {
			if (item.equipped) {
				SpecialWeaponEquipped = item;
			}
		}
		
		LevelRoot.Instance.BroadcastMessage("OnLevelStarted");
		cullingRoomManager.InitialRoomConfiguration();	
	}
	
	
	#region missions lock date & time management
	/// <summary>
	/// Sets the lock time to the next 21:00 local time. Example: at 14:30 it is today 21:00; at
	/// 22:10 it is tomorrow 21:00. Update repeats this about once a second.
	/// </summary>
	void UpdateMissionLockDateTime() {
		DateTime d = DateTime.Now;
		if (d.Hour < 21) {
			WorldConfiguration.MissionLockDateTime = new DateTime(d.Year, d.Month, d.Day, 21, 0, 0);
		}
		else {
			WorldConfiguration.MissionLockDateTime = (new DateTime(d.Year, d.Month, d.Day, 21, 0, 0)).AddDays(1);
		}
	}
	#endregion
	
	private float startGameplayTime = -1;
	/// <summary>
	/// -1 means no level end is pending. Update's end block runs only while it is positive.
	/// </summary>
	private float levelEndTime = -1;
	private float introTime = -1;

	private bool levelEndFadeoutStarted;
	private bool readyFlyerStarted;
	private bool levelEndFlyerStarted;
	private bool tutorialOnStartShown;
	/// <summary>
	/// NONE is -1, so SWIPE starts the numbering at 0.
	/// </summary>
	public enum TutorialType {NONE=-1, SWIPE, INVITE_TO_SHOP, FIRST_TIME_SHOP, SHOP_CURRENCY, SHOP_COLLECTIONS, SHOP_SCROLLS, SHOP_ELIXIRS, FIRST_TIME_INVENTORY, INVENTORY_COLLECTIONS, INVENTORY_SHURIKENS, INVENTORY_SCROLLS, FIRST_TIME_WINDOWS, FIRST_TIME_BREACKABLES, FIRST_TIME_REWARD, WELCOME, HOW_TO_PLAY, BOUGHT_COINPACK1, BOUGHT_COINPACK2, BOUGHT_COINPACK3, BOUGHT_COINPACK4, INVITE_TO_MINIGAME};
	private TutorialType tutorialTypeOnStart;
	
	private GameStates gameState = GameStates.Init;
	GameOverTypes gameOverType = GameOverTypes.None;
	
	public GameObject label3DPrefab;

	/// <summary>
	/// -1 makes the first GameStarted frame refresh the mission lock time at once.
	/// </summary>
	private float updateLockDateTimer = -1f;
	private GameInterface gameInterface;
	private AudioManager audioManager;
	private CullingRoomManager cullingRoomManager;
	private ComboManager comboManager;
	private BonusManager bonusManager;
	private GameCamera gameCamera;

	private Health playerHealth;

	[NonSerialized]
	public HudPageController hudPageController;

	private float disableNavUITimer = -1f;
	private float gameplayTime = -1f;
	/// <summary>
	/// -1 marks the first measured frame, so that frame's real-time delta is 0.
	/// </summary>
	private float prevRealtimeSinceStartup = -1f;
	private bool firstFrame = true;

	/// <summary>
	/// minigameSaveMe records that the save-me or reward step was offered this end.
	/// minigameBlockEndLevel holds the fade and page change until the player answers.
	/// </summary>
	bool minigameSaveMe;
	bool minigameBlockEndLevel;

	void Awake() {
		DisableSystemUI.DisableNavUI();
	}
	
	void OnApplicationPause(bool pause) {
		Debug.Log("GARDAVIO OnApplicationPause pause "+pause);
	}

	/// <summary>
	/// On regaining focus the nav bar is hidden again and the 15 s timer in Update restarts.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		if (focus) {
			DisableSystemUI.DisableNavUI();
			disableNavUITimer = TimeManager.GetTime;
		}
	}

	/// <summary>
	/// Finds the interface by tag "interface", and the camera script and player Health on the
	/// "MainCamera" object. Update's first frame sends StartInterface and StartCamera to these two,
	/// so Start must find them first.
	/// </summary>
	void Start() {
		Input.multiTouchEnabled = true;
		Application.targetFrameRate = 60;

		updateLockDateTimer = -1f;

		UpdateMissionLockDateTime();
		
		PlayerData.MAX_LIFES = MaxLifes;
		PlayerData.RECHARGE_LIFE_TIME = RechargeLifeTime;

		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameCamera>();
		playerHealth = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Health>();
		
		disableNavUITimer = TimeManager.GetTime;
	}
	
	[NonSerialized]
	public bool firstTimeInStartPage = true;

	/// <summary>
	/// startGameCoroutineDone lets the start coroutine and LoginManager.Init run only once, however
	/// often StartGame is called.
	/// </summary>
	public void StartGame() {
		if (!startGameCoroutineDone) {
			startGameCoroutineDone = true;
			StartCoroutine(StartGameCoroutine());

		Debug.Log("GARDAVIO ********* LoginManager.instance.Init *********");
			LoginManager.instance.Init();
		}
	}

	bool startGameCoroutineDone = false;

	/// <summary>
	/// Start-up order: wait 1 s, then for login, init achievements and leaderboards, load that
	/// player's data, init saved games, apply offline life recharge, set up purchases and ads, wait
	/// for saved games, then open the start page and set GameStarted.
	/// </summary>
	IEnumerator StartGameCoroutine() {
		Debug.Log("GARDAVIO ********* StartGame *********");
		yield return new WaitForSeconds(1f);

		yield return new WaitForEndOfFrame();

		// wait until login manager is ready
		float repeatLoginRequestTimer = Time.realtimeSinceStartup;
		// Polled once per frame with no timeout, so start-up waits as long as login is not ready.
		while (!LoginManager.instance.IsReady) {
			yield return new WaitForEndOfFrame();
		}

		// achievement and leaderboard services initialization
		AchievementsManager.instance.Init();
		LeaderboardsManager.instance.Init();

		// Loading needs the player id, so it must follow the login wait.
		PlayerData.Load(LoginManager.instance.PlayerId);

		GoogleSavedGameManager.instance.Init();

		// check for past time calculating how much life has been recharged
		long deltaSeconds = PlayerData.ComputeDeltaSecondsFromLastSession(PlayerData.LastPlayTime);
		int playerDataLifes = PlayerData.Lifes;
		float playerDataLifeRechargeTime = PlayerData.LifeRechargeTime;
		// Credits lives for the real time since the last session. It works on local copies passed
		// by ref and then writes both back to PlayerData.
		PlayerData.ComputeLifeRecharge(deltaSeconds, true, ref playerDataLifes, ref playerDataLifeRechargeTime);
		PlayerData.Lifes = playerDataLifes;
		PlayerData.LifeRechargeTime = playerDataLifeRechargeTime;


		InAppPurchaseManager.Init();
		// ads status
		AdsManager.AdsEnabled = !PlayerData.NoAds;

Debug.Log("GARDAVIO ********* waiting GoogleSavedGameManager.instance.IsReady *********");
		// Also polled per frame with no timeout. GameStarted stays false until saved games report
		// ready.
		while (!GoogleSavedGameManager.instance.IsReady) {
			yield return new WaitForEndOfFrame();
		}
Debug.Log("GARDAVIO ********* OK GameStarted *********");

		// ads initialization
		if (AdsManager.Instance != null) {
			AdsManager.Instance.Initialize();
		}

		// GameStarted is set last, so Update's life recharge and level logic begin only after all
		// services are set up.
		gameInterface.State = GameInterface.StartPage;
		GameStarted = true;
	}

	/// <summary>
	/// Compares a cloud save, as a JSON object, with the local data and shows the choice popup if
	/// any field differs. Values that are not strings become null through the "as string" cast.
	/// </summary>
	public void AnalyzeGameSaved(string gameSavedResult) {
		Dictionary<string,object> gameSavedData = Json.Deserialize(gameSavedResult) as Dictionary<string,object>;
		Dictionary<string,string> gameSavedStrData = new Dictionary<string, string>();
		foreach (KeyValuePair<string, object> pair in gameSavedData) {
			gameSavedStrData.Add(pair.Key, pair.Value as string);
		}

		// Nothing to compare when the save comes from this device and the local score is above 0.
		if (SystemInfo.deviceUniqueIdentifier.Equals(PlayerData.ExtractDeviceId(gameSavedStrData)) &&
		    PlayerData.Score > 0) {
			return;
		}

		// there was some data, but were not valid
		string gameSavedLoginManagerPlayerId = PlayerData.ExtractPlayerId(gameSavedStrData);
		// A save from a different player id is ignored.
		if (!LoginManager.instance.PlayerId.Equals(gameSavedLoginManagerPlayerId)) {
			return;
		}

		string gameSavedLastPlayTime = PlayerData.ExtractLastPlayTime(gameSavedStrData);
		string gameSavedCoins = PlayerData.ExtractCoins(gameSavedStrData);
		string gameSavedScore = PlayerData.ExtractScore(gameSavedStrData);
		string gameSavedShurikensOwned = PlayerData.ExtractShurikensOwned(gameSavedStrData);
		string gameSavedStarsDone = PlayerData.ExtractStarsDone(gameSavedStrData);
		int gameSavedLifes = PlayerData.ExtractLifes(gameSavedStrData);

		// The checks set the same flag, so one difference is enough. int.Parse and DateTime.Parse
		// throw if a stored value is missing or not in a parsable format.
		bool showGoogleSavedGames = false;

		// data saved differ
		// stars done?
		if (int.Parse(gameSavedStarsDone) != WorldConfiguration.Instance.TotalStarsWon) {
			showGoogleSavedGames = true;
		}
		// enough coins?
		else if (int.Parse(gameSavedCoins) != PlayerData.Coins) {
			showGoogleSavedGames = true;
		}
		// history best score ever?
		else if (int.Parse(gameSavedScore) != PlayerData.Score) {
			showGoogleSavedGames = true;
		}
		// lifes?
		else if (gameSavedLifes != PlayerData.Lifes) {
			showGoogleSavedGames = true;
		}

		// history shurikens owned?
		int shurikenOwnedCount = 0;
		// Counts owned shurikens other than the base one, to match the count stored in the save.
		for (int i = 0, imax = InventoryManager.Instance.ShurikenItems.Count; i < imax; i++) {
			Inventory.ShurikenItem item = InventoryManager.Instance.ShurikenItems[i];
			if (item.shurikenId != Inventory.SHURIKEN_ID.SHURIKEN_BASE && item.owned) {
				shurikenOwnedCount++;
			}
		}
		
		if (int.Parse(gameSavedShurikensOwned) != shurikenOwnedCount) {
			showGoogleSavedGames = true;
		}

		// history last play time?
		DateTime gameSavedLastPlayTimeDt = DateTime.Parse(gameSavedLastPlayTime);
		if (gameSavedLastPlayTimeDt != DateTime.Parse(PlayerData.LastPlayTime)) {
			showGoogleSavedGames = true;
		}

		// Passes the string data to the popup so the player can choose between the saved and local
		// state.
		if (showGoogleSavedGames) {
			gameInterface.ShowGoogleSavedGamesPopup(gameSavedStrData);
		}
	}

	/// <summary>
	/// Loads the new account's data, applies offline recharge as at start-up, and sends the
	/// interface to the start page unless it is already in Intro, Preload or StartPage.
	/// </summary>
	public void OnChangeAccount(string playerId) {
		PlayerData.Load(playerId);
		
		long deltaSeconds = PlayerData.ComputeDeltaSecondsFromLastSession(PlayerData.LastPlayTime);
		int playerDataLifes = PlayerData.Lifes;
		float playerDataLifeRechargeTime = PlayerData.LifeRechargeTime;
		PlayerData.ComputeLifeRecharge(deltaSeconds, true, ref playerDataLifes, ref playerDataLifeRechargeTime);
		PlayerData.Lifes = playerDataLifes;
		PlayerData.LifeRechargeTime = playerDataLifeRechargeTime;	
		
		if (gameInterface.State != GameInterface.Intro &&
			gameInterface.State != GameInterface.Preload &&
			gameInterface.State != GameInterface.StartPage
		    ) {
			gameInterface.State = GameInterface.StartPage;
		}
	}

	// social screeshot
	public void ShareScreenshot(string title, string description) {
		StartCoroutine(PostScreenshot(title, description));
	}
	
	IEnumerator PostScreenshot(string title, string description) {
		// ReadPixels must run after the frame is rendered, so the capture waits for end of frame
		// first.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		// Full-screen RGB24 texture with no mipmaps. It is destroyed right after being passed to
		// the share call.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect (0.0f, 0.0f, width, height), 0, 0);
		tex.Apply();
		AndroidSocialGate.StartShareIntent(title, description, tex, string.Empty);
		Destroy(tex);
	}
	
	/// <summary>
	/// Each frame: first-frame start messages, then nothing until GameStarted, then nav bar and
	/// lock-time upkeep, life recharge outside the in-game page, the intro steps, the gameplay
	/// countdown and the end-of-level sequence.
	/// </summary>
	void Update() {
		// send start message only when unity app is started
		if (firstFrame) {
			// Sent once, on the first Update, after Start has found the interface and camera.
			gameInterface.SendMessage("StartInterface");
			gameCamera.SendMessage("StartCamera");
			firstFrame = false;
		}
		
		// Until start-up finishes, none of the timers, recharges or level states below run.
		if (!GameStarted) {
			return;
		}

		// Real time is used so life recharge also counts time the game time would skip. The first
		// measured frame gives a delta of 0.
		if (prevRealtimeSinceStartup < 0f) {
			prevRealtimeSinceStartup = Time.realtimeSinceStartup;
		}
		float deltaRealtimeSinceStartup = Time.realtimeSinceStartup - prevRealtimeSinceStartup;
		prevRealtimeSinceStartup = Time.realtimeSinceStartup;

		// Every 15s check if nav bar is made visible by other app, if so DISABLE it
		if (TimeManager.GetTime - disableNavUITimer > 15f && gameInterface.State != GameInterface.IngamePage) {
			// Runs every 15 s outside the in-game page, then sets up the UI again.
			DisableSystemUI.DisableNavUI();
			disableNavUITimer = TimeManager.GetTime;
			gameInterface.SetupUI();
		}
		
		// every second check next restart time
		if (TimeManager.GetTime - updateLockDateTimer > 1f) {
			// Limits the lock-time refresh to about once a second instead of every frame.
			updateLockDateTimer = TimeManager.GetTime;
			UpdateMissionLockDateTime();
		}

		// Lives recharge only while no level is on screen and a recharge is pending. The remaining
		// time is written back every frame, and the lives count only when a life is completed.
		if (gameInterface.State != GameInterface.IngamePage && PlayerData.LifeRechargeTime >= 0f) {
			int playerDataLifes = PlayerData.Lifes;
			float playerDataLifeRechargeTime = PlayerData.LifeRechargeTime;
			if (PlayerData.ComputeLifeRecharge(deltaRealtimeSinceStartup, false, ref playerDataLifes, ref playerDataLifeRechargeTime)) {
				PlayerData.Lifes = playerDataLifes;
				LevelRoot.Instance.BroadcastMessage("OnLifeRechargedByTime", SendMessageOptions.DontRequireReceiver);
			}
			PlayerData.LifeRechargeTime = playerDataLifeRechargeTime;
		}

		// In Init there is no level to drive, so the level end block below is also skipped.
		if (gameState == GameStates.Init) {
			return;
		}
		else if (gameState == GameStates.Intro) {
			// A start tutorial appears 1.2 s after the intro begins. When it closes,
			// tutorialTypeOnStart becomes NONE and introTime restarts, so the ready and go
			// countdown starts fresh after it.
			if (tutorialTypeOnStart != TutorialType.NONE && !tutorialOnStartShown) {
				if (TimeManager.GetTime - introTime > 1.2f) {
					gameInterface.ShowTutorial(tutorialTypeOnStart);
					tutorialOnStartShown = true;
				}
			}
			else if (tutorialTypeOnStart != TutorialType.NONE) {
				if (!gameInterface.IsTutorialActive()) {
					tutorialTypeOnStart = TutorialType.NONE;
					introTime = TimeManager.GetTime;
				}
			}
			else {
				// "Ready" appears at 0.5 s into the intro and gameplay starts at 2.5 s.
				if (!readyFlyerStarted && TimeManager.GetTime - introTime > 0.5f) {
					GameObject flyer = gameInterface.AddFlyer("UI/Flyer/ReadyFlyer", new Vector3(0f, 0f, 0f), 5f);
					flyer.transform.FindChild("Ready").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("ready");
					flyer.transform.FindChild("Go").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("go");
					readyFlyerStarted = true;
				}
				
				if (TimeManager.GetTime - introTime > 2.5f) {
					introTime = -1f;
					StartGameplay();
				}
			}
		}

		if (gameState == GameStates.Playing) {
			// The clock pauses while a tutorial is active. It is clamped at 0, so the frame that
			// reaches 0 calls TimeElapsed once, since that moves the state to Ending.
			if (gameplayTime >= 0 && !gameInterface.IsTutorialActive()) {
				gameplayTime -= TimeManager.GetDeltaTime;
				gameplayTime = Mathf.Max(0f, gameplayTime);
				if (gameplayTime <= 0f) {
					TimeElapsed();
				}
			}
		}

		// End timeline from levelEndTime: 0.5 s flyer and music fade, 5.5 s minigame save-me offer
		// or fade-out, 6.5 s page change. PlayerDie shifts all of these by 0.5 s.
		if (levelEndTime > 0f) {
			if (!levelEndFlyerStarted && TimeManager.GetTime - levelEndTime > 0.5f) {
				// Cinema bars are skipped for deaths and for minigame launches.
				if (gameOverType != GameOverTypes.Energy && WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH) {
					gameInterface.ShowCinemaBars();
				}
				AudioManager.Instance.FadeOutMusic(0.5f);
				if (gameOverType == GameOverTypes.Energy) {
					GameObject flyer = gameInterface.AddFlyer("UI/Flyer/LevelFailedFlyer", new Vector3(0f, 0f, 0f), 5f);
					flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("mission_failed");
				}
				else {
					string levelEndStr = Translator.Instance.GetText("mission_completed");
					if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES) {
						// A breakables level is "perfect" only when every tagged surface counted
						// at session start was broken. Otherwise a second flyer shows how many
						// remain.
						levelEndStr = breakableDone == breakableTot ? Translator.Instance.GetText("perfect") : Translator.Instance.GetText("times_up");
						if (breakableDone == breakableTot) {
							AchievementsManager.instance.NotifyLevelBonusPerfect();
						}
						else {
							GameObject breakablesMissingFlyer = gameInterface.AddFlyer("UI/Flyer/BreakablesMissingFlyer", new Vector3(0f, -3.3f, 0f), 5f);
							breakablesMissingFlyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = (breakableTot-breakableDone).ToString()+" "+Translator.Instance.GetText("remaining");
						}
					}
					else if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) {
						levelEndStr = Translator.Instance.GetText("times_up");
					}
					else if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH) {
						levelEndStr = Translator.Instance.GetText("end_minigame");
					}
					GameObject flyer = gameInterface.AddFlyer("UI/Flyer/LevelCompletedFlyer", new Vector3(0f, 0f, 0f), 5f);
					flyer.transform.FindChild("txt").gameObject.GetComponent<UITextField>().text = levelEndStr;
				}
				levelEndFlyerStarted = true;
			}

			// For minigame launches, at 5.5 s this offers save-me when the player has at least 5
			// coins, otherwise the reward. It happens once per end because minigameSaveMe is then
			// set, and it blocks the fade and page change until the player answers.
			if (minigameSaveMe == false && 
				WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH &&
			    TimeManager.GetTime - levelEndTime >= 5.5f) {
				minigameBlockEndLevel = true;
				if (PlayerData.Coins >= 5) {
					gameInterface.ShowMinigameSaveMePopup();
				}
				else {
					gameInterface.ShowMinigameReward();
				}
				minigameSaveMe = true;
			}
			else {
				if (!levelEndFadeoutStarted && !minigameBlockEndLevel && TimeManager.GetTime - levelEndTime >= 5.5f) {
					levelEndFadeoutStarted = true;
					// The fade lasts what is left until 6 s after the end. Example: reached at
					// 5.52 s, it lasts 0.48 s.
					gameInterface.fadeController.StartFadeOut(6f-(TimeManager.GetTime - levelEndTime), -1f);
				}
				
				// After 6.5 s, and not blocked, the level leaves: minigame launches go to the
				// worlds page, every other mission to the reward page. levelEndTime is cleared so
				// this runs once.
				if (TimeManager.GetTime - levelEndTime > 6.5f && !minigameBlockEndLevel) {
					gameState = GameStates.Init;
					levelEndTime = -1f;
					if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH) {
						gameInterface.GoToWorldsPage();
					}
					else {
						gameInterface.GoToReward();
					}
				}
			}
		}
	}
}
