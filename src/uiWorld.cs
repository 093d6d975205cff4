/*
 * Builds a world page's mission icons once, placing one icon per configured mission at each
 * placeholder's position and hiding every placeholder. SetupWorld must run before
 * ShowMissionUnlocked, which reads the stored world id and the icon list that setup fills,
 * matching icons to missions by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class uiWorld : MonoBehaviour
{
	public GameObject uiMissionPrefab;
	public Color bgColor;
	public List<GameObject> missions;
	[System.NonSerialized]
	public WorldsPageController worldsPageController;

	[System.NonSerialized]
	public GameInterface interfaces;

	private bool initialized = false;
	private int worldId;
	private List<uiMissionIco> icoMissions;

	public void Awake() {
		icoMissions = new List<uiMissionIco>();
	}

	public void SetupWorld(int _worldId) {
		// The flag turns repeat calls into no-ops, so icons are not duplicated and a later,
		// different world id is ignored.
		if (!initialized) {
			worldId = _worldId;
			WorldConfiguration.World world = WorldConfiguration.Worlds[worldId];
			int missionsCount = world.missions.Count;
			int i = 0;
			int count = missions.Count;

			for (; i < count; i++) {
				GameObject go = missions[i];

				// With 5 placeholders and 3 missions, placeholders 3 and 4 get no icon but are
				// still hidden.
				if (i < missionsCount) {
					WorldConfiguration.Mission mission = world.missions[i];
					GameObject goM = Instantiate(uiMissionPrefab, go.transform.position, go.transform.rotation) as GameObject;
					goM.transform.parent = go.transform.parent;
					uiMissionIco comp = goM.GetComponent<uiMissionIco>();
					comp.SetupMission(mission.missionType, worldId, i, mission.locked || world.locked, !mission.unlockedShown && !mission.locked,  WorldConfiguration.Instance.IsMissionLockedForDate(_worldId, i), mission.stars, (object)mission == (object)WorldConfiguration.nextMission, worldsPageController, interfaces, mission.missionIcon);
					icoMissions.Add(comp);
				}
				go.SetActive(false);
			}
			initialized = true;
		}
	}

	public void ShowMissionUnlocked() {
		List<WorldConfiguration.Mission> missions = WorldConfiguration.worlds[worldId].missions;
		WorldConfiguration.Mission mission;
		int count = Mathf.Min(missions.Count, icoMissions.Count);
		for (int i = 0; i < count; i++) {
			mission = missions[i];
			if (!mission.unlockedShown && !mission.locked) {
				// The icon index matches the mission index; missions beyond the placeholders have
				// no icon.
				icoMissions[i].ShowMissionUnlocked();
				// Only the first mission that qualifies gets the unlock display.
				break;
			}
		}
	}
}
