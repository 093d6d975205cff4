/*
 * Runs the end-of-mission reward screen. Start settles the result once: it rates the mission 1 to
 * 3 stars from the enemy and breakable quotas, raises the mission's stored stars and best score,
 * and credits the collected coins. It then saves, submits the leaderboard score and reports
 * achievements. The display then plays as a chain of steps: the counter, star and effect methods
 * pause RewardEnterAnim by setting its speed to 0. Once per frame, Update ramps the counters and
 * fires deadline timers that launch flyers, refresh the top bar and resume the animation.
 * OnSkipRewardAnimRelease cancels all pending steps and shows the final values at once.
 */
using System.Security;

using UnityEngine;

public class RewardPageController : MonoBehaviour
{
	public GameObject starIco;		
	public GameObject coinIco;
	
	public UITextField starsTextField;
	public UITextField starsTotTextField;
	public UITextField coinsTextField;
	public UITextField lifesTextField;
	public UITextField scoreLabelTextField;
	public UITextField scoreTextField;

	public UITextField lifeTimeTextField;
	
	public Animation headerAnim;
	
	public UITextField enemiesKilledTextField;
	public UITextField objectsBrokenTextField;
	public UITextField coinsFoundTextField;
	public UITextField longestComboTextField;
	public UITextField levelScoreTextField;
	public UITextField bestScoreTextField;
	
	/// <summary>
	/// Holds the star animation that starsAnimationName selects; its playback drives the tutorial
	/// trigger in Update and is snapped to its end on skip.
	/// </summary>
	public GameObject starsMission;
	
	public GameObject levelCompletedIco;
	public GameObject breackablesIco;
	public GameObject enemiesIco;
	public GameObject starWonFxPrefab;
	
	public Animation coinIcoAnim;
	public Animation lifesIcoAnim;
	public Animation starsIcoAnim;
	
	
	public GameObject finalFlyerPlaceholder;
	
	/// <summary>
	/// Looked up by tag in Awake; Start, Update and every step read this run's kills, breakables,
	/// coins, level score, combo and star scores from it.
	/// </summary>
	private GameManager gameManager;
	private GameInterface interfaces;
	
	/// <summary>
	/// True only for stars this run adds to the mission's stored stars; the AddStar methods use
	/// them to count how many stars to add to the total shown.
	/// </summary>
	private bool wonStar1;
	private bool wonStar2;
	private bool wonStar3;
#pragma warning disable 0414
	private int levelStars;
	private int levelScore;
#pragma warning restore 0414
	
	private bool tutorialDone;
	/// <summary>
	/// Like the timers below, this holds an absolute TimeManager time at which an action fires; -1
	/// means idle, and any value of 0 or less never fires because Update tests for a value above 0.
	/// </summary>
	private float tutorialTimer = -1.0f;
	
	private float restoreRewardAnimSpeedTimer = -1.0f;
	private float navbarAddCoinsTimer = -1.0f;
	private float navbarAddLevelScoreTimer = -1.0f;
	private float navbarAddStarScoreTimer = -1.0f;
	private float finalFlyerTimer = -1.0f;
	
	/// <summary>
	/// Normal playback speed of RewardEnterAnim, restored after each pause; a speed of 0 is the
	/// pause.
	/// </summary>
	private float animSpeed = 1.2f;
	
	/// <summary>
	/// TimeManager time at which each counter began ramping; -1 means that counter is not running.
	/// </summary>
	private float coinsCounterStartTime;
	private float levelScoreCounterStartTime;
	private float highestComboCounterStartTime;
	private int coinsCounterValue;
	private int levelScoreCounterValue;
	private int enemiesKilledCounterValue;
	private int breakablesCounterValue;
	private int highestComboCounterValue;
	
	private string starsAnimationName;

	private GameObject flyerCoins;
	private GameObject flyerLevelScore;
	private GameObject flyerStar1;
	private GameObject flyerStar2;
	private GameObject flyerStar3;
	
	/// <summary>
	/// Score flyers launched by Star1Done, Star2Done and Star3Done; they are kept so that
	/// OnSkipRewardAnimRelease can destroy any still in flight.
	/// </summary>
	GameObject flyerStar1FirstTime;
	GameObject flyerStar2FirstTime;
	GameObject flyerStar3FirstTime;
	
	/// <summary>
	/// Captured in Start before the mission record changes; UpdatePlayerScore compares it with
	/// PlayerData.Score and moves it forward, so a later call only acts on a further rise.
	/// </summary>
	private int prevScore = 0;
	private int prevStars = 0;
	
	/// <summary>
	/// True when this run is the mission's first clear; ShowFinalFlyer uses it to choose between
	/// the first-clear text and the new-record text.
	/// </summary>
	private bool missionWonfirstTime;
	/// <summary>
	/// Stars stored for the mission before this run, kept because Start overwrites mission.stars.
	/// </summary>
	private int missionPrevStars = 0;
	
