using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The launch minigame: while Playing it throws a resting launchObj every launchInterval. Breaking one scores
/// with the combo and fills the prize bar; a time bonus starts slow motion, a life bonus takes back an error. A
/// broken malus or a target let fall is an error, and maxErrors end the game. Instance exists only in its level.
/// </summary>
public class MinigameLaunchManager : MonoBehaviour {

	public int maxErrors = 3;
	public float launchInterval = 1.5f;
	// Hits that reach prize boxes 1 to 5; the bar is full at the last.
	public int[] prizeHits = { 5, 10, 20, 35, 50 };
	public float slowMotionCoeff = 0.3f;
	public float slowMotionTime = 2.0f;

	static MinigameLaunchManager instance = null;
	public static MinigameLaunchManager Instance {
		get { return instance; }
	}

	/// <summary>
	/// The game clock's speed: 1, or less during slow motion.
	/// </summary>
	public float RallentyCoeff {
		get { return TimeManager.Instance.TimeSource.TimeMultiplier; }
	}

	GameManager gameManager;
	GameInterface gameInterface;
	ComboManager comboManager;
	List<ObjectLaunched> objects;
	int errors;
	int hits;
	int prizesReached;
	float lastLaunchTime;

	void Awake() {
		instance = this;
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
	}

	void OnDestroy() {
		instance = null;
	}

	void OnLevelStarted() {
		comboManager = LevelRoot.Instance.GetComponent<ComboManager>();
		objects = new List<ObjectLaunched>();
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("launchObj"))
			objects.Add(go.GetComponent<ObjectLaunched>());
		errors = 0;
		hits = 0;
		prizesReached = 0;
		lastLaunchTime = TimeManager.GetTime;
	}

	bool Playing {
		get { return gameManager.GameState == GameManager.GameStates.Playing; }
	}

	void Update() {
		if(!Playing || TimeManager.GetTime - lastLaunchTime < launchInterval)
			return;

		List<ObjectLaunched> resting = objects.FindAll(o => !o.launched);
		if(resting.Count > 0) {
			resting[Random.Range(0, resting.Count)].Launch();
			lastLaunchTime = TimeManager.GetTime;
		}
	}

	public void OnObjectHit(ObjectLaunched ol) {
		if(!Playing)
			return;

		if(ol.objectType == ObjectLaunched.ObjectType.MALUS) {
			gameManager.ShowMinigameMalusFlyer(ol.gameObject);
			AddError();
		} else if(ol.objectType == ObjectLaunched.ObjectType.TIME_BONUS) {
			LevelRoot.Instance.BroadcastMessage("BeginRallenty", new RallentyManager.RallentyData(slowMotionCoeff, slowMotionTime), SendMessageOptions.DontRequireReceiver);
			gameInterface.StartMinigameLaunchRallenty(slowMotionTime);
			gameManager.ShowMinigameTimeBonusFlyer(ol.gameObject);
		} else if(ol.objectType == ObjectLaunched.ObjectType.LIFE_BONUS) {
			if(errors > 0 && --errors < 3)
				gameInterface.RemoveMinigameError(errors);
			gameManager.ShowMinigameLifeBonusFlyer(ol.gameObject);
		} else {
			hits++;
			comboManager.IncreaseCombo();
			gameManager.OnMinigameLaunchScore(ol.score, ol.gameObject);
			while(prizesReached < prizeHits.Length && hits >= prizeHits[prizesReached])
				gameInterface.ShowMinigamePrizeReached(++prizesReached);
			gameInterface.UpdateMinigameLaunchBar(Mathf.Min(1.0f, (float)hits / prizeHits[prizeHits.Length - 1]));
		}
	}

	public void OnObjectLost(ObjectLaunched ol) {
		if(Playing && ol.objectType == ObjectLaunched.ObjectType.NORMAL)
			AddError();
	}

	void AddError() {
		comboManager.ResetCombo();
		// The HUD has three error marks; more errors (the cheat raises maxErrors) leave them as they are.
		if(errors < 3)
			gameInterface.ShowMinigameError(errors);
		errors++;
		if(errors < maxErrors)
			return;

		GameManager.MinigameLaunchResult result = new GameManager.MinigameLaunchResult();
		// Difficulty 1 wins no prize; each prize box reached adds one.
		result.difficulty = prizesReached + 1;
		result.totalHitCount = hits;
		gameManager.EndMinigame(result);
	}

	/// <summary>
	/// The paid continue clears every error.
	/// </summary>
	public void OnSaveMe() {
		while(errors > 0)
			if(--errors < 3)
				gameInterface.RemoveMinigameError(errors);
		lastLaunchTime = TimeManager.GetTime;
	}
}
