using UnityEngine;

// Reports the game's achievements to Play Games for the signed-in player; a guest's reports go nowhere.
// The service keeps an achievement unlocked once, so reporting one again changes nothing. Ids and
// counted totals live in the Play Games console, not in the code: the ones here are this project's.
public class AchievementsManager : SA_Singleton<AchievementsManager>
{
	public const string ACHIEVEMENT_COINPACK = "achievement_coinpack";
	public const string ACHIEVEMENT_COLLECTION_COMPLETED = "achievement_collection_completed";
	public const string ACHIEVEMENT_COMBO_X5 = "achievement_combo_x5";
	public const string ACHIEVEMENT_COMBO_X10 = "achievement_combo_x10";
	public const string ACHIEVEMENT_COMBO_X15 = "achievement_combo_x15";
	public const string ACHIEVEMENT_ELIXIR = "achievement_elixir";
	public const string ACHIEVEMENT_GOOGLE_PLUS = "achievement_google_plus";
	public const string ACHIEVEMENT_INNOCENT_KILL2 = "achievement_innocent_kill2";
	public const string ACHIEVEMENT_INNOCENT_KILL4 = "achievement_innocent_kill4";
	public const string ACHIEVEMENT_INNOCENT_KILL8 = "achievement_innocent_kill8";

	// The service needs no set-up: achievements belong to whoever is signed in.
	public void Init()
	{
	}

	public void ShowAchievementsUI()
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlayManager.instance.ShowAchievementsUI();
		}
	}

	public void ReportAchievementById(string achievementId)
	{
		if (LoginManager.instance.IsPlayerConnected)
		{
			GooglePlayManager.instance.UnlockAchievement(achievementId);
		}
	}

	// stars is the world's total won; all of its mission stars unlock the world's achievement.
	public void IncrementEarnAllStars(int worldId, int stars)
	{
		int worldStars = WorldConfiguration.Worlds[worldId].TotalStars();
		if (worldStars > 0 && stars >= worldStars)
		{
			ReportAchievementById("achievement_all_stars_world_" + worldId);
		}
	}

	// Per-level counts, summed over levels and sessions.
	public void NotifyShurikenLaunch(int count) { Count("achievement_shuriken_launch_1000", count, 1000); }
	public void NotifyCounter(int count) { Count("achievement_counter_100", count, 100); }
	public void NotifyCombo(int count) { Count("achievement_combo_100", count, 100); }
	public void NotifyBreakable(int count) { Count("achievement_breakable_200", count, 200); }
	public void NotifyEnemyKiller(int count) { Count("achievement_enemy_killer_500", count, 500); }
	public void NotifyInnocentKillerWithCollectable(int count) { Count("achievement_innocent_killer_with_collectable_10", count, 10); }
	public void NotifyEnemyKillerWithCollectable(int count) { Count("achievement_enemy_killer_with_collectable_50", count, 50); }
	public void NotifyManekiNeko(int count) { Count("achievement_maneki_neko_10", count, 10); }
	public void NotifyScrollBought(int quantity) { Count("achievement_scroll_bought_20", quantity, 20); }

	public void NotifyLevelBonusPerfect() { ReportAchievementById("achievement_level_bonus_perfect"); }
	public void NotifyShieldUse() { ReportAchievementById("achievement_shield_use"); }
	public void NotifyKunaiUse() { ReportAchievementById("achievement_kunai_use"); }
	public void NotifyKunaiStormUse() { ReportAchievementById("achievement_kunai_storm_use"); }
	public void NotifyDragonShurikenUse() { ReportAchievementById("achievement_dragon_shuriken_use"); }
	public void NotifyCoinsOwn150() { ReportAchievementById("achievement_coins_own_150"); }
	public void NotifyCoinsOwn3000() { ReportAchievementById("achievement_coins_own_3000"); }
	public void NotifyCoinsOwn10000() { ReportAchievementById("achievement_coins_own_10000"); }
	public void NotifyScore30000() { ReportAchievementById("achievement_score_30000"); }
	public void NotifyScore100000() { ReportAchievementById("achievement_score_100000"); }
	public void NotifyScore500000() { ReportAchievementById("achievement_score_500000"); }
	public void NotifyNoKillInnocent() { ReportAchievementById("achievement_no_kill_innocent"); }
	public void NotifyShurikenCollectionBought() { ReportAchievementById("achievement_shuriken_collection_bought"); }

	// The total is kept under the player's id and reported from the threshold on.
	private void Count(string achievementId, int amount, int threshold)
	{
		string key = LoginManager.instance.PlayerId + "ach_" + achievementId;
		int total = PlayerPrefs.GetInt(key, 0) + amount;
		PlayerPrefs.SetInt(key, total);
		if (total >= threshold)
		{
			ReportAchievementById(achievementId);
		}
	}
}