	/// <summary>
	/// Sets the static labels from the translator. Each path must exist under this object, since a
	/// missing child leaves FindChild with nothing to call gameObject on.
	/// </summary>
	private void LocalizeTexts ()
	{
		((UITextField)transform.FindChild ("header/scoreLabel").gameObject.GetComponent (typeof(UITextField))).text = Translator.Instance.GetText ("score") + ":";
		((UITextField)transform.FindChild ("GRPCoins/coinsFound").gameObject.GetComponent (typeof(UITextField))).text = Translator.Instance.GetText ("rew_coins_found");
		((UITextField)transform.FindChild ("GRPCombo/longestCombo").gameObject.GetComponent (typeof(UITextField))).text = Translator.Instance.GetText ("rew_longest_combo");
		((UITextField)transform.FindChild ("GRPScore/levelScore").gameObject.GetComponent (typeof(UITextField))).text = Translator.Instance.GetText ("rew_level_score");
		((UITextField)transform.FindChild ("GRPBestScore/bestScore").gameObject.GetComponent (typeof(UITextField))).text = Translator.Instance.GetText ("best_score");
		((UITextField)transform.FindChild ("congrats").gameObject.GetComponent (typeof(UITextField))).text = Translator.Instance.GetText ("congrats");
	}

	
	// Use this for initialization
	void Awake ()
	{
		// Unity runs Awake before Start, so both lookups are in place before Start's FillNavBar
		// reads the life colours from interfaces.
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		
		// Every counter and timer starts idle; the display steps arm them later.
		coinsCounterStartTime = -1;
		levelScoreCounterStartTime = -1;
		highestComboCounterStartTime = -1;
		
		restoreRewardAnimSpeedTimer = -1;
		navbarAddCoinsTimer = -1;
		navbarAddLevelScoreTimer = -1;
		navbarAddStarScoreTimer = -1;
		finalFlyerTimer = -1;
	}
	
