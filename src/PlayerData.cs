/*
 * Keeps one player's progress in static fields and moves it between three forms. The first is
 * PlayerPrefs keys prefixed with a player id, handled by Load, Save and their world helpers. The
 * second is a flat string dictionary, built by GetGameProgress and read back by
 * LoadSavedGameProgress. The third is the live WorldConfiguration and InventoryManager objects.
 * Load reads every key with a default, may rewrite mission scores through ScorePatch, and calls
 * Reset when the coin counters disagree. ComputeLifeRecharge advances lives over elapsed seconds,
 * and the Extract methods read summary values from a dictionary without changing any state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Inventory;

public class PlayerData
{
	/// <summary>
	/// Seconds needed to earn one life in ComputeLifeRecharge; nothing in this class assigns it, so
	/// the -1 start value stays until other code sets it.
	/// </summary>
	public static float RECHARGE_LIFE_TIME = -1;
	/// <summary>
	/// Upper bound for lifes. Reset and ResetGameByUser set it from GameManager (or 3), Load reads
	/// it from key "maxlifes" falling back to its current value, and LoadSavedGameProgress reads it
	/// from the dictionary.
	/// </summary>
	public static int MAX_LIFES = -1;
	
	/// <summary>
	/// Written directly by Load, ResetGameByUser and LoadSavedGameProgress, which skips the
	/// achievement checks in the Coins setter; stored under prefs key "cheathere" and dictionary
	/// key "co".
	/// </summary>
	static int coins;
	/// <summary>
	/// Together with coins_spent, Load uses these totals to check coins: coins may not exceed
	/// coins_earn - coins_spent.
	/// </summary>
	static int coins_earn = 0;
	static int coins_spent = 0;
	/// <summary>
	/// Persisted as "bmc" in prefs and the dictionary; no logic in this class reads it.
	/// </summary>
	public static int bonusMoneyCounter;
	static int lifes = 3;
	/// <summary>
	/// Seconds left until the next life; -1 means no countdown is running, and ComputeLifeRecharge
	/// turns any negative value into -1.
	/// </summary>
	static float lifeRechargeTime = -1;
	/// <summary>
	/// Round-trip ("o") DateTime string; Save overwrites it with the current time on every call, so
	/// after a save it always holds the save time.
	/// </summary>
	static string lastPlayTime;
	/// <summary>
	/// Stored as 1 or 0, like every bool field here; Load treats any stored value other than 1 as
	/// false.
	/// </summary>
	public static bool NoAds;
	public static bool BoughtCoinPack;
    /// <summary>
    /// On a player with no stored keys, Load defaults the swipe, invite-to-shop and welcome flags
    /// to false and all the first-time shop, inventory, windows, breakables and reward flags to
    /// true.
    /// </summary>
    public static bool TutorialSwipeShown;
    public static bool TutorialInviteToShop;
    public static bool TutorialFirstTimeShop;
	public static bool TutorialFirstTimeShopCollections;
	public static bool TutorialFirstTimeShopScrolls;
	public static bool TutorialFirstTimeShopElixirs;
	public static bool TutorialFirstTimeShopCoinpack;
	public static bool TutorialFirstTimeInventory;
	public static bool TutorialFirstTimeInventoryShurikens;
	public static bool TutorialFirstTimeInventoryScrolls;
	public static bool TutorialFirstTimeInventoryCollections;
	public static bool TutorialFirstTimeWindows;
	public static bool TutorialFirstTimeBreackables;
	public static bool TutorialFirstTimeReward;
	public static bool TutorialWelcome;
	/// <summary>
	/// Time of the last daily video reward as a DateTime string; empty (the Load default) makes
	/// GetTimeForNextDailyVideoReward report the reward as available now.
	/// </summary>
	public static string dailyVideoRewardTime;

	public static string DailyVideoRewardTime
	{
		get { return PlayerData.dailyVideoRewardTime; }
		set { PlayerData.dailyVideoRewardTime = value; }
	}	

	public static string LastPlayTime
	{
		get { return PlayerData.lastPlayTime; }
		set { PlayerData.lastPlayTime = value; }
	}	
	
	/// <summary>
	/// Not stored by this class; read live from WorldConfiguration and exported only as dictionary
	/// key "ts".
	/// </summary>
	public static int Score {
		get {return WorldConfiguration.Instance.TotalScore;}		
	}
	public static int Lifes
	{
		get { return PlayerData.lifes;}
		set { PlayerData.lifes = value;}
	}

	public static float LifeRechargeTime
	{
		get { return PlayerData.lifeRechargeTime;}
		set { PlayerData.lifeRechargeTime = value;}
	}
	
	/// <summary>
	/// The setter checks all three thresholds on every assignment, not only when one is crossed:
	/// setting 12000 calls the 150, 3000 and 10000 notifications each time.
	/// </summary>
	public static int Coins 
	{ 
		get { return PlayerData.coins; }
		set { PlayerData.coins = value; if(PlayerData.coins >= 150) {SA_Singleton<AchievementsManager>.instance.NotifyCoinsOwn150();} if(PlayerData.coins >= 3000) {SA_Singleton<AchievementsManager>.instance.NotifyCoinsOwn3000();}	if(PlayerData.coins >= 10000) {SA_Singleton<AchievementsManager>.instance.NotifyCoinsOwn10000();} }
	}	
	public static int CoinsEarn 
	{ 
		get { return PlayerData.coins_earn; }
		set { PlayerData.coins_earn = value;}
	}	
	public static int CoinsSpent 
	{ 
		get { return PlayerData.coins_spent; }
		set { PlayerData.coins_spent = value;}
	}	
	
	/// <summary>
	/// Order matters: Load copies the guest's keys into the static fields, DeleteAll then removes
	/// the guest keys, and Save writes the still-loaded fields under the logged-in PlayerId.
	/// </summary>
	public static void SwitchFromGuest()
	{
		Load("guest");
		DeleteAll("guest");
		Save(SA_Singleton<LoginManager>.instance.PlayerId);
	}
	
	/// <summary>
	/// Wipes the logged-in player's stored progress like Reset but carries the three coin counters
	/// over. They are copied into locals first because Load reads them back as 0 from the emptied
	/// prefs. The restored values are not saved here; they reach PlayerPrefs on the next Save.
	/// </summary>
	public static void ResetGameByUser()
	{
		// MAX_LIFES is set before Load because Load uses its current value as the fallback for
		// "maxlifes", which DeleteAll has just removed.
		GameObject gameManagers = GameObject.FindGameObjectWithTag("gameManagers");
		if (gameManagers != null)
		{
			GameManager gm = gameManagers.GetComponent<GameManager>();
			MAX_LIFES = gm.MaxLifes;
		}
		else
		{
			MAX_LIFES = 3;
		}
		
		int coins = PlayerData.coins;
		int coins_earn = PlayerData.coins_earn;
		int coins_spent = PlayerData.coins_spent;
		
		// PlayerPrefs.Save commits the deletions before the worlds are rebuilt and reloaded.
		DeleteAll(SA_Singleton<LoginManager>.instance.PlayerId);
		PlayerPrefs.Save();
		
		WorldConfiguration.Instance.InitWorlds();
		Load(SA_Singleton<LoginManager>.instance.PlayerId);
		
		PlayerData.coins = coins;
		PlayerData.coins_earn = coins_earn;
		PlayerData.coins_spent = coins_spent;
	}
	
	/// <summary>
	/// Called by Load when the coin check fails, so Load → Reset → Load nests once. After
	/// DeleteAll, the inner Load reads coins, coins_earn and coins_spent as 0, and 0 &gt; 0 - 0 is
	/// false, so it does not call Reset again.
	/// </summary>
	public static void Reset()
	{
		GameObject gameManagers = GameObject.FindGameObjectWithTag("gameManagers");
		if (gameManagers != null)
		{
			GameManager gm = gameManagers.GetComponent<GameManager>();
			MAX_LIFES = gm.MaxLifes;
		}
		else
		{
			MAX_LIFES = 3;
		}
		DeleteAll(SA_Singleton<LoginManager>.instance.PlayerId);
		PlayerPrefs.Save();
		
		WorldConfiguration.Instance.InitWorlds();
		Load(SA_Singleton<LoginManager>.instance.PlayerId);
		
	}
	
	/// <summary>
	/// Removes every per-player key this class writes, then the world keys and the inventory's own
	/// keys; "ts", which only Load reads, is removed here too.
	/// </summary>
	public static void DeleteAll(string playerId)
	{
		Debug.Log("###DELETEALL " + playerId);
		PlayerPrefs.DeleteKey(playerId + "ts");
		PlayerPrefs.DeleteKey(playerId + "lifes");
		PlayerPrefs.DeleteKey(playerId + "maxlifes");
		PlayerPrefs.DeleteKey(playerId + "cheathere");
		PlayerPrefs.DeleteKey(playerId + "c_ea");
		PlayerPrefs.DeleteKey(playerId + "c_sp");
		PlayerPrefs.DeleteKey(playerId + "noads");
		PlayerPrefs.DeleteKey(playerId + "bmc");
		PlayerPrefs.DeleteKey(playerId + "lrt");
		PlayerPrefs.DeleteKey(playerId + "lpt");
		PlayerPrefs.DeleteKey(playerId + "bCoin");
		PlayerPrefs.DeleteKey(playerId + "tut_swipe");
		PlayerPrefs.DeleteKey(playerId + "tut_invtoshop");
		PlayerPrefs.DeleteKey(playerId + "tut_firstshop");
        PlayerPrefs.DeleteKey(playerId + "tut_firstshopcoll");
        PlayerPrefs.DeleteKey(playerId + "tut_firstshopscrolls");
        PlayerPrefs.DeleteKey(playerId + "tut_firstshopelix");
		PlayerPrefs.DeleteKey(playerId + "tut_firstshopcoinpack");
        PlayerPrefs.DeleteKey(playerId + "tut_firstinvent");
        PlayerPrefs.DeleteKey(playerId + "tut_firstinventshuri");
        PlayerPrefs.DeleteKey(playerId + "tut_firstinventscrolls");
        PlayerPrefs.DeleteKey(playerId + "tut_firstinventcoll");
        PlayerPrefs.DeleteKey(playerId + "tut_firstwindows");
        PlayerPrefs.DeleteKey(playerId + "tut_firstbreackables");
        PlayerPrefs.DeleteKey(playerId + "tut_firstreward");
		PlayerPrefs.DeleteKey(playerId + "tut_welcome");
        PlayerPrefs.DeleteKey(playerId + "tut_firstinventscrolls");        
        PlayerPrefs.DeleteKey(playerId + "tut_firstinventscrolls");
        PlayerPrefs.DeleteKey(playerId + "tut_firstinventscrolls");
		PlayerPrefs.DeleteKey(playerId + "_daily_video_reward");
		// Uses the current world and mission counts, so keys stored for indexes beyond the current
		// layout are left in place.
		DeleteWorldsPlayerPrefs(playerId);
		InventoryManager.Instance.DeletePlayerPrefs(playerId);
	}
	
	/// <summary>
	/// Keys follow playerId + "w_{i}_..." for worlds and playerId + "w_{i}_m_{j}_..." for missions;
	/// world 1 mission 3 stars is playerId + "w_1_m_3_stars".
	/// </summary>
	public static void DeleteWorldsPlayerPrefs(string playerId)
	{		
		PlayerPrefs.DeleteKey(playerId + "cWorld");
		PlayerPrefs.DeleteKey(playerId + "ctMission");
		
		int wcount = WorldConfiguration.worlds.Length;		
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.worlds[i];
			PlayerPrefs.DeleteKey(playerId + "w_" + i + "_lock");
			PlayerPrefs.DeleteKey(playerId + "w_" + i + "_unlockshown");
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_stars");
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_pass");
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_lock");
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_unlockshown");
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_llDate");
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_bscore");
				PlayerPrefs.DeleteKey(playerId + "w_" + i + "_m_" + j + "_bcombo");
			}
		}
	}
	
	/// <summary>
	/// Fills every static field from the player's keys, using defaults for a new player: 3 lifes, 0
	/// coins, no recharge countdown (-1), and the current time as last play time. Worlds are loaded
	/// before the score check below, because ScorePatch reads each mission's passed and stars
	/// values.
	/// </summary>
	public static void Load(string playerId)
	{
		lifes = PlayerPrefs.GetInt(playerId + "lifes", 3);
		// The fallback is MAX_LIFES's current value, so whatever Reset or another caller set last
		// becomes the default for a player without this key.
		MAX_LIFES = PlayerPrefs.GetInt(playerId + "maxlifes", MAX_LIFES);
		coins = PlayerPrefs.GetInt(playerId + "cheathere", 0);
		coins_earn = PlayerPrefs.GetInt(playerId + "c_ea", 0);
		coins_spent = PlayerPrefs.GetInt(playerId + "c_sp", 0);
		NoAds = (PlayerPrefs.GetInt(playerId + "noads", 0) == 1);
		bonusMoneyCounter = PlayerPrefs.GetInt(playerId + "bmc", 0);
		lifeRechargeTime = PlayerPrefs.GetFloat(playerId + "lrt", -1);
		lastPlayTime = PlayerPrefs.GetString(playerId + "lpt", DateTime.Now.ToString("o"));
		
		BoughtCoinPack = (PlayerPrefs.GetInt(playerId + "bCoin", 0) == 1);
		TutorialSwipeShown = (PlayerPrefs.GetInt(playerId + "tut_swipe", 0) == 1);
        TutorialInviteToShop = (PlayerPrefs.GetInt(playerId + "tut_invtoshop", 0) == 1);
        TutorialFirstTimeShop = (PlayerPrefs.GetInt(playerId + "tut_firstshop", 1) == 1);
		TutorialFirstTimeShopCollections = (PlayerPrefs.GetInt(playerId + "tut_firstshopcoll", 1) == 1);
        TutorialFirstTimeShopScrolls = (PlayerPrefs.GetInt(playerId + "tut_firstshopscrolls", 1) == 1);
        TutorialFirstTimeShopElixirs = (PlayerPrefs.GetInt(playerId + "tut_firstshopelix", 1) == 1);
		TutorialFirstTimeShopCoinpack = (PlayerPrefs.GetInt(playerId + "tut_firstshopcoinpack", 1) == 1);
        TutorialFirstTimeInventory = (PlayerPrefs.GetInt(playerId + "tut_firstinvent", 1) == 1);
        TutorialFirstTimeInventoryShurikens = (PlayerPrefs.GetInt(playerId + "tut_firstinventshuri", 1) == 1);
        TutorialFirstTimeInventoryScrolls = (PlayerPrefs.GetInt(playerId + "tut_firstinventscrolls", 1) == 1);
        TutorialFirstTimeInventoryCollections = (PlayerPrefs.GetInt(playerId + "tut_firstinventcoll", 1) == 1);
        TutorialFirstTimeWindows = (PlayerPrefs.GetInt(playerId + "tut_firstwindows", 1) == 1);
        TutorialFirstTimeBreackables = (PlayerPrefs.GetInt(playerId + "tut_firstbreackables", 1) == 1);
        TutorialFirstTimeReward = (PlayerPrefs.GetInt(playerId + "tut_firstreward", 1) == 1);
		TutorialWelcome = (PlayerPrefs.GetInt(playerId + "tut_welcome", 0) == 1);
        dailyVideoRewardTime = PlayerPrefs.GetString(playerId + "_daily_video_reward", String.Empty);
		LoadWorldsPlayerPrefs(playerId);
		InventoryManager.Instance.LoadPlayerPrefs(playerId);
		
		
		// A positive "ts" is spread over the missions' best scores by ScorePatch, which also
		// deletes the key; Save then persists the patched scores, so later loads skip this branch.
		int oldScore = PlayerPrefs.GetInt(playerId + "ts", 0);
		if (oldScore > 0)
		{
			ScorePatch(playerId, oldScore);
			Save(playerId);
		}
		// Example: coins 500, coins_earn 400, coins_spent 0 gives 500 > 400, so Reset runs. Reset
		// clears and reloads the logged-in PlayerId, which need not equal the playerId argument
		// (SwitchFromGuest passes "guest").
		if (coins > coins_earn - coins_spent)
		{
			Debug.Log("KIMO *********************************** ANT_CHEA RESETTING: coins " + coins + " coins_earn " + coins_earn + " coins_spent " + coins_spent);
			Reset();
		}
	}
	
	/// <summary>
	/// InitWorlds first puts every world and mission back to its configured state, so the stored
	/// lock values below can only unlock, never add locks.
	/// </summary>
	public static void LoadWorldsPlayerPrefs(string playerId)
	{		
		WorldConfiguration.Instance.InitWorlds();	// we suppose we are going to reset configuration data from prefs
		
		WorldConfiguration.CurrentWorldId = PlayerPrefs.GetInt(playerId + "cWorld", 0); 
		// A stored world id of 2 is loaded as 0; other ids, including out-of-range ones, pass
		// through unchanged.
		if (WorldConfiguration.CurrentWorldId == 2)
		{
			WorldConfiguration.CurrentWorldId = 0;
		}
		WorldConfiguration.CurrentMissionId = PlayerPrefs.GetInt(playerId + "ctMission", 0);
		
			
		int wcount = WorldConfiguration.worlds.Length;
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.worlds[i];
			// A stored 1, or a missing key (default 1), keeps the configured lock state; only a
			// stored 0 unlocks the world.
			worldGO.locked = (PlayerPrefs.GetInt(playerId + "w_" + i + "_lock", 1) == 1)? worldGO.locked : false;
			// A configured true stays true; otherwise the stored value decides, with a missing key
			// meaning false.
			worldGO.unlockedShown = worldGO.unlockedShown ? true : (PlayerPrefs.GetInt(playerId + "w_" + i + "_unlockshown", 0) == 1);
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{
				WorldConfiguration.Mission missionGO = worldGO.missions[j];
				// Stars, passed, best score and best combo replace the configured values outright;
				// a missing key gives 0 or false.
				missionGO.stars = PlayerPrefs.GetInt(playerId + "w_" + i + "_m_" + j + "_stars", 0);
				missionGO.passed = PlayerPrefs.GetInt(playerId + "w_" + i + "_m_" + j + "_pass", 0) == 1? true : false;
				missionGO.locked = (PlayerPrefs.GetInt(playerId + "w_" + i + "_m_" + j + "_lock", 1) == 1)? missionGO.locked : false;
				missionGO.unlockedShown = missionGO.unlockedShown ? true : (PlayerPrefs.GetInt(playerId + "w_" + i + "_m_" + j + "_unlockshown", 0) == 1);
				missionGO.bestscore = PlayerPrefs.GetInt(playerId + "w_" + i + "_m_" + j + "_bscore", 0);
				missionGO.bestcombo = PlayerPrefs.GetInt(playerId + "w_" + i + "_m_" + j + "_bcombo", 0);
				 
				string lDate = PlayerPrefs.GetString(playerId + "w_" + i + "_m_" + j + "_llDate", String.Empty);
				// The stored string comes from SaveWorldsPlayerPrefs in "o" format; an empty or
				// missing value falls back to a fixed DateTime instead of parsing.
				if (lDate.Length > 0)
				{
					missionGO.lastPlayDateTime = DateTime.Parse(lDate);
				}
				else
				{
					missionGO.lastPlayDateTime = new DateTime(2014, 5, 5, 18, 53, 0);	
				}
		
				// Overwritten on each match, so nextMission ends as the last unlocked mission of
				// an unlocked world in loop order; with worlds 0 and 1 unlocked and missions 0-4
				// of world 1 unlocked, it is world 1 mission 4.
				if (!missionGO.locked && !worldGO.locked)
					WorldConfiguration.nextMission = missionGO;
			}
		}
	}
	
	/// <summary>
	/// Writes the same keys Load reads, then the world and inventory keys, and flushes everything
	/// with one PlayerPrefs.Save at the end.
	/// </summary>
	public static void Save(string playerId)
	{
		PlayerPrefs.SetInt(playerId + "lifes", lifes);
		PlayerPrefs.SetInt(playerId + "maxlifes", MAX_LIFES);
		PlayerPrefs.SetInt(playerId + "cheathere", coins);
		PlayerPrefs.SetInt(playerId + "c_ea", coins_earn);
		PlayerPrefs.SetInt(playerId + "c_sp", coins_spent);
		PlayerPrefs.SetInt(playerId + "noads", NoAds? 1:0);
		PlayerPrefs.SetInt(playerId + "bmc", bonusMoneyCounter);
		PlayerPrefs.SetFloat(playerId + "lrt", lifeRechargeTime);
		// The current time is stamped here, so ComputeDeltaSecondsFromLastSession later measures
		// the offline time from the most recent save.
		lastPlayTime = DateTime.Now.ToString("o");
		PlayerPrefs.SetString(playerId + "lpt", lastPlayTime);
		
		PlayerPrefs.SetInt(playerId + "bCoin", BoughtCoinPack? 1:0);
		PlayerPrefs.SetInt(playerId + "tut_swipe", TutorialSwipeShown? 1:0);
		PlayerPrefs.SetInt(playerId + "tut_invtoshop", TutorialInviteToShop? 1:0);
		PlayerPrefs.SetInt(playerId + "tut_firstshop", TutorialFirstTimeShop? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstshopcoll", TutorialFirstTimeShopCollections? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstshopscrolls", TutorialFirstTimeShopScrolls? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstshopelix", TutorialFirstTimeShopElixirs? 1:0);
		PlayerPrefs.SetInt(playerId + "tut_firstshopcoinpack", TutorialFirstTimeShopCoinpack? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstinvent", TutorialFirstTimeInventory? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstinventshuri", TutorialFirstTimeInventoryShurikens? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstinventscrolls", TutorialFirstTimeInventoryScrolls? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstinventcoll", TutorialFirstTimeInventoryCollections? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstwindows", TutorialFirstTimeWindows? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstbreackables", TutorialFirstTimeBreackables? 1:0);
        PlayerPrefs.SetInt(playerId + "tut_firstreward", TutorialFirstTimeReward? 1:0);
		PlayerPrefs.SetInt(playerId + "tut_welcome", TutorialWelcome ? 1 : 0);
        PlayerPrefs.SetString(playerId + "_daily_video_reward", dailyVideoRewardTime);
		SaveWorldsPlayerPrefs(playerId);	
		InventoryManager.Instance.SavePlayerPrefs(playerId);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Writes lock and shown flags as 1/0 and the last play date in "o" format, which
	/// LoadWorldsPlayerPrefs parses back; it does not flush, because Save does.
	/// </summary>
	public static void SaveWorldsPlayerPrefs(string playerId)
	{		
		PlayerPrefs.SetInt(playerId + "cWorld", WorldConfiguration.CurrentWorldId); 
		PlayerPrefs.SetInt(playerId + "ctMission", WorldConfiguration.CurrentMissionId);
		int wcount = WorldConfiguration.worlds.Length;
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.worlds[i];
			PlayerPrefs.SetInt(playerId + "w_" + i + "_lock", worldGO.locked? 1 : 0);
			PlayerPrefs.SetInt(playerId + "w_" + i + "_unlockshown", worldGO.unlockedShown? 1 : 0);
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{	
				WorldConfiguration.Mission missionGO = worldGO.missions[j];
				PlayerPrefs.SetInt(playerId + "w_" + i + "_m_" + j + "_stars", missionGO.stars);
				PlayerPrefs.SetInt(playerId + "w_" + i + "_m_" + j + "_pass", missionGO.passed? 1 : 0);
				PlayerPrefs.SetInt(playerId + "w_" + i + "_m_" + j + "_lock", missionGO.locked? 1 : 0);
				PlayerPrefs.SetInt(playerId + "w_" + i + "_m_" + j + "_unlockshown", missionGO.unlockedShown ? 1 : 0);
				PlayerPrefs.SetInt(playerId + "w_" + i + "_m_" + j + "_bscore", missionGO.bestscore);
				PlayerPrefs.SetInt(playerId + "w_" + i + "_m_" + j + "_bcombo", missionGO.bestcombo);
				PlayerPrefs.SetString(playerId + "w_" + i + "_m_" + j + "_llDate", missionGO.lastPlayDateTime.ToString("o"));
			}
		}
	}
	
	/// <summary>
	/// The lifes and lifeRechargeTime parameters shadow the static fields, so the method only
	/// updates the caller's copies. It returns true when at least one life was added.
	/// </summary>
	public static bool ComputeLifeRecharge(float deltaSeconds, bool fromSave, ref int lifes, ref float lifeRechargeTime)
	{
		bool doSave = false;
	 	
		// Normalises any negative countdown to -1; a countdown of exactly 0 also fails the check
		// below, so nothing is added in that case either.
		if (lifeRechargeTime < 0)
		{
			lifeRechargeTime = -1;
		}
		
		// Lives are only added while a countdown is running; with lifeRechargeTime at -1 nothing
		// advances, even when lifes is below MAX_LIFES.
		if (lifeRechargeTime > 0)
		{
			
			// Already full: the countdown is cleared and no time is consumed.
			if (lifes >= MAX_LIFES)
			{
				lifeRechargeTime = -1;
			}
			else
			{
				int lifesStart = 0;
				bool finish = false;
				
				// First the remaining countdown is consumed, then whole RECHARGE_LIFE_TIME
				// periods, and the leftover becomes the new countdown. Example: RECHARGE_LIFE_TIME
				// 600, countdown 100, delta 1350, lifes 1, MAX_LIFES 5: 1350 → +1 life, 1250 left;
				// → +1, 650 left; → +1, 50 left; 50 < 600 ends the loop with lifes 4 and a
				// countdown of 550.
				while (!finish)
				{
					if (lifeRechargeTime >= 0)
					{
						if (deltaSeconds >= lifeRechargeTime)
						{
							lifesStart++;
							lifes = lifes + 1;
							deltaSeconds -= lifeRechargeTime;
							lifeRechargeTime = -1;
							doSave = true;
						}
						else
						{
							lifeRechargeTime -= deltaSeconds;
							deltaSeconds = 0;
							finish = true;
						}
					}
					else // == -1
					{
						if (deltaSeconds >= RECHARGE_LIFE_TIME)
						{
							lifes = lifes + 1;
							lifesStart++;
							// The cast to long drops any fraction of RECHARGE_LIFE_TIME, so 600.5
							// removes 600 seconds per life, while the new countdown below uses the
							// full float value.
							deltaSeconds -= (long)RECHARGE_LIFE_TIME;
							doSave = true;
						}
						else
						{
							finish = true;
						}	
						if (finish)
						{
							lifeRechargeTime = RECHARGE_LIFE_TIME - deltaSeconds;
						}
					}
					
					if (finish)
					{
						// Lives are added without checking the cap inside the loop, so they are
						// clamped here. Example: MAX_LIFES 5, lifes 4 and a long absence reach
						// well past 5, get clamped to 5, and the countdown is cleared.
						lifes = Mathf.Min(lifes, MAX_LIFES);
						
						if (lifes == MAX_LIFES)
						{
							lifeRechargeTime = -1;
						}
					}
					
					
					if (Input.GetKeyDown(KeyCode.A))
					{
						finish = true;
					}
				}
			}
		}
		
		return doSave;
	}
	
	/// <summary>
	/// Parses a DateTime string (DateTime.Parse throws on a bad format) and returns the whole
	/// seconds since then; a time in the future or the current instant gives 0.
	/// </summary>
	public static long ComputeDeltaSecondsFromLastSession(string lpt)
	{
		DateTime lastPlayDateTime = DateTime.Parse(lpt);
		
		System.TimeSpan timeDiff = DateTime.Now - lastPlayDateTime;
		if (timeDiff.TotalSeconds > 0)
		{
			return (long) timeDiff.TotalSeconds;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Returns how long until 24 hours after the last reward, or zero when the reward is available.
	/// Example: last reward at 10:00, now 16:00 the same day, gives 18 hours. Only the empty string
	/// is treated as "never rewarded".
	/// </summary>
	public static TimeSpan GetTimeForNextDailyVideoReward(string lvrt)
	{
		if (lvrt == string.Empty)
		{
			return new TimeSpan(0,0,0);
		}
		
		DateTime lastVideoRewardTime = DateTime.Parse(lvrt);
		DateTime nextReward = lastVideoRewardTime.AddDays(1);

		if (DateTime.Now >= nextReward)
		{
			return new TimeSpan(0,0,0);
		}
		else
		{
			return nextReward - DateTime.Now;
		}
	}
	
	public static void OnQuit()
	{
	}
	
	/// <summary>
	/// Builds a flat dictionary of the whole progress. Its keys mostly match the prefs keys without
	/// the player prefix, but coins use "co", the mission id uses "cMission" and the daily reward
	/// uses "daily_video_reward". Dictionary.Add throws on a repeated key, so every generated key
	/// must be unique, including item ids.
	/// </summary>
	public static Dictionary<string,string> GetGameProgress()
	{
		Dictionary<string,string> gameProgress = new Dictionary<string, string>();
		gameProgress.Add("ver", GameManager.version);
		// Score is exported but never restored as a score; LoadSavedGameProgress only uses it to
		// seed ScorePatch.
		gameProgress.Add("ts", Score.ToString());
		gameProgress.Add("lifes", Lifes.ToString());
		gameProgress.Add("maxlifes", MAX_LIFES.ToString());
		gameProgress.Add("co", coins.ToString());
		gameProgress.Add("c_ea", coins_earn.ToString());
		gameProgress.Add("c_sp", coins_spent.ToString());
		gameProgress.Add("noads", (NoAds? "1" : "0"));
		gameProgress.Add("bmc", bonusMoneyCounter.ToString());
		// Invariant culture keeps the decimal point fixed, so the float.Parse calls in
		// LoadSavedGameProgress and ExtractLifes read it back the same way on any device locale.
		gameProgress.Add("lrt", lifeRechargeTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		gameProgress.Add("lpt", lastPlayTime);
		gameProgress.Add("bCoin", (BoughtCoinPack? "1" : "0"));
		gameProgress.Add("tut_swipe", (TutorialSwipeShown? "1" : "0"));
		gameProgress.Add("tut_invtoshop", (TutorialInviteToShop? "1" : "0"));
		gameProgress.Add("tut_firstshop", (TutorialFirstTimeShop? "1" : "0"));
        gameProgress.Add("tut_firstshopcoll", (TutorialFirstTimeShopCollections? "1" : "0"));
        gameProgress.Add("tut_firstshopscrolls", (TutorialFirstTimeShopScrolls? "1" : "0"));
        gameProgress.Add("tut_firstshopelix", (TutorialFirstTimeShopElixirs ? "1" : "0"));
        gameProgress.Add("tut_firstshopcoinpack", (TutorialFirstTimeShopCoinpack ? "1" : "0"));
        gameProgress.Add("tut_firstinvent", (TutorialFirstTimeInventory? "1" : "0"));
        gameProgress.Add("tut_firstinventshuri", (TutorialFirstTimeInventoryShurikens? "1" : "0"));
        gameProgress.Add("tut_firstinventscrolls", (TutorialFirstTimeInventoryScrolls? "1" : "0"));
        gameProgress.Add("tut_firstinventcoll", (TutorialFirstTimeInventoryCollections? "1" : "0"));
        gameProgress.Add("tut_firstwindows", (TutorialFirstTimeWindows? "1" : "0"));
        gameProgress.Add("tut_firstbreackables", (TutorialFirstTimeBreackables? "1" : "0"));
        gameProgress.Add("tut_firstreward", (TutorialFirstTimeReward? "1" : "0"));
		gameProgress.Add("tut_welcome", (TutorialWelcome ? "1" : "0"));
        gameProgress.Add("daily_video_reward", dailyVideoRewardTime);

		gameProgress.Add("cWorld", WorldConfiguration.CurrentWorldId.ToString()); 
		gameProgress.Add("cMission", WorldConfiguration.CurrentMissionId.ToString());
		int wcount = WorldConfiguration.Worlds.Length;
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.Worlds[i];
			gameProgress.Add("w_" + i + "_lock", (worldGO.locked? "1" : "0"));
			gameProgress.Add("w_" + i + "_unlockshown", (worldGO.unlockedShown? "1" : "0"));
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{	
				WorldConfiguration.Mission missionGO = worldGO.missions[j];
				gameProgress.Add("w_" + i + "_m_" + j + "_stars", missionGO.stars.ToString());
				gameProgress.Add("w_" + i + "_m_" + j + "_pass", (missionGO.passed? "1" : "0"));
				gameProgress.Add("w_" + i + "_m_" + j + "_lock", (missionGO.locked? "1" : "0"));
				gameProgress.Add("w_" + i + "_m_" + j + "_unlockshown", (missionGO.unlockedShown ? "1" : "0"));
				gameProgress.Add("w_" + i + "_m_" + j + "_llDate", missionGO.lastPlayDateTime.ToString("o"));
				gameProgress.Add("w_" + i + "_m_" + j + "_bscore", missionGO.bestscore.ToString());
				gameProgress.Add("w_" + i + "_m_" + j + "_bcombo", missionGO.bestcombo.ToString());
			}
		}
		
		int count = InventoryManager.Instance.ShurikenItems.Count;
		for (int i = 0; i < count; i++)
		{
			Inventory.ShurikenItem sitem = InventoryManager.Instance.ShurikenItems[i];
						
			// The key prefix is the string form of shurikenId, which ExtractShurikensOwned
			// rebuilds the same way.
			gameProgress.Add(sitem.shurikenId + "_owned", sitem.owned? "1" : "0");
			gameProgress.Add(sitem.shurikenId + "_equipped", sitem.equipped? "1" : "0");
		}
		
		count = InventoryManager.Instance.ScrollItems.Count;
		for (int i = 0; i < count; i++)
		{
			Inventory.ScrollItem sitem = InventoryManager.Instance.ScrollItems[i];
						
			gameProgress.Add(sitem.id +  "_owned", sitem.owned? "1" : "0");
			gameProgress.Add(sitem.id + "_equipped", sitem.equipped? "1" : "0");
			gameProgress.Add(sitem.id + "_quantity", sitem.quantity.ToString());
		}			
		
		// Device id and player id
		gameProgress.Add("device_id", SystemInfo.deviceUniqueIdentifier);
		gameProgress.Add("player_id", SA_Singleton<LoginManager>.instance.PlayerId);
		
		return gameProgress;
	}
	
	/// <summary>
	/// Restores progress from a dictionary made by GetGameProgress. Scalar fields change only when
	/// their key is present. Each world, mission and inventory entry is reset, with a missing key
	/// meaning locked, not owned or 0. Lives then catch up on the offline time, the score may be
	/// patched, and everything is saved under the logged-in PlayerId.
	/// </summary>
	public static void LoadSavedGameProgress(Dictionary<string,string> gameProgress)
	{
		if (gameProgress.ContainsKey("lifes"))
		{
			// int.Parse throws on a non-numeric value and nothing here catches it, so one bad
			// entry stops the restore before anything is saved.
			lifes = int.Parse(gameProgress["lifes"]);	
		}
		if (gameProgress.ContainsKey("maxlifes"))
		{
			MAX_LIFES = int.Parse(gameProgress["maxlifes"]);
		}
		if (gameProgress.ContainsKey("co"))
		{
			coins = int.Parse(gameProgress["co"]);
		}
		if (gameProgress.ContainsKey("c_ea"))
		{
			coins_earn = int.Parse(gameProgress["c_ea"]);
		}
		if (gameProgress.ContainsKey("c_sp"))
		{
			coins_spent = int.Parse(gameProgress["c_sp"]);
		}
		if (gameProgress.ContainsKey("noads"))
		{
			NoAds = gameProgress["noads"] == "1";
		}
		if (gameProgress.ContainsKey("bmc"))
		{
			bonusMoneyCounter = int.Parse(gameProgress["bmc"]);
		}
		if (gameProgress.ContainsKey("lrt"))
		{
			lifeRechargeTime = float.Parse(gameProgress["lrt"], System.Globalization.CultureInfo.InvariantCulture);
		}
		if (gameProgress.ContainsKey("lpt"))
		{
			lastPlayTime = gameProgress["lpt"];
		}  
		
		if (gameProgress.ContainsKey("bCoin"))
		{
			BoughtCoinPack = gameProgress["bCoin"] == "1";
		}   
		if (gameProgress.ContainsKey("tut_swipe"))
		{
			TutorialSwipeShown = gameProgress["tut_swipe"] == "1";
		}   
		if (gameProgress.ContainsKey("tut_invtoshop"))
		{
			TutorialInviteToShop = gameProgress["tut_invtoshop"] == "1";
		}   
		if (gameProgress.ContainsKey("tut_firstshop"))
		{
			TutorialFirstTimeShop = gameProgress["tut_firstshop"] == "1";
		}   
		if (gameProgress.ContainsKey("tut_firstshopcoll"))
		{
			TutorialFirstTimeShopCollections = gameProgress["tut_firstshopcoll"] == "1";
		} 
        if (gameProgress.ContainsKey("tut_firstshopscrolls"))
        {
            TutorialFirstTimeShopScrolls = gameProgress["tut_firstshopscrolls"] == "1";
        } 
        if (gameProgress.ContainsKey("tut_firstshopelix"))
        {
            TutorialFirstTimeShopElixirs = gameProgress["tut_firstshopelix"] == "1";
        }
		if (gameProgress.ContainsKey("tut_firstshopcoinpack"))
		{
			TutorialFirstTimeShopCoinpack = gameProgress["tut_firstshopcoinpack"] == "1";
		}
        if (gameProgress.ContainsKey("tut_firstinvent"))
        {
            TutorialFirstTimeInventory = gameProgress["tut_firstinvent"] == "1";
        } 
        if (gameProgress.ContainsKey("tut_firstinventshuri"))
        {
            TutorialFirstTimeInventoryShurikens = gameProgress["tut_firstinventshuri"] == "1";
        } 
        if (gameProgress.ContainsKey("tut_firstinventscrolls"))
        {
            TutorialFirstTimeInventoryScrolls = gameProgress["tut_firstinventscrolls"] == "1";
        } 		
        if (gameProgress.ContainsKey("tut_firstinventcoll"))
        {
            TutorialFirstTimeInventoryCollections = gameProgress["tut_firstinventcoll"] == "1";
        }  
        if (gameProgress.ContainsKey("tut_firstwindows"))
        {
            TutorialFirstTimeWindows = gameProgress["tut_firstwindows"] == "1";
        } 
        if (gameProgress.ContainsKey("tut_firstbreackables"))
        {
            TutorialFirstTimeBreackables = gameProgress["tut_firstbreackables"] == "1";
        } 
        if (gameProgress.ContainsKey("tut_firstreward"))
        {
            TutorialFirstTimeReward = gameProgress["tut_firstreward"] == "1";
        } 
		if (gameProgress.ContainsKey("tut_welcome"))
		{
			TutorialWelcome = gameProgress["tut_welcome"] == "1";
		} 
		if (gameProgress.ContainsKey("daily_video_reward"))
        {
            dailyVideoRewardTime = gameProgress["daily_video_reward"];
        } 

		if (gameProgress.ContainsKey("cWorld"))
		{
			// Unlike LoadWorldsPlayerPrefs, no world id is remapped here.
			WorldConfiguration.CurrentWorldId = int.Parse(gameProgress["cWorld"]);
		}
		if (gameProgress.ContainsKey("cMission"))
		{
			WorldConfiguration.CurrentMissionId = int.Parse(gameProgress["cMission"]);
		}
		int wcount = WorldConfiguration.Worlds.Length;
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.Worlds[i];
			// Here the dictionary value replaces the configured lock state entirely; a missing key
			// locks the world.
			worldGO.locked = gameProgress.ContainsKey("w_" + i + "_lock") ? (gameProgress["w_" + i + "_lock"] == "1"): true;
			worldGO.unlockedShown = gameProgress.ContainsKey("w_" + i + "_unlockshown") ? (gameProgress["w_" + i + "_unlockshown"] == "1"): false;
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{	
				WorldConfiguration.Mission missionGO = worldGO.missions[j];
				missionGO.stars = gameProgress.ContainsKey("w_" + i + "_m_" + j + "_stars") ? int.Parse(gameProgress["w_" + i + "_m_" + j + "_stars"]): 0;
				missionGO.passed = gameProgress.ContainsKey("w_" + i + "_m_" + j + "_pass") ? (gameProgress["w_" + i + "_m_" + j + "_pass"] == "1"): false;
				missionGO.locked = gameProgress.ContainsKey("w_" + i + "_m_" + j + "_lock") ? (gameProgress["w_" + i + "_m_" + j + "_lock"] == "1"): true;
				missionGO.unlockedShown = gameProgress.ContainsKey("w_" + i + "_m_" + j + "_unlockshown") ? (gameProgress["w_" + i + "_m_" + j + "_unlockshown"] == "1"): false;
				missionGO.bestscore = gameProgress.ContainsKey("w_" + i + "_m_" + j + "_bscore") ? int.Parse(gameProgress["w_" + i + "_m_" + j + "_bscore"]): 0;
				missionGO.bestcombo = gameProgress.ContainsKey("w_" + i + "_m_" + j + "_bcombo") ? int.Parse(gameProgress["w_" + i + "_m_" + j + "_bcombo"]): 0;
				string lDate = String.Empty;
				if (gameProgress.ContainsKey("w_" + i + "_m_" + j + "_llDate"))
				{
					lDate = gameProgress["w_" + i + "_m_" + j + "_llDate"];
				}
				if (lDate.Length > 0)
				{
					missionGO.lastPlayDateTime = DateTime.Parse(lDate);
				}
				else
				{
					missionGO.lastPlayDateTime = new DateTime(2014, 5, 5, 18, 53, 0);	
				}
		
				// Same rule as the prefs path: nextMission ends on the last unlocked mission of an
				// unlocked world.
				if (!missionGO.locked && !worldGO.locked)
					WorldConfiguration.nextMission = missionGO;
			}
		}
		
		int count = InventoryManager.Instance.ShurikenItems.Count;
		for (int i = 0; i < count; i++)
		{
			Inventory.ShurikenItem sitem = InventoryManager.Instance.ShurikenItems[i];
						
			sitem.owned = gameProgress.ContainsKey(sitem.shurikenId + "_owned") ? (gameProgress[sitem.shurikenId + "_owned"] == "1"): false;
			sitem.equipped = gameProgress.ContainsKey(sitem.shurikenId + "_equipped") ? (gameProgress[sitem.shurikenId + "_equipped"] == "1"): false;
		}
		
		count = InventoryManager.Instance.ScrollItems.Count;
		for (int i = 0; i < count; i++)
		{
			Inventory.ScrollItem sitem = InventoryManager.Instance.ScrollItems[i];
						
			sitem.owned = gameProgress.ContainsKey(sitem.id +  "_owned") ? (gameProgress[sitem.id + "_owned"] == "1"): false;
			sitem.equipped = gameProgress.ContainsKey(sitem.id + "_equipped") ? (gameProgress[sitem.id + "_equipped"] == "1"): false;
			sitem.quantity = gameProgress.ContainsKey(sitem.id + "_quantity") ? int.Parse(gameProgress[sitem.id + "_quantity"]): 0;
		}	
		
		// Offline time is measured from the restored last play time. ComputeLifeRecharge works on
		// ref copies, so the results are written back through the properties; its return value is
		// not used.
		long deltaSeconds = ComputeDeltaSecondsFromLastSession(PlayerData.LastPlayTime);
		int lifesP = PlayerData.Lifes;
		float timeP = PlayerData.LifeRechargeTime;
		ComputeLifeRecharge(deltaSeconds, true, ref lifesP, ref timeP);
		PlayerData.Lifes = lifesP;
		PlayerData.LifeRechargeTime = timeP;
		
		int playerScore = 0;
		if (gameProgress.ContainsKey("ts"))
		{
			playerScore = int.Parse(gameProgress["ts"]);
		}
		
		// The patch runs only when "ts" is positive and the first mission of the first world still
		// has best score 0, so a restore that already has mission scores keeps them.
		if ((playerScore > 0) && (WorldConfiguration.Worlds[0].missions[0].bestscore == 0))
		{
			ScorePatch(SA_Singleton<LoginManager>.instance.PlayerId, playerScore);
		}
		
		// Save persists the restored state, including any ScorePatch result, and stamps
		// lastPlayTime with now; the inventory is then reloaded from the keys just written.
		Save(SA_Singleton<LoginManager>.instance.PlayerId);	
		InventoryManager.Instance.LoadPlayerPrefs(SA_Singleton<LoginManager>.instance.PlayerId);
	}
	
	/// <summary>
	/// Spreads a total score over the passed missions in proportion to their stars, with the
	/// integer remainder going to the first passed mission. Example: score 1000 with passed
	/// missions of 3, 2 and 2 stars gives 7 stars and step 142 (1000/7 = 142.85 truncated), so the
	/// remainder is 1000 - 994 = 6 and the best scores become 432, 284 and 284, summing to 1000.
	/// Callers must save afterwards.
	/// </summary>
	private static void ScorePatch(string playerId, int playerScore)
	{
		Debug.Log("*** ScorePatch *** " + playerScore);
		int maxAllStars = 0;
		int wcount = WorldConfiguration.Worlds.Length;	
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.Worlds[i];
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{	
				WorldConfiguration.Mission missionGO = worldGO.missions[j];
				if (missionGO.passed)
					maxAllStars += missionGO.stars;
			}
		}
		int step = (int) ((float) playerScore / (float) maxAllStars);
		int rest = playerScore - step * maxAllStars;
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.Worlds[i];
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{	
				WorldConfiguration.Mission missionGO = worldGO.missions[j];
				if (missionGO.passed)
				{
					missionGO.bestscore = missionGO.stars * step + rest;
					rest = 0;
				}
			}
		}		
		// Deleting "ts" keeps Load from patching again; the deletion is only committed when a
		// later PlayerPrefs.Save runs.
		PlayerPrefs.DeleteKey(playerId + "ts");
	}
	
	/// <summary>
	/// This and the other string Extract methods return "-" when the key is absent.
	/// </summary>
	public static string ExtractLastPlayTime(Dictionary<string,string> gameProgress)
	{
		string lpt;
		if (!gameProgress.TryGetValue("lpt", out lpt))
			lpt = "-";
		return lpt;
	}
	
	public static string ExtractCoins(Dictionary<string,string> gameProgress)
	{
		string coins;
		if (!gameProgress.TryGetValue("co", out coins))
			coins = "-";
		return coins;
	}
	
	public static string ExtractScore(Dictionary<string,string> gameProgress)
	{
		string score;
		if (!gameProgress.TryGetValue("ts", out score))
			score = "-";
		return score;
	}
	
	/// <summary>
	/// Sums stored stars for every mission of the current world layout, whether passed or not;
	/// missing keys add nothing, and a non-numeric value makes int.Parse throw.
	/// </summary>
	public static string ExtractStarsDone(Dictionary<string,string> gameProgress)
	{
		int starsDone = 0;	
		int wcount = WorldConfiguration.Worlds.Length;
		for (int i = 0; i < wcount; i++)
		{	
			WorldConfiguration.World worldGO = WorldConfiguration.Worlds[i];
			int mcount = worldGO.missions.Count;
			for (int j = 0; j < mcount; j++)
			{	
				string starsString;
				if (gameProgress.TryGetValue("w_" + i + "_m_" + j + "_stars", out starsString))
				{
					starsDone += int.Parse(starsString);
				}
			}
		}		
		return starsDone.ToString();
	}	
	
	/// <summary>
	/// Counts owned shurikens other than SHURIKEN_BASE; only an exact "1" counts.
	/// </summary>
	public static string ExtractShurikensOwned(Dictionary<string,string> gameProgress)
	{
		int shurikensOwned = 0;
		
		int count = InventoryManager.Instance.ShurikenItems.Count;
		for (int i = 0; i < count; i++)
		{
			Inventory.ShurikenItem sitem = InventoryManager.Instance.ShurikenItems[i];
		
			if (sitem.shurikenId != Inventory.SHURIKEN_ID.SHURIKEN_BASE)
			{
				string ownedString;
				if (gameProgress.TryGetValue(sitem.shurikenId + "_owned", out ownedString))
				{
					if (ownedString.Equals("1"))
						shurikensOwned++;
				}
			}
		}
		
		return shurikensOwned.ToString();
	}
	
	/// <summary>
	/// levelId is 1-based: levelId 2 reads the "_pass" key of the last mission in world index 1. An
	/// index outside the Worlds array throws, and a missing key gives false.
	/// </summary>
	public static bool ExtractBossDone(Dictionary<string,string> gameProgress, int levelId)
	{
		bool bossDone = false;
		WorldConfiguration.World worldGo = WorldConfiguration.Worlds[levelId - 1];
		int mcount = worldGo.missions.Count;
		string bossDoneStr = "0";
		if (gameProgress.TryGetValue("w_" + (levelId - 1) + "_m_" + (mcount - 1) + "_pass", out  bossDoneStr))
		{
			bossDone = bossDoneStr.Equals("1");
		}
		
		return bossDone;
	}	
	/// <summary>
	/// Returns 0 unless "lpt", "lifes" and "lrt" are all present. The recharge is applied to the
	/// dictionary's values using the current static MAX_LIFES, not the dictionary's "maxlifes", and
	/// no static field changes.
	/// </summary>
	public static int ExtractLifes(Dictionary<string,string> gameProgress)
	{
		int lifes = 0;
		if (gameProgress.ContainsKey("lpt") && gameProgress.ContainsKey("lifes") && gameProgress.ContainsKey("lrt"))
		{
			string lpt = gameProgress["lpt"];
			int lifesP = int.Parse(gameProgress["lifes"]);
			long deltaSeconds = ComputeDeltaSecondsFromLastSession(lpt);

			int lifesC = lifesP;
			float secondsUntilRecharge = float.Parse(gameProgress["lrt"], System.Globalization.CultureInfo.InvariantCulture);
			PlayerData.ComputeLifeRecharge(deltaSeconds, true, ref lifesC, ref secondsUntilRecharge);		
			lifes = lifesC;
		}

		return lifes;
	}
	
	public static string ExtractDeviceId(Dictionary<string,string> gameProgress)
	{
		string deviceId;
		if (!gameProgress.TryGetValue("device_id", out deviceId))
			deviceId = "-";
		return deviceId;
	}
	
	public static string ExtractPlayerId(Dictionary<string,string> gameProgress)
	{
		string playerId;
		if (!gameProgress.TryGetValue("player_id", out playerId))
			playerId = "-";
		return playerId;
	}
}
