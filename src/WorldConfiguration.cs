/*
 * Builds and holds the game's fixed progression table: an array of worlds, each with an ordered
 * list of missions, created in code by InitWorlds when the component wakes. The world array, the
 * current world and mission selection and the next-mission marker are static, so every caller
 * shares one copy. Star and score totals are counted from mission data on each read. Callers pick
 * a world with CurrentWorldId before a mission with CurrentMissionId, then CheckForUnlocks opens
 * the next mission and any world whose star and completion rules are met. Bonus missions record
 * when they were last played for comparison with a shared lock time, and three cheat methods flip
 * lock flags and write them to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldConfiguration : MonoBehaviour {
	
	/// <summary>
	/// Sums GetWorldScore over every world, so only the best scores of DEFAULT missions count. It
	/// is recomputed on each read and needs worlds to be built already.
	/// </summary>
	public int TotalScore
	{
		get
		{
			int score = 0;
			int numberOfWorlds = worlds.Length;
			for (int i = 0 ; i < numberOfWorlds ; ++i)
			{
				score += worlds[i].GetWorldScore();
			}
			return score;
		}
	}
	
	/// <summary>
	/// Maximum stars available, filled by InitWorlds as three per DEFAULT mission; the table built
	/// here has 12 + 12 + 0 DEFAULT missions, giving 72.
	/// </summary>
	public int TotalStars;
		
	/// <summary>
	/// Counts stars actually earned in every mission of every world, bonus missions included, by
	/// adding each World.TotalStarsWon.
	/// </summary>
	public int TotalStarsWon
	{
		get
		{
			int totalStarsWon = 0;
			int numberOfWorlds = worlds.Length;
			for (int i = 0 ; i < numberOfWorlds ; ++i)
			{
				totalStarsWon += worlds[i].TotalStarsWon();
			}
			return totalStarsWon;
		}
	}
	
	/// <summary>
	/// Replaced whole by each InitWorlds call and shared by all instances; index 0 is the garden
	/// world, 1 the village world and 2 the minigames world.
	/// </summary>
	public static WorldConfiguration.World[] worlds;
	/// <summary>
	/// Last mission opened by CheckForUnlocks, or null after Awake. When a mission and a world both
	/// open in one call, the world's first mission wins because it is assigned later.
	/// </summary>
	public static WorldConfiguration.Mission nextMission;
	
	private static int currentWorldId;
	private static int currentMissionId;
	
	private static WorldConfiguration.World currentWorld;
	private static WorldConfiguration.Mission currentMission;

	
	public static WorldConfiguration.World CurrentWorld
	{
		get { return currentWorld; }
	}
	
	public static WorldConfiguration.Mission CurrentMission
	{
		get { return currentMission; }
	}
	
	/// <summary>
	/// Setting also caches worlds[value] as currentWorld; an out-of-range id throws
	/// IndexOutOfRangeException after the id itself has been stored.
	/// </summary>
	public static int CurrentWorldId {
		
		get {
			return currentWorldId;
		}
		
		set {
			currentWorldId = value;
			currentWorld = worlds[currentWorldId];
		}
	}
	
	/// <summary>
	/// Looks the mission up in the cached currentWorld, so CurrentWorldId must be set first or the
	/// lookup uses the world selected earlier.
	/// </summary>
	public static int CurrentMissionId
	{
		get
		{
			return currentMissionId;
		}
		
		set
		{
			currentMissionId = value;
			currentMission = currentWorld.missions[currentMissionId];
		}
	}
	
	
	/// <summary>
	/// Shared moment compared against each mission's lastPlayDateTime; this code only reads it.
	/// </summary>
	public static System.DateTime MissionLockDateTime;
	
	/// <summary>
	/// Returns a localized countdown to MissionLockDateTime, or an empty string once that moment
	/// has passed. Example: 2 h 15 m left gives "2 hours 15 minutes " with translated words and a
	/// trailing space, 40 m gives "40 minutes", and under a minute gives the less_then_1m text.
	/// TimeSpan.Hours is only the 0–23 component, so whole days are not shown.
	/// </summary>
	public static string GetLockedForDateString()
	{
		string result = string.Empty;
		if (System.DateTime.Now < WorldConfiguration.MissionLockDateTime)
		{
			TimeSpan timeLeft = WorldConfiguration.MissionLockDateTime - System.DateTime.Now;
			if (timeLeft.Hours > 0)
			{
				result = timeLeft.Hours.ToString() + " " + Translator.Instance.GetText("hours") + " "
					+ timeLeft.Minutes.ToString() + " " + Translator.Instance.GetText("minutes") + " ";
			}
			else if (timeLeft.Minutes > 0)
			{
				result = timeLeft.Minutes.ToString() + " " + Translator.Instance.GetText("minutes");
			}
			else
			{
				result = Translator.Instance.GetText("less_then_1m");
			}
		}
		return result;
	}
	
	/// <summary>
	/// Per-mission record: layout values come from the constructor, while progress fields such as
	/// stars, passed, best scores and lastPlayDateTime keep their initial values until changed
	/// elsewhere.
	/// </summary>
	public class Mission {
		
		public enum MissionType
		{
			DEFAULT,
			BONUS_BREAKABLES,
			BONUS_WINDOWS,
			BONUS_BOSS,
			MINIGAME_LAUNCH
		}
		
		public enum MissionIcon
		{
			NONE,
			NINJA_BOSS,
			KUNOICI_BOSS
		}
		
		public WorldConfiguration.Mission.MissionType missionType;
		
		public string sceneName;
		
		public int enemiesCount;
		public int breakablesCount;
		public bool locked = true;
		public int stars = 0;
		public bool passed = false;
		public bool unlockedShown = false;
		/// <summary>
		/// InitWorlds passes -1 for DEFAULT, boss and minigame missions and a positive value only
		/// for breakables and windows bonus missions.
		/// </summary>
		public float gameplayTime;
		public DateTime lastPlayDateTime;
		public MissionIcon missionIcon;
		
		public int bestscore = 0;
		public int bestcombo = 0;
		
		public Mission(Mission.MissionType _missionType, string _sceneName, int _enemiesCount,
			           int _breakablesCount, bool _locked, float _gameplayTime, Mission.MissionIcon _missionIcon)
		{
			missionType = _missionType;
			sceneName = _sceneName;
			enemiesCount = _enemiesCount;
			breakablesCount = _breakablesCount;
			locked = _locked;
			gameplayTime = _gameplayTime;
			missionIcon = _missionIcon;
		}
		
		public void SetUnlockShown(bool value)
		{
			unlockedShown = value;
		}
	}
	
	/// <summary>
	/// Named group of missions in play order; a mission's index in missions is the id used by
	/// CurrentMissionId and by the PlayerPrefs keys.
	/// </summary>
	public class World {
		
		public string worldName;
		public List<WorldConfiguration.Mission> missions;
		public bool locked = true;
		public bool unlockedShown = false;
		/// <summary>
		/// Stars earned across all worlds that CheckForUnlocks requires before opening this world;
		/// the village world needs 28.
		/// </summary>
		public int unlockStars;
		/// <summary>
		/// Cleared only for the minigames world.
		/// </summary>
		public bool showStars = true;
		
		public World(string _worldName, bool _locked, int _unlockStars) {
			
			worldName = _worldName;
			locked = _locked;
			unlockStars = _unlockStars;
			missions = new List<Mission>();
		}
		
		/// <summary>
		/// Appends, so the order of calls defines mission ids.
		/// </summary>
		public void AddMission(Mission.MissionType _missionType, string _sceneName, 
			int _enemiesCount, int _breakablesCount, bool _locked, float _gameplayTime, Mission.MissionIcon _missionIcon)
		{
			missions.Add(new Mission(_missionType, _sceneName, _enemiesCount, _breakablesCount, _locked, _gameplayTime, _missionIcon));
		}
		
		/// <summary>
		/// Adds three for each DEFAULT mission regardless of progress; bonus and minigame missions
		/// add nothing.
		/// </summary>
		public int TotalStars()
		{
			int result = 0;
			int numberOfMissions = missions.Count;
			for (int i = 0 ; i < numberOfMissions ; ++i)
			{
				if (missions[i].missionType == WorldConfiguration.Mission.MissionType.DEFAULT)
			    {
					result += 3;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Sums earned stars of every mission, not only DEFAULT ones, unlike TotalStars.
		/// </summary>
		public int TotalStarsWon()
		{
			int result = 0;
			int numberOfMissions = missions.Count;
			for (int i = 0 ; i < numberOfMissions ; ++i)
			{ 
				result += missions[i].stars;
			}
			return result;
		}
		
		public int GetWorldScore()
		{
			int result = 0;
			int numberOfMissions = missions.Count;
			for (int i = 0 ; i < numberOfMissions ; ++i)
			{
				if (missions[i].missionType == Mission.MissionType.DEFAULT)
				{
					result += missions[i].bestscore;
				}
			}
			return result;
		}
	}
	
	public static WorldConfiguration.World[] Worlds {
		get {
			return worlds;
		}
	}
	
	/// <summary>
	/// Works in two steps. First, if the current mission is not the last and the next one is
	/// locked, it unlocks it, clears its shown flag so it can be announced, and stores it in
	/// nextMission. Then, from index 1, each locked world opens when earned stars reach unlockStars
	/// and the last mission of the previous world is passed; world 0 is never checked. currentWorld
	/// must be set before calling.
	/// </summary>
	public void CheckForUnlocks()
	{
		if (currentMissionId < currentWorld.missions.Count - 1 && 
			currentWorld.missions[currentMissionId+1].locked)
		{
			nextMission = currentWorld.missions[currentMissionId+1];
			currentWorld.missions[currentMissionId+1].locked = false;
			currentWorld.missions[currentMissionId+1].unlockedShown = false;
		}
		
		int totalStars = TotalStarsWon;
		
		for (int i = 1; i < worlds.Length; i++) {
			WorldConfiguration.World world = worlds[i];			
            // The && chain short-circuits, so the previous world's last mission is read only for a
            // locked world meeting its star threshold; that previous world must hold at least one
            // mission. Example: with 28 stars and the garden boss mission passed, the village
            // world opens.
            if (world.locked && world.unlockStars <= totalStars && worlds[i - 1].missions[worlds[i - 1].missions.Count - 1].passed)
            {
            	world.locked = false;
				
            	if (world.missions.Count > 0)
                {
					nextMission = world.missions[0];
				}
			}
		}
	}
	
	/// <summary>
	/// Stamps the current time only for the three bonus types; DEFAULT and minigame missions are
	/// left unchanged. Both indices must be valid.
	/// </summary>
	public void NotifyMissionPlayed(int worldId, int missionId)
	{
		WorldConfiguration.Mission mission = worlds[worldId].missions[missionId];
		
		if (mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS 
		 || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES 
		 || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS)
		{
			mission.lastPlayDateTime = System.DateTime.Now;
		}
	}
	
	/// <summary>
	/// True when the lock time is less than one whole day after lastPlayDateTime, or is before it.
	/// The int cast truncates toward zero: 0.9 days gives 0 and -2.5 gives -2, both locked, while
	/// 1.2 gives 1, not locked. A never-played mission holds DateTime's default minimum value, so
	/// the gap is large and it reads as not locked.
	/// </summary>
	public bool IsMissionLockedForDate(int worldId, int missionId)
	{
		WorldConfiguration.Mission mission = worlds[worldId].missions[missionId];
		return (int)(MissionLockDateTime - mission.lastPlayDateTime).TotalDays <= 0;
	}
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the most recently awakened instance is the one held.
	/// </summary>
	public static WorldConfiguration Instance = null;
	
	/// <summary>
	/// Returns the first world after index 0 that is unlocked, not yet shown and has missions, or
	/// -1. It does not set unlockedShown itself. The minigames world starts already shown, so with
	/// this table only the village world can be returned.
	/// </summary>
	public int FindWorldUnlockedToShow()
	{
		int numberOfWorlds = worlds.Length;
		for (int i = 1 ; i < numberOfWorlds ; ++i)
		{
			if (!worlds[i].locked && !worlds[i].unlockedShown && worlds[i].missions.Count > 0)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Gives every bonus-typed mission in every world a fixed past lastPlayDateTime, so
	/// IsMissionLockedForDate sees a gap of many days.
	/// </summary>
	public void UnlockLevelBonusCheat()
	{
		int numberOfWorlds = worlds.Length;
		for (int i = 0 ; i < numberOfWorlds ; ++i)
		{
			WorldConfiguration.World world = worlds[i];
			int numberOfMissions = world.missions.Count;
			for (int j = 0 ; j < numberOfMissions ; ++j)
			{
				WorldConfiguration.Mission mission = world.missions[j];
				if (mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS 
		 			|| mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES 
		 			|| mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS)
				{
					// The fixed past date is also written to PlayerPrefs under
					// "w_{i}_m_{j}_llDate", in the round-trip format that reads back in any
					// culture.
					mission.lastPlayDateTime = new System.DateTime(2014, 5, 5, 18, 53, 0); // задняя дата
					PlayerPrefs.SetString("w_" + i + "_m_" + j + "_llDate", mission.lastPlayDateTime.ToString("o"));
				}
			}
		}
	}
		
	/// <summary>
	/// Touches only the world that is the same object as CurrentWorld. Its missions become unlocked
	/// and already shown, so no unlock announcement follows. Each mission's lock key is saved as 0,
	/// while the new date is kept in memory only.
	/// </summary>
	public void UnlockLevelsCheat()
	{
		int numberOfWorlds = worlds.Length;
		for (int i = 0 ; i < numberOfWorlds ; ++i)
		{
			if (CurrentWorld == worlds[i])
			{
				WorldConfiguration.World curWorld = CurrentWorld;
				
				int numberOfMissions = curWorld.missions.Count;
				for (int j = 0 ; j < numberOfMissions ; ++j)
				{
					WorldConfiguration.Mission mission = curWorld.missions[j];
					mission.locked = false;
					mission.unlockedShown = true;
					PlayerPrefs.SetInt("w_" + i+ "_m_" + j + "_lock", 0);
					mission.lastPlayDateTime = new System.DateTime(2014, 5, 5, 18, 53, 0); // задняя дата
				}
			}
		}
	}
	
	/// <summary>
	/// Unlocks every world and its first mission. The world key is always saved as 0 because locked
	/// was just cleared, and the first-mission key is saved even when the world has no missions.
	/// The first mission's shown flag is cleared so it can be announced.
	/// </summary>
	public void UnlockWorldsCheat()
	{
		int numberOfWorlds = worlds.Length;
		for (int i = 0 ; i < numberOfWorlds ; ++i)
		{
			worlds[i].locked = false;
			PlayerPrefs.SetInt("w_" + i + "_lock", (!worlds[i].locked ? 0 : 1));
			
			if (worlds[i].missions.Count > 0)
			{
				WorldConfiguration.Mission mission = worlds[i].missions[0];
				mission.locked = false;
				mission.unlockedShown = false;
			}
			PlayerPrefs.SetInt("w_" + i + "_m_0_lock", 0);
		}
	}
	
	/// <summary>
	/// Rebuilds the whole table from scratch, discarding any progress held in memory; nothing is
	/// read from PlayerPrefs here. TotalStars is recomputed at the end.
	/// </summary>
	public void InitWorlds()
	{
#region Garden
		worlds = new WorldConfiguration.World[3];
		WorldConfiguration.World gardenWorld = new WorldConfiguration.World("garden_world_title", false, 0);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_1", 8, 3, false, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_2", 8, 5, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES,
			"Level_1_3", 0, 20, true, 10.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_4", 10, 5, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_5", 15, 5, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_WINDOWS,
			"Level_1_6", 0, 0, true, 90.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_7", 20, 7, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_8", 20, 7, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES,
			"Level_1_9", 0, 25, true, 12.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_10", 20, 10, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_11", 20, 10, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_WINDOWS,
			"Level_1_12", 0, 0, true, 90.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_13", 25, 12, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_14", 25, 12, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES,
			"Level_1_15", 0, 30, true, 15.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_16", 30, 15, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_1_17", 35, 15, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		gardenWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BOSS,
			"Level_1_18", 1, 1, true, -1, WorldConfiguration.Mission.MissionIcon.NINJA_BOSS);
		worlds[0] = gardenWorld;
		
		// The garden world and its first mission start open and marked shown, so nothing is
		// announced at the start.
		gardenWorld.unlockedShown = true;
		gardenWorld.missions[0].unlockedShown = true;
		
		
#endregion
#region Village
		// The village world starts locked with a 28-star threshold; its first mission is created
		// unlocked but stays unplayable until the world opens.
		WorldConfiguration.World villageWorld = new WorldConfiguration.World("village_world_title", true, 28);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_1", 20, 8, false, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_2", 20, 8, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES,
			"Level_2_3", 0, 20, true, 10.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_4", 20, 10, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_5", 20, 10, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_WINDOWS,
			"Level_2_6", 0, 0, true, 90.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_7", 25, 12, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_8", 25, 12, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES,
			"Level_2_9", 0, 25, true, 12.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_10", 25, 12, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_11", 25, 12, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_WINDOWS,
			"Level_2_12", 0, 0, true, 90.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_13", 30, 15, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_14", 30, 15, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES,
			"Level_2_15", 0, 30, true, 15.0f, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_16", 30, 15, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.DEFAULT,
			"Level_2_17", 30, 15, true, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		villageWorld.AddMission(WorldConfiguration.Mission.MissionType.BONUS_BOSS,
			"Level_2_18", 1, 1, true, -1, WorldConfiguration.Mission.MissionIcon.KUNOICI_BOSS);
		worlds[1] = villageWorld;
#endregion		

#region Minigames

		// Starts unlocked, so its unlockStars of 6 is never consulted by CheckForUnlocks, which
		// only tests locked worlds.
		WorldConfiguration.World minigamesWorld = new WorldConfiguration.World("minigames_world_title", false, 6);
		minigamesWorld.AddMission(WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH,
			"Level_ShurikenVolley", 0, 0, false, -1, WorldConfiguration.Mission.MissionIcon.NONE);
		minigamesWorld.showStars = false;
		minigamesWorld.unlockedShown = true;
		worlds[2] = minigamesWorld;
		
		for(int i = 0 ; i < minigamesWorld.missions.Count ; ++i )
		{
			minigamesWorld.missions[i].unlockedShown = true;
		}
		
#endregion

		// Reset before summing so repeated InitWorlds calls do not accumulate.
		TotalStars = 0;
		int worldsCount = worlds.Length;
		for (int i = 0 ; i < worldsCount ; ++i)
		{
			TotalStars += worlds[i].TotalStars();
		}
	}
	
	/// <summary>
	/// Static fields outlive this component, so each Awake clears nextMission and rebuilds the
	/// table after publishing Instance.
	/// </summary>
	private void Awake() {
		Instance = this;
		nextMission = null;
		InitWorlds();
	}
	
	private void OnDestroy()
	{
		Instance = null;
	}
}
