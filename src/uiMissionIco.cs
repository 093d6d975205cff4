/*
 * A single mission button inside a world: SetupMission stores the mission's type, ids, lock flags
 * and stars and turns child objects on or off to match. A release is passed on to
 * WorldsPageController.OnMissionRelease only when the mission is neither locked nor date-locked; a
 * date-locked mission instead shows a countdown that Update keeps refreshing while it is visible.
 * ShowMissionUnlocked plays the unlock clip, and UnlockedAnimShowMission reveals the icons that
 * the _unlockToShow flag had hidden and records the unlock as shown.
 */
using UnityEngine;

public class uiMissionIco : MonoBehaviour {

	public GameObject ico;
	public GameObject icoBonus;
	public GameObject icoBoss;
	public GameObject icoLocked;
	public GameObject star0;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public UITextField worldIdTxt;

	public GameObject coinGo;
	public GameObject bossGo;
	public GameObject lockGo;
	public GameObject timerGo;
	public GameObject bonusLockedByDateGo;
	public UITextField bonusLockedByDateTxt;
	public GameObject levelGlowGo;

	public UITextField minigameTitle;
	public UITextField minigameBestScorelabel;
	public UITextField minigameBestScore;

	WorldConfiguration.Mission.MissionType missionType;
	int worldId;
	int missionId;
	bool locked;
	bool lockedForDate;
	int stars;
	
	WorldsPageController worldsPageController;
	GameInterface interfaces;

	/// <summary>
	/// Minigame missions only get their title and best-score texts. Every other type gets its
	/// number, stars, lock, bonus and boss visuals. _unlockToShow hides the content as if locked
	/// until the unlock animation reveals it.
	/// </summary>
	public void SetupMission(WorldConfiguration.Mission.MissionType _missionType, int _worldId, int _missionId, bool _locked, bool _unlockToShow, bool _lockedForDate, int _stars, bool isNextMission, WorldsPageController _worldsPageController, GameInterface _interfaces, WorldConfiguration.Mission.MissionIcon _missionIco) {
		worldsPageController = _worldsPageController;
		interfaces = _interfaces;
		missionType = _missionType;
		worldId = _worldId;
		missionId = _missionId;
		locked = _locked;
		lockedForDate = _lockedForDate;
		stars = _stars;
		if (missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
		{
			WorldConfiguration.Mission mission = WorldConfiguration.Worlds[worldId].missions[missionId];
			minigameTitle.text = Translator.Instance.GetText("minigame_volley");
			minigameBestScorelabel.text = Translator.Instance.GetText("record");
			// A best score of 0 or less is shown as "-".
			minigameBestScore.text = mission.bestscore > 0 ? mission.bestscore.ToString() : "-";
		}
		else
		{
			if (GetComponent<Animation>() != null)
			{
				GetComponent<Animation>().Stop();
			}
			// Numbers shown to the player start at 1, so mission 0 shows "1"; boss missions hide
			// the number.
			worldIdTxt.text = (missionId + 1).ToString();
			worldIdTxt.gameObject.SetActive(!(missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS));
			
			if (missionType == WorldConfiguration.Mission.MissionType.DEFAULT){
				// Default missions show exactly one of the four star objects when stars is 0 to 3
				// and the mission is open; any other star count shows none.
				star0.SetActive(stars == 0 && !locked && !_unlockToShow);
				star1.SetActive(stars == 1 && !locked && !_unlockToShow);
				star2.SetActive(stars == 2 && !locked && !_unlockToShow);
				star3.SetActive(stars == 3 && !locked && !_unlockToShow);
			} else {
				star0.SetActive(false);
				star1.SetActive(false);
				star2.SetActive(false);
				star3.SetActive(false);
			}
			
			lockGo.SetActive(locked || _unlockToShow);
			ico.SetActive(missionType == WorldConfiguration.Mission.MissionType.DEFAULT && !locked);
			icoBonus.SetActive((missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) && !locked && !_unlockToShow);
			icoBoss.SetActive(missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS && !locked && !_unlockToShow);
			icoLocked.SetActive(locked || _unlockToShow);
			// Locked missions are drawn at 80% scale.
			transform.localScale = locked ? Vector3.one*0.8f : Vector3.one;
			
			coinGo.SetActive((missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) && (!locked && !lockedForDate) && !_unlockToShow);
			bossGo.SetActive(missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS);
			// The timer marks bonus and boss missions that are locked by date, while the coin is
			// hidden for those.
			timerGo.SetActive((missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS || missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) && lockedForDate);
			
			levelGlowGo.SetActive(isNextMission);
			
			bonusLockedByDateGo.SetActive(false);
			
			// Only the two boss icon kinds change the boss sprite; any other value keeps the
			// sprite already set.
			switch (_missionIco)
			{
			case WorldConfiguration.Mission.MissionIcon.NINJA_BOSS:
				bossGo.GetComponent<SpriteRenderer>().sprite = interfaces.ninjaBossSprite;
				break;
			case WorldConfiguration.Mission.MissionIcon.KUNOICI_BOSS:
				bossGo.GetComponent<SpriteRenderer>().sprite = interfaces.kunoiciBossSprite;
				break;
			}
		}
	}

	void OnEnable()
	{
		// The date-lock text starts hidden each time the object is enabled; OnMissionRelease shows
		// its container.
		if (bonusLockedByDateTxt != null)
		{
			bonusLockedByDateTxt.gameObject.SetActive(false);
		}
	}

	public void ShowMissionUnlocked() {
		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().Play("btLevelUnlock");
		}
	}

	public void OnMissionRelease(UIButton button) {
		// Date-locked missions give feedback by setting the countdown text and playing the
		// feedback clip, and are not passed on.
		if (lockedForDate)
		{
			bonusLockedByDateGo.SetActive(true);
			bonusLockedByDateTxt.text = WorldConfiguration.GetLockedForDateString();
			bonusLockedByDateGo.GetComponent<Animation>().Play("LockedForDateFeedbackAnimation");
		}
		if (locked == false && lockedForDate == false)
			worldsPageController.OnMissionRelease(worldId, missionId, button);
	}
	
	/// <summary>
	/// Same visibility rules as SetupMission but without the _unlockToShow condition;
	/// SetUnlockShown(true) records that the reveal has happened.
	/// </summary>
	void UnlockedAnimShowMission() {
		if (missionType == WorldConfiguration.Mission.MissionType.DEFAULT){
			star0.SetActive(stars == 0 && !locked);
			star1.SetActive(stars == 1 && !locked);
			star2.SetActive(stars == 2 && !locked);
			star3.SetActive(stars == 3 && !locked);
		} else {
			star0.SetActive(false);
			star1.SetActive(false);
			star2.SetActive(false);
			star3.SetActive(false);
		}
		
		coinGo.SetActive((missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) && !locked);
		icoBonus.SetActive((missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS) && !locked);
		icoBoss.SetActive(missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS && !locked);
		WorldConfiguration.worlds[worldId].missions[missionId].SetUnlockShown(true);
	}

	void Update()
	{
		// Rewritten every frame while visible so the date-lock countdown stays current.
		if (bonusLockedByDateTxt != null && bonusLockedByDateTxt.gameObject.activeInHierarchy)
		{
			bonusLockedByDateTxt.text = WorldConfiguration.GetLockedForDateString();
		}
	}
}