	// Use this for initialization
	void Start ()
	{
		LocalizeTexts ();

		// Fills the top bar with the values before this run's rewards. Later steps such as
		// AddCoins and the AddStar methods change it in stages.
		FillNavBar();
		
		WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;
		
		flyerCoins = null;
		flyerLevelScore = null;
		
		flyerStar1 = null;
		flyerStar2 = null;
		flyerStar3 = null;
		
		flyerStar1FirstTime = null;
		flyerStar2FirstTime = null;
		flyerStar3FirstTime = null;
		
		prevScore = PlayerData.Score;
		// Read before mission.stars is raised below, so the star total shows the count from before
		// this run.
		prevStars = WorldConfiguration.Instance.TotalStarsWon;
		
		coinsFoundTextField.text = "0";
		levelScoreTextField.text = "0";
		enemiesKilledTextField.text = gameManager.EnemyKilled.ToString() + "/" + gameManager.EnemySpawned.ToString();
		objectsBrokenTextField.text = gameManager.BreakableDone.ToString() + "/" + gameManager.BreakableTot.ToString();
		
		// The kill and breakable results stay hidden until StartKillsCounter and
		// StartBreakablesCounter reveal them.
		enemiesKilledTextField.gameObject.SetActive(false);
		objectsBrokenTextField.gameObject.SetActive(false);
		
		longestComboTextField.text = "0";

		// A best score of 0 is shown as "-".
		bestScoreTextField.text = (mission.bestscore == 0 ? "-" : mission.bestscore.ToString());
		
		coinsCounterValue = 0;
		levelScoreCounterValue = 0;
		enemiesKilledCounterValue = 0;
		breakablesCounterValue = 0;

		starsAnimationName = string.Empty;
		// Each met quota adds one star, and the two quotas are checked on their own. For example,
		// meeting only the breakables quota still gives 2 stars.
		levelStars = 1; // 1 star: level completed
		if (mission.enemiesCount <= gameManager.EnemyKilled)
		{
			levelStars++; // 2 stars: enemies > quota
		}
		if (mission.breakablesCount <= gameManager.BreakableDone)
		{
			levelStars++; // 3 stars: breckables > quota
		}
		
		if (levelStars == 3)
		{
			starsAnimationName = "RewardStar3";
		}
		else if (levelStars == 2)
		{
			starsAnimationName = "RewardStar2";
		}
		else if (levelStars == 1)
		{
			starsAnimationName = "RewardStar1";
		}
		
		
		// Each flag marks a star the mission did not have before. For example, a mission stored
		// with 1 star and cleared now with 3 gives wonStar1 false, wonStar2 true and wonStar3
		// true.
		wonStar1 = (mission.stars == 0);
		wonStar2 = (mission.stars < 2) && (levelStars >= 2);
		wonStar3 = (mission.stars < 3) && (levelStars >= 3);


		missionPrevStars = mission.stars;
		
		// The stored star count never drops: a 1-star replay of a 3-star mission keeps 3.
		mission.stars = Mathf.Max(mission.stars, levelStars);
		
		// Must be read before the next line marks the mission passed, or every run would look like
		// a replay.
		missionWonfirstTime = (mission.passed == false);
		
		mission.passed = true;
		
		// Runs after mission.stars is raised, so the world total passed in includes this run's new
		// stars.
		SA_Singleton<AchievementsManager>.instance.IncrementEarnAllStars( WorldConfiguration.CurrentWorldId, WorldConfiguration.CurrentWorld.TotalStarsWon());
		
		WorldConfiguration.Instance.CheckForUnlocks();
		
		int starsScore = 0;

		// Star scores add up. For example, 2 stars gives GetStarScore(1) + GetStarScore(2), and
		// that sum is added to the level score below.
		if (levelStars >= 1)
		{
			starsScore += gameManager.GetStarScore(1);
		}
		if (levelStars >= 2)
		{
			starsScore += gameManager.GetStarScore(2);
		}
		if (levelStars >= 3)
		{
			starsScore += gameManager.GetStarScore(3);
		}

		//save/load/...
		PlayerData.Coins += gameManager.BonusMoneyCollected;
		// Coins are credited here, so the top bar's later AddCoins only has to display
		// PlayerData.Coins.
		PlayerData.CoinsEarn += gameManager.BonusMoneyCollected;

		levelScore = gameManager.LevelScore + starsScore;
		
		// A tie also rewrites the best score; levelScore includes the star scores.
		if (mission.bestscore <= levelScore)
		{
			mission.bestscore = levelScore;
		}

		// Saves after the stars, passed flag, best score and coins are all updated, so everything
		// is written together.
		PlayerData.Save(SA_Singleton<LoginManager>.instance.PlayerId);

		SA_Singleton<GoogleSavedGameManager>.instance.SaveGame();


		// The thresholds are checked one by one, so a score of 120000 reports both the 30000 and
		// the 100000 notifications.
		int newScore = PlayerData.Score;
		SA_Singleton<LeaderboardsManager>.instance.SubmitScore ( LeaderboardsManager.LEADERBOARD_NAME , newScore );
		
		if ( newScore >= 30000 )
		{
			SA_Singleton<AchievementsManager>.instance.NotifyScore30000 ();
		}
		
		if ( newScore >= 100000 )
		{
			SA_Singleton<AchievementsManager>.instance.NotifyScore100000 ();
		}
		
		if ( newScore >= 500000 )
		{
			SA_Singleton<AchievementsManager>.instance.NotifyScore500000 ();
		}
		
		
		// The combo thresholds add up the same way; a top combo of 12 reports both x5 and x10.
		if (gameManager.MaxComboReached >= 5)
		{
			SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_COMBO_X5);
		}
		if (gameManager.MaxComboReached >= 10)
		{
			SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_COMBO_X10);
		}
		if (gameManager.MaxComboReached >= 15)
		{
			SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_COMBO_X15);
		}
		
		// A clean run reports only the no-innocent notification. Otherwise the hit thresholds add
		// up: 5 hits reports both the 2-hit and the 4-hit achievements.
		if (gameManager.InnocentsHitsCount == 0)
		{
			SA_Singleton<AchievementsManager>.instance.NotifyNoKillInnocent();
		}
		else
		{
			if (gameManager.InnocentsHitsCount >= 2)
			{
				SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_INNOCENT_KILL2);
			}
			if (gameManager.InnocentsHitsCount >= 4)
			{
				SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_INNOCENT_KILL4);
			}
			if (gameManager.InnocentsHitsCount >= 8)
			{
				SA_Singleton<AchievementsManager>.instance.ReportAchievementById(AchievementsManager.ACHIEVEMENT_INNOCENT_KILL8);
			}
		}

		
		// Arms the tutorial check in Update, which may then schedule the tutorial once.
		tutorialDone = false;
		tutorialTimer = -1.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The life recharge countdown is visible only while a recharge is pending.
		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0);
		if (PlayerData.LifeRechargeTime > 0)
		{
			lifeTimeTextField.text = Core.StringUtils.MillisecondsToTime(PlayerData.LifeRechargeTime, false);
		}
		
		// Each timer is reset to -1 before its action, so the action runs only once per arming.
		if (restoreRewardAnimSpeedTimer > 0 && TimeManager.GetTime > restoreRewardAnimSpeedTimer)
		{
			restoreRewardAnimSpeedTimer = -1;
			animation["RewardEnterAnim"].speed = animSpeed;
		}
		
		if (navbarAddCoinsTimer > 0 && TimeManager.GetTime > navbarAddCoinsTimer)
		{
			navbarAddCoinsTimer = -1;
			AddCoins();
		}
		// Fires the star-score step that matches the star count. Only the StarNDone method for the
		// final star count arms this timer.
		if (navbarAddStarScoreTimer > 0 && TimeManager.GetTime > navbarAddStarScoreTimer)
		{
			navbarAddStarScoreTimer = -1;
			if (levelStars == 1)
			{
				AddStar1Score();
			}
			else if (levelStars == 2)
			{
				AddStar2Score();
			}
			else if (levelStars == 3)
			{
				AddStar3Score();
			}
		}
		
		if (finalFlyerTimer > 0 && TimeManager.GetTime > finalFlyerTimer)
		{
			finalFlyerTimer = -1;
			ShowFinalFlyer();
		}
		
		// Each counter climbs linearly from 0 and reaches its target after 1/3.5 s, about 0.29 s.
		// For example, 20 coins, 0.1 s in, gives progress 0.35 and shows 7.
		const float incrementalSpeed = 3.5f;
		
		float timer = TimeManager.GetTime;
		
		if (coinsCounterStartTime > 0.0f)
		{
			float counterProgress = (timer - coinsCounterStartTime) * incrementalSpeed;
			// Progress is clamped to 1 so the last frame shows the exact target.
			if (counterProgress > 1.0f)
			{
				coinsCounterStartTime = -1;
				counterProgress = 1.0f;

				// With coins to award, a "+N" flyer travels for 0.9 s. When it lands,
				// RewardEnterAnim resumes and the top bar's coin total updates. With no coins, the
				// animation resumes at once.
				if (gameManager.BonusMoneyCollected > 0)
				{
					flyerCoins = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", coinsFoundTextField.transform.position, 3.5f);
					((UITextField)flyerCoins.transform.FindChild("AnimRoot/txt").gameObject.GetComponent(typeof(UITextField))).text = "+" + gameManager.BonusMoneyCollected.ToString();
					
					FlyerDestination flyerDestination = flyerCoins.GetComponent<FlyerDestination>();
					flyerDestination.StartMovement (new Vector3 (-2f, 2.6f, 0f),0.9f);
					restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.9f;
					navbarAddCoinsTimer = TimeManager.GetTime + 0.9f;
				}
				else
				{
					animation["RewardEnterAnim"].speed = animSpeed;
				}
			}
			
			coinsCounterValue = (int)(gameManager.BonusMoneyCollected * counterProgress);
			coinsFoundTextField.text = coinsCounterValue.ToString();
		}
		
		if (levelScoreCounterStartTime > 0.0f)
		{
			float counterProgress = (timer - levelScoreCounterStartTime) * incrementalSpeed;
			if (counterProgress > 1.0f)
			{
				levelScoreCounterStartTime = -1;
				counterProgress = 1.0f;

				// A non-zero level score leaves a short 0.1 s pause before the animation resumes.
				if (gameManager.LevelScore > 0)
				{
					restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.1f;
				}
				else
				{
					animation["RewardEnterAnim"].speed = animSpeed;
				}
			}
			
			levelScoreCounterValue = (int)(gameManager.LevelScore * counterProgress);
			levelScoreTextField.text = levelScoreCounterValue.ToString();
		}
		
		if (highestComboCounterStartTime > 0.0f)
		{
			float counterProgress = (timer - highestComboCounterStartTime) * incrementalSpeed;
			if (counterProgress > 1.0f)
			{
				highestComboCounterStartTime = -1;
				counterProgress = 1.0f;

				// The combo counter resumes the animation as soon as it finishes.
				animation["RewardEnterAnim"].speed = animSpeed;
			}
			
			highestComboCounterValue = (int)(gameManager.MaxComboReached * counterProgress);
			longestComboTextField.text = highestComboCounterValue.ToString();
		}
		
		// The tutorial is scheduled only after the star animation reaches its end while still
		// playing, and only while the first-time reward tutorial flag is set. tutorialDone keeps
		// this from happening twice.
		if (tutorialDone == false && starsMission.animation.IsPlaying(starsAnimationName) && starsMission.animation[starsAnimationName].normalizedTime >= 1.0f && PlayerData.TutorialFirstTimeReward == true)
		{
			const float TUTORIAL_DELAY = 6.5f;
			tutorialTimer = TimeManager.GetTime + TUTORIAL_DELAY;
			tutorialDone = true;
		}
		
		if (tutorialTimer > 0 && TimeManager.GetTime > tutorialTimer)
		{
			tutorialTimer = -1;
			interfaces.ShowTutorial (GameManager.TutorialType.FIRST_TIME_REWARD);
		}
	}
	
	/// <summary>
	/// Places the score label and its value side by side, centred on x = 2.84, from their character
	/// counts. For example, a 6-character label and a 4-digit score give a width of 1.2 + 0.88 =
	/// 2.08. The label then sits at 1.80 and the value at 3.00.
	/// </summary>
	private void AdaptScoreLabelsOnScreen ()
	{
		const float rightMargin = 2.84f;
		float width = (scoreLabelTextField.text.Length * 0.2f) + (scoreTextField.text.Length * 0.22f);
		
		float left = rightMargin - width * 0.5f;
		
		// Adds the difference to the current x, which moves only the x coordinate and keeps y and
		// z.
		scoreLabelTextField.transform.localPosition += Vector3.right * (left - scoreLabelTextField.transform.localPosition.x);
		scoreTextField.transform.localPosition += Vector3.right * ((left + scoreLabelTextField.text.Length * 0.2f) - scoreTextField.transform.localPosition.x);
	}
	
	/// <summary>
	/// Centres the star icon, the star count and the "/total" text as a group on x = -3.62, spacing
	/// them by their character counts.
	/// </summary>
	private void AdaptStarsInfo ()
	{
		const float rightMargin = -3.62f;
		const float starIcoSize = 0.6f;
		
		float left = rightMargin - (starIcoSize + 0.2f * starsTextField.text.Length + 0.16f * starsTotTextField.text.Length + 0.15f) * 0.5f;
		
		starIco.transform.localPosition += Vector3.right * (left + (starIcoSize) * 0.5f - starIco.transform.localPosition.x);
		starsTextField.transform.localPosition += Vector3.right * (left + (starIcoSize) + 0.2f * starsTextField.text.Length + 0.05f - starsTextField.transform.localPosition.x);
		
		starsTotTextField.transform.localPosition += Vector3.right * (left + (starIcoSize) + 0.2f * starsTextField.text.Length + 0.1f - starsTotTextField.transform.localPosition.x);
		
	}
	
	/// <summary>
	/// Centres the coin icon and the coin count as a group on x = -1.6, spacing them by the length
	/// of the count.
	/// </summary>
	private void AdaptCoinsInfo ()
	{
		const float rightMargin = -1.6f;
		const float starIcoSize = 0.6f;
		
		
		float left = rightMargin - (starIcoSize + 0.2f*coinsTextField.text.Length + 0.05f) * 0.5f;
		
		coinIco.transform.localPosition += Vector3.right *(left + starIcoSize * 0.5f - coinIco.transform.localPosition.x);
		coinsTextField.transform.localPosition += Vector3.right *( left + starIcoSize + 0.05f - coinsTextField.transform.localPosition.x);
		
		
	}
	
	private void FillNavBar()
	{
		coinsTextField.text = PlayerData.Coins.ToString();
		AdaptCoinsInfo ();
		
		lifesTextField.text = PlayerData.Lifes.ToString();
		// The life count turns to the over-limit colour when lives exceed PlayerData.MAX_LIFES.
		lifesTextField.color = (PlayerData.Lifes > PlayerData.MAX_LIFES) ? 
			interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
		
		
		scoreTextField.text = PlayerData.Score.ToString();		
		AdaptScoreLabelsOnScreen ();

		// TotalStarsWon is read at call time: at Start this is before mission.stars is raised, and
		// on skip it is after, which already counts this run's stars.
		starsTextField.text = WorldConfiguration.Instance.TotalStarsWon.ToString();
		starsTotTextField.text = "/" + WorldConfiguration.Instance.TotalStars.ToString();
		AdaptStarsInfo ();
		
		
	}
	
	/// <summary>
	/// All five button handlers ignore input while the first-time reward tutorial flag is set.
	/// </summary>
	private void OnBackRelease(UIButton button)
	{
		if (PlayerData.TutorialFirstTimeReward == true)
		{
			return;
		}
		
		AudioManager.Instance.PlaySound("Click");
		interfaces.State = GameInterface.WorldsPage;
	} 
	
	private void OnRetryRelease(UIButton button)
	{
		if (PlayerData.TutorialFirstTimeReward == true)
		{
			return;
		}
		
		AudioManager.Instance.PlaySound("Click");
		interfaces.StartMission();
	}
	private void OnNextRelease(UIButton button)
	{
		if (PlayerData.TutorialFirstTimeReward == true)
		{
			return;
		}
		
		AudioManager.Instance.PlaySound("Click");

		// Always returns to the worlds page.
		if (true)
		{
			interfaces.State = GameInterface.WorldsPage;
		}
		else
		{
			WorldConfiguration.CurrentMissionId++;
			interfaces.StartMission();
		}
		
	}
	private void OnShopRelease(UIButton button) {
		if (PlayerData.TutorialFirstTimeReward == true)
		{
			return;
		}
		
		AudioManager.Instance.PlaySound("Click");
		interfaces.GoToShop(ShopPageController.PageType.SHOP);
	}
	
	/// <summary>
	/// Jumps to the final state: it destroys any flyers in flight and cancels every timer and
	/// counter. It freezes RewardEnterAnim at its end and snaps the star animation to its last
	/// frame. It also writes every final value, including levelScore with the star scores added in.
	/// </summary>
	private void OnSkipRewardAnimRelease(UIButton button)
	{
		if (PlayerData.TutorialFirstTimeReward == true)
		{
			return;
		}
		
		if (flyerCoins != null)
		{
			Destroy(flyerCoins);
			flyerCoins = null;
		}
		
		if (flyerLevelScore != null)
		{
			Destroy(flyerLevelScore);
			flyerLevelScore = null;
		}
		
		if (flyerStar1 != null)
		{
			Destroy(flyerStar1);
			flyerStar1 = null;
		}
		
		if (flyerStar2 != null)
		{
			Destroy(flyerStar2);
			flyerStar2 = null;
		}
		
		if (flyerStar3 != null)
		{
			Destroy(flyerStar3);
			flyerStar3 = null;
		}
		
		
		if (flyerStar1FirstTime != null)
		{
			Destroy(flyerStar1FirstTime);
			flyerStar1FirstTime = null;
		}
		
		if (flyerStar2FirstTime != null)
		{
			Destroy(flyerStar2FirstTime);
			flyerStar2FirstTime = null;
		}
		
		if (flyerStar3FirstTime != null)
		{
			Destroy(flyerStar3FirstTime);
			flyerStar3FirstTime = null;
		}
		
		restoreRewardAnimSpeedTimer = -1.0f;
		navbarAddLevelScoreTimer = -1.0f;
		navbarAddCoinsTimer = -1.0f;
		navbarAddStarScoreTimer = -1.0f;
		finalFlyerTimer = -1.0f;
		
		// Speed 0 with normalizedTime 1 holds the enter animation on its last frame.
		animation["RewardEnterAnim"].speed = 0.0f;
		animation["RewardEnterAnim"].normalizedTime = 1.0f;
		
		coinsCounterStartTime = -1.0f;
		levelScoreCounterStartTime = -1.0f;
		highestComboCounterStartTime = -1.0f;
		
		objectsBrokenTextField.gameObject.SetActive(true);
		enemiesKilledTextField.gameObject.SetActive(true);
		if (starsAnimationName.Length > 0)
		{
			starsMission.animation.Play(starsAnimationName);
			starsMission.animation[starsAnimationName].normalizedTime = 1.0f;
		}
		
		coinsFoundTextField.text = gameManager.BonusMoneyCollected.ToString();
		levelScoreTextField.text = levelScore.ToString();
		longestComboTextField.text = gameManager.MaxComboReached.ToString();
		enemiesKilledTextField.text = gameManager.EnemyKilled.ToString() + "/" + gameManager.EnemySpawned.ToString();
		objectsBrokenTextField.text = gameManager.BreakableDone.ToString() + "/" + gameManager.BreakableTot.ToString();
		
		FillNavBar ();

		// Passing true updates the score without scheduling the final flyer. After an earlier call
		// the score has not risen since, so nothing happens.
		UpdatePlayerScore (true);
	}
	
	/// <summary>
	/// Refreshes the life count and colour, then replays the life icon animation from its start.
	/// </summary>
	private void OnLifeRechargedByTime()
	{
		lifesTextField.text = PlayerData.Lifes.ToString();
		lifesTextField.color = (PlayerData.Lifes > PlayerData.MAX_LIFES) ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
		
		lifesIcoAnim[lifesIcoAnim.clip.name].normalizedTime = 0.0f;
		lifesIcoAnim.Play();
		
		AudioManager.Instance.PlaySound("Tump");
	}





	/// <summary>
	/// Pauses the enter animation; Update ramps the coin counter from this moment and resumes the
	/// animation when it ends.
	/// </summary>
	private void StartCoinsCounter()
	{
  		animation["RewardEnterAnim"].speed = 0.0f;
		coinsCounterStartTime = TimeManager.GetTime;
	}
	
	private void StartLevelScoreCounter()
	{
  		animation["RewardEnterAnim"].speed = 0.0f;
		levelScoreCounterStartTime = TimeManager.GetTime;
	}

	/// <summary>
	/// Reveals the kill result; when the enemies quota was met, it also plays the star effect and
	/// pauses the animation for 0.4 s.
	/// </summary>
	private void StartKillsCounter()
	{
		enemiesKilledTextField.gameObject.SetActive(true);

		// The star-win effect plays on the enemies icon only when the enemies quota was met, and
		// the animation pauses 0.4 s for it.
		if (WorldConfiguration.CurrentMission.enemiesCount <= gameManager.EnemyKilled)
		{
			GameObject fx = (GameObject)Instantiate(starWonFxPrefab, enemiesIco.transform.position, Quaternion.AngleAxis(-90, Vector3.right));
			fx.transform.parent = enemiesIco.transform;
			fx.transform.localPosition -= Vector3.forward * 0.1f;
			fx.GetComponent<ParticleSystem>().Play();
			Destroy(fx, 3.0f);
			AudioManager.Instance.PlaySound("Combox2");
		}

		if (WorldConfiguration.CurrentMission.enemiesCount <= gameManager.EnemyKilled)
		{
			animation["RewardEnterAnim"].speed = 0.0f;
			restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.4f;
		}
	}
	
	private void StartBreakablesCounter()
	{
		objectsBrokenTextField.gameObject.SetActive(true);

		// The effect needs the breakables quota met.
		if (WorldConfiguration.CurrentMission.breakablesCount <= gameManager.BreakableDone)
		{
			GameObject fx = (GameObject)Instantiate(starWonFxPrefab, breackablesIco.transform.position, Quaternion.AngleAxis(-90, Vector3.right));
			fx.transform.parent = breackablesIco.transform;
			fx.transform.localPosition -= Vector3.forward * 0.1f;
			fx.GetComponent<ParticleSystem>().Play();
			Destroy(fx, 3.0f);
			AudioManager.Instance.PlaySound("Combox2");
		}

		if (WorldConfiguration.CurrentMission.breakablesCount <= gameManager.BreakableDone)
		{
			animation["RewardEnterAnim"].speed = 0.0f;
			restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.4f;
		}
	}
	
	/// <summary>
	/// Plays the star effect on the level-completed icon and pauses the animation for 0.4 s, with
	/// no quota check.
	/// </summary>
	private void ShowFirstStarFx()
	{
		GameObject fx = (GameObject)Instantiate(starWonFxPrefab, levelCompletedIco.transform.position, Quaternion.AngleAxis(-90, Vector3.right));
		fx.transform.parent = levelCompletedIco.transform;
		fx.transform.localPosition -= Vector3.forward * 0.1f;
		fx.GetComponent<ParticleSystem>().Play();
		Destroy(fx, 3.0f);
		AudioManager.Instance.PlaySound("Combox2");

		animation["RewardEnterAnim"].speed = 0.0f;
		restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.4f;
	}
	
	
	/// <summary>
	/// Pauses the enter animation while Update ramps the combo counter; the animation resumes as
	/// soon as the counter ends.
	/// </summary>
	private void StartHighestComboCounter()
	{
  		animation["RewardEnterAnim"].speed = 0.0f;
		highestComboCounterStartTime = TimeManager.GetTime;
	}
	
	private void PlayEnterAnim()
	{
		// Sets RewardEnterAnim back to animSpeed before playing, since earlier steps may have left
		// its speed at 0.
		Animation anim = gameObject.GetComponent<Animation>();
		if (anim != null)
		{
			animation["RewardEnterAnim"].speed = animSpeed;
			anim.Play("RewardEnterAnim");
		}
	}
	
	private void PlayExitAnim()
	{
		lifesIcoAnim.Stop();
		coinIcoAnim.Stop();
		starsIcoAnim.Stop();
	}
	
	


	/// <summary>
	/// PlayerData.Coins already includes this run's coins from Start, so the count jumps straight
	/// to the new total.
	/// </summary>
	private void AddCoins()
	{
		headerAnim.Play("headerAddCoinsAnimation");
		coinsTextField.text = PlayerData.Coins.ToString();
		AdaptCoinsInfo ();		
		coinIcoAnim.Play();
		AudioManager.Instance.PlaySound("Bonus");
	}
	
	/// <summary>
	/// Acts only when PlayerData.Score has risen above prevScore. It shows the new score and best
	/// score and, unless skipping, schedules ShowFinalFlyer one second later. Moving prevScore
	/// forward makes repeat calls do nothing.
	/// </summary>
	private void UpdatePlayerScore(bool skipping)
	{
		int currentScore = PlayerData.Score;

		if (prevScore < currentScore)
		{
			scoreTextField.text = currentScore.ToString();
			AdaptScoreLabelsOnScreen();	
			
			StartScoreAnimation ();
			AudioManager.Instance.PlaySound("Bonus");
			
			WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;
			
			bestScoreTextField.text =  mission.bestscore.ToString();

			if (!skipping)
			{
				finalFlyerTimer = TimeManager.GetTime + 1.0f;
			}

			prevScore = currentScore;
		}
	}
	
	

	/// <summary>
	/// On a first clear the text is the first-clear text, with stars only at 3 stars. On a replay
	/// it is the new-record text, with stars only when this run first reached 3. It runs only from
	/// the timer that UpdatePlayerScore sets after a score rise.
	/// </summary>
	private void ShowFinalFlyer()
	{
		WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;
		
		string txt = string.Empty;
		int starsToShow = 0;
		if (missionWonfirstTime)
		{
			if (mission.stars < 3)
			{
				txt = Translator.Instance.GetText("well_done");
			}
			else
			{
				txt = Translator.Instance.GetText("perfect");
				starsToShow = 3;
			}
		}
		else
		{
			txt = Translator.Instance.GetText("new_record");
			if (levelStars == 3 && missionPrevStars < 3)
			{
				starsToShow = 3;
			}
		}
		
		if (txt.Length > 0)
		{
			GameObject flyer = interfaces.AddFlyer("UI/Flyer/LevelPerfectFlyer", Vector3.zero, 5f);
			flyer.transform.parent = finalFlyerPlaceholder.transform;
			flyer.transform.localPosition = Vector3.zero;
			flyer.transform.localRotation = Quaternion.identity;
			((UITextField)flyer.transform.FindChild("CollectionCompleteTEXT").gameObject.GetComponent(typeof(UITextField))).text = txt;
			
			// With no stars to show, all three star objects in the flyer are hidden; otherwise
			// they keep their prefab state.
			if (starsToShow == 0)
			{
				flyer.transform.FindChild("FlyerStarCenter").gameObject.SetActive(false);
				flyer.transform.FindChild("FlyerStarRight").gameObject.SetActive(false);
				flyer.transform.FindChild("FlyerStarLeft").gameObject.SetActive(false);
			}
		}
	}

	private void AddLevelScore()
	{
		// Shows prevScore plus the raw level score without star scores; prevScore is not changed
		// here.
		scoreTextField.text = (prevScore + gameManager.LevelScore).ToString();
		AdaptScoreLabelsOnScreen();
		StartScoreAnimation ();
		AudioManager.Instance.PlaySound("Bonus");
	}

	/// <summary>
	/// Shows the level score plus the first star score and, if the star is new, adds 1 to the star
	/// total. As the final step for a 1-star run, it then updates the player score.
	/// </summary>
	private void AddStar1Score()
	{
		levelScoreTextField.text = (gameManager.LevelScore + gameManager.GetStarScore(1)).ToString();
		Debug.Log ("AddStar1Score " + levelScoreTextField.text);
		
		if (wonStar1)
		{
			starsTextField.text = (prevStars + 1).ToString();
			AdaptStarsInfo ();
			if (starsIcoAnim.isPlaying)
			{
				// When the icon animation is already playing, it is moved back to 20% rather than
				// restarted from the end.
				starsIcoAnim[starsIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			starsIcoAnim.Play();
		}
		
		if (levelStars == 1)
		{
			UpdatePlayerScore(false);
		}
	}

	/// <summary>
	/// The star total grows by the number of stars this run adds. For example, a first clear with 2
	/// stars has both flags set and shows prevStars + 2.
	/// </summary>
	private void AddStar2Score()
	{
		levelScoreTextField.text = (gameManager.LevelScore + gameManager.GetStarScore(1) + gameManager.GetStarScore(2)).ToString();
		Debug.Log ("AddStar2Score " + levelScoreTextField.text);
		
		if (wonStar2)
		{
			if (wonStar1)
			{
				starsTextField.text = (prevStars + 2).ToString();
			}
			else
			{
				starsTextField.text = (prevStars + 1).ToString();
			}
			AdaptStarsInfo ();
			if (starsIcoAnim.isPlaying)
			{
				starsIcoAnim[starsIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			starsIcoAnim.Play();
		}

		if (levelStars == 2)
		{
			UpdatePlayerScore(false);
		}
	}

	/// <summary>
	/// Always ends in UpdatePlayerScore, since 3 stars is the last step. The star total adds 3, 2
	/// or 1 depending on how many of the three stars are new.
	/// </summary>
	private void AddStar3Score()
	{
		levelScoreTextField.text = (gameManager.LevelScore + gameManager.GetStarScore(1) + gameManager.GetStarScore(2) + gameManager.GetStarScore(3)).ToString();
		Debug.Log ("AddStar3Score " + levelScoreTextField.text);
		
		if (wonStar3)
		{
			if (wonStar1 && wonStar2)
			{
				starsTextField.text = (prevStars + 3).ToString();
			}
			else if (wonStar2)
			{
				starsTextField.text = (prevStars + 2).ToString();
			}
			else
			{
				starsTextField.text = (prevStars + 1).ToString();
			}
			AdaptStarsInfo ();
			if (starsIcoAnim.isPlaying)
			{
				starsIcoAnim[starsIcoAnim.clip.name].normalizedTime = 0.2f;
			}
			starsIcoAnim.Play();
		}
		
		UpdatePlayerScore(false);
	}

	private void StartStarsAnimation()
	{
		if (starsAnimationName.Length > 0)
		{
			starsMission.animation.Play(starsAnimationName);
		}
	}

	/// <summary>
	/// If the score animations are already playing, their normalizedTime is scaled by 0.2 (for
	/// example 0.5 becomes 0.1), so they replay from near the start. Both are checked through the
	/// label animation only.
	/// </summary>
	private void StartScoreAnimation () {
		Animation labelAnim = scoreLabelTextField.gameObject.GetComponent<Animation> ();
		Animation valueAnim = scoreTextField.gameObject.GetComponent<Animation> ();

		if (labelAnim.isPlaying) {
			labelAnim[labelAnim.clip.name].normalizedTime *= 0.2f;
			valueAnim[valueAnim.clip.name].normalizedTime *= 0.2f;
		}

		labelAnim.Play ();
		valueAnim.Play ();
	}


	/// <summary>
	/// Only the step for the final star count launches a flyer. It carries the total star score
	/// from the FxStar1 point to just left of the level score field over 0.9 s, and the same delay
	/// arms the star-score step in Update.
	/// </summary>
	private void Star1Done()
	{
		if (levelStars == 1)
		{
			Vector3 flyerPos = transform.FindChild("FxStar1").position;
			
			flyerStar1FirstTime = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", flyerPos, 3.5f);
			((UITextField)flyerStar1FirstTime.transform.FindChild("AnimRoot/txt").gameObject.GetComponent(typeof(UITextField))).text = "+" + gameManager.GetStarScore(1);
			FlyerDestination flyerDestination = flyerStar1FirstTime.GetComponent<FlyerDestination>();
			flyerDestination.StartMovement(levelScoreTextField.transform.position - Vector3.right * 0.6f,0.9f);
			navbarAddStarScoreTimer = TimeManager.GetTime + 0.9f;
		}
	}
	
	private void Star2Done()
	{
		WorldConfiguration.Mission mission = WorldConfiguration.CurrentMission;
		bool breckablesGoalDone = (mission.breakablesCount <= gameManager.BreakableDone);
		
		if (levelStars == 2)
		{
			Vector3 flyerPos = transform.FindChild("FxStar1").position;
			
			flyerStar2FirstTime = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", flyerPos, 3.5f);
			((UITextField)flyerStar2FirstTime.transform.FindChild("AnimRoot/txt").gameObject.GetComponent(typeof(UITextField))).text = "+" + (gameManager.GetStarScore(1) + gameManager.GetStarScore(2));
			FlyerDestination flyerDestination = flyerStar2FirstTime.GetComponent<FlyerDestination>();
			flyerDestination.StartMovement(levelScoreTextField.transform.position - Vector3.right * 0.6f,0.9f);
			navbarAddStarScoreTimer = TimeManager.GetTime + 0.9f;
		}
	}
	
	/// <summary>
	/// Has no star-count check. It launches a flyer with all three star scores and arms the
	/// star-score step, which Update then dispatches by levelStars.
	/// </summary>
	private void Star3Done()
	{
		Vector3 flyerPos = transform.FindChild("FxStar1").position;
		
		flyerStar3FirstTime = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", flyerPos, 3.5f);
		((UITextField)flyerStar3FirstTime.transform.FindChild("AnimRoot/txt").gameObject.GetComponent(typeof(UITextField))).text = "+" + (gameManager.GetStarScore(1) + gameManager.GetStarScore(2) + gameManager.GetStarScore(3));
		FlyerDestination flyerDestination = flyerStar3FirstTime.GetComponent<FlyerDestination>();
		flyerDestination.StartMovement(levelScoreTextField.transform.position - Vector3.right * 0.6f,0.9f);
		navbarAddStarScoreTimer = TimeManager.GetTime + 0.9f;
	}	
}
