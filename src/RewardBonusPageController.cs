/*
 * Runs the win screen after a bonus mission. Start marks the current mission passed, runs unlock
 * checks, credits the collected bonus coins to PlayerData and saves. A BONUS_BREAKABLES mission
 * with every breakable broken also earns 5 extra coins. The header is filled before that credit,
 * so it shows the old coin total at first. StartCoinsCounter then pauses the enter animation, and
 * Update drives a coin count-up, coin flyers and header refreshes from timer fields that hold -1
 * while idle.
 */
using UnityEngine;

public class RewardBonusPageController : MonoBehaviour
{
	public GameObject			starIco;
	public GameObject			coinIco;
	public UITextField			starsTextField;
	public UITextField			starsTotTextField;
	public UITextField			coinsTextField;
	public UITextField			lifesTextField;
	public UITextField			scoreLabelTextField;
	public UITextField			scoreTextField;
	public UITextField			lifeTimeTextField;
	public Animation			headerAnim;
	
	public UITextField			coinsFoundTextField;
	public UITextField			lockedByDateTextField;
	public UITextField			lockedByDateFeedbackTextField;
	public Animation			coinIcoAnim;
	public Animation			lifesIcoAnim;

	public GameObject			perfectBonusGo;
	
	private GameManager			gameManager;
	private GameInterface		interfaces;

	/// <summary>
	/// Start time of the coin count-up. Update counts only while this is above zero.
	/// </summary>
	private float				coinsCounterStartTime	= 0.0f;
	private int					coinsCounterValue       = 0;
	private float				restoreRewardAnimSpeedTimer	= -1.0f;
	/// <summary>
	/// When Update next calls AddCoins. A perfect bonus sets this a second time.
	/// </summary>
	private float				navbarAddCoinsTimer 	= -1.0f;
	private bool				perfectBonus;
	/// <summary>
	/// While true, AddCoins hides the 5 perfect-bonus coins, so the header steps up twice: once for
	/// the collected coins and once after the bonus flyer launches.
	/// </summary>
	private bool				addWithoutPerfectBonus;
	/// <summary>
	/// Time the perfect-bonus panel appeared. Its flyer launches 0.95 seconds later.
	/// </summary>
	private float				perfectBonusTimer		= -1.0f;

	private void LocalizeTexts()
	{
		transform.FindChild("header/scoreLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("score") + ":";
		transform.FindChild("GRPCoins/coinsFound").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_coins_found");
		transform.FindChild("congrats").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("congrats");

		transform.FindChild("congrats_sub").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_bonus_dailyreward");
		transform.FindChild("replayText").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_bonus_replay");
	}

	private void Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		// Replaces the field initializer's 0 so that every timer starts idle.
		coinsCounterStartTime	= -1;
		restoreRewardAnimSpeedTimer = -1;
		navbarAddCoinsTimer = -1;
	}

	private void Start()
	{
		LocalizeTexts();
		// Runs before the coins are credited below, so the header shows the pre-reward total until
		// AddCoins refreshes it.
		FillNavBar();

		coinsFoundTextField.text = "0";
		coinsCounterValue = 0;

		// Mark current level as passed
		WorldConfiguration.Mission currentMission = WorldConfiguration.CurrentMission;
		currentMission.passed = true;

		// Check if missions under condition of the current one has to be unlocked
		WorldConfiguration.Instance.CheckForUnlocks();

		// If mission is locked, show lock-by-date message
		lockedByDateTextField.text = WorldConfiguration.GetLockedForDateString();
		
		perfectBonus = false;
		// Only breakable-bonus missions can be perfect. For example, 20 of 20 breakables broken
		// sets perfectBonus, while 19 of 20 does not.
		if (WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES)
		{
			perfectBonus = gameManager.BreakableDone == gameManager.BreakableTot;
		}
		perfectBonusTimer = -1;
		
		// Add coins found during session to the player's portfolio
		PlayerData.Coins += gameManager.BonusMoneyCollected;
		PlayerData.CoinsEarn += gameManager.BonusMoneyCollected;
		
		addWithoutPerfectBonus = false;
		if (perfectBonus)
		{
			PlayerData.Coins += 5;
			PlayerData.CoinsEarn += 5;
			
			addWithoutPerfectBonus = true;
		}
		
		// Save player profile
		PlayerData.Save(LoginManager.instance.PlayerId);
		GoogleSavedGameManager.instance.SaveGame();
	}

	private void Update()
	{
		// Update locked by date message
		if (WorldConfiguration.Instance.IsMissionLockedForDate(WorldConfiguration.CurrentWorldId, WorldConfiguration.CurrentMissionId))
			lockedByDateTextField.text = WorldConfiguration.GetLockedForDateString();
		else
		{
			// Checked every frame, so both lock texts disappear as soon as the date lock ends.
			lockedByDateTextField.gameObject.SetActive(false);
			lockedByDateFeedbackTextField.gameObject.SetActive(false);
		}

		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0);
		if (PlayerData.LifeRechargeTime > 0)
			lifeTimeTextField.text = Core.StringUtils.MillisecondsToTime(PlayerData.LifeRechargeTime, false);

		// Each timer is reset to -1 before it acts, so it fires only once.
		if (restoreRewardAnimSpeedTimer > 0 && TimeManager.GetTime > restoreRewardAnimSpeedTimer)
		{
			restoreRewardAnimSpeedTimer = -1;
			animation["RewardBonusEnterAnim"].speed = 1;
		}
		if (navbarAddCoinsTimer > 0 && TimeManager.GetTime >navbarAddCoinsTimer)
		{
			navbarAddCoinsTimer = -1;
			AddCoins();
		}

		float speed = 3;
		float time = TimeManager.GetTime;
		if (coinsCounterStartTime > 0)
		{
			// For example, 0.2 seconds in the progress is 0.6, and with 12 coins collected the
			// text shows (int)7.2 = 7.
			float counterProgress = (time - coinsCounterStartTime) * speed;
			// When the count ends, progress is clamped to 1 so the final text equals the exact
			// amount. With no coins collected there is no flyer, and the animation resumes at
			// once.
			if (counterProgress > 1)
			{
				coinsCounterStartTime = -1;
				counterProgress = 1;
				if (gameManager.BonusMoneyCollected > 0)
				{
					// Create a coin flyer
					GameObject flyer = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", coinsFoundTextField.transform.position, 3.5f);
					flyer.transform.FindChild("AnimRoot/txt").gameObject.GetComponent<UITextField>().text = "+" + gameManager.BonusMoneyCollected.ToString();
					FlyerDestination fd = flyer.GetComponent<FlyerDestination>();
					// The flyer gets the same 0.9 seconds that both timers below wait.
					fd.StartMovement(new Vector3(-2, (2.6f), 0), 0.9f);
					restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.9f;

					navbarAddCoinsTimer = TimeManager.GetTime + 0.9f;
					
					// The perfect panel is shown only in this branch, that is, only when more than
					// zero coins were collected.
					if (perfectBonus)
					{
						perfectBonusGo.SetActive(true);
						perfectBonusTimer = TimeManager.GetTime;
					}
				}
				else
					animation["RewardBonusEnterAnim"].speed = 1;
			}
	
			coinsCounterValue = (int)(gameManager.BonusMoneyCollected * counterProgress);
			coinsFoundTextField.text = coinsCounterValue.ToString();
		}
		
		if (perfectBonusTimer > 0 && (time - perfectBonusTimer) > 0.95f)
		{
			// Create the coins flyer
			GameObject flyer = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", perfectBonusGo.transform.FindChild("prize").transform.position, 3.5f);
			flyer.transform.FindChild("AnimRoot/txt").gameObject.GetComponent<UITextField>().text = "+5";
			FlyerDestination fd = flyer.GetComponent<FlyerDestination>();
			fd.StartMovement(new Vector3(-2, (2.6f), 0), 0.9f);
			
			// Schedules the second AddCoins call, and clearing the flag makes it show the full
			// total. For example, from 100 coins with 12 collected in a perfect run, the header
			// reads 100, then 112, then 117.
			navbarAddCoinsTimer = TimeManager.GetTime + 0.9f;
			perfectBonusTimer = -1;
			
			addWithoutPerfectBonus = false;
		}
	}

	/// <summary>
	/// Centres the label and score as one block on x = 2.84, estimating width per character. For
	/// example, "Score:" (1.2) and "1500" (0.88) form a block of 2.08, so the label goes to x 1.80
	/// and the score to 3.00. Only x changes.
	/// </summary>
	private void AdaptScoreLabelsOnScreen()
	{
		float scorePosXHalf = 2.84f;
		float scoreLabelPosX = scorePosXHalf - (scoreLabelTextField.text.Length * 0.2f + scoreTextField.text.Length * 0.22f)*0.5f;

		scoreLabelTextField.transform.localPosition += Vector3.right *(scoreLabelPosX - scoreLabelTextField.transform.localPosition.x);
		scoreTextField.transform.localPosition += Vector3.right *
			(scoreLabelPosX + scoreLabelTextField.text.Length* 0.2f - scoreTextField.transform.localPosition.x);
	}

	/// <summary>
	/// Centres the icon, won count and "/total" on x = -3.62. For example, "12" and "/30" give a
	/// block of 1.63 and a left edge of -4.435. That places the icon at -4.135, the count at -3.385
	/// and the total at -3.335.
	/// </summary>
	private void AdaptStarsInfo()
	{
		float barCentralPos = -3.62f;
		float icoSize = 0.6f;
		float starsSize = 0.2f * starsTextField.text.Length;
		float totStarsSize = 0.16f * starsTotTextField.text.Length;
		float barPosX = barCentralPos - (icoSize + starsSize + totStarsSize + 0.15f) * 0.5f;
		
		starIco.transform.localPosition += Vector3.right * 
			(barPosX + icoSize*0.5f - starIco.transform.localPosition.x);

		starsTextField.transform.localPosition += Vector3.right * 
			(barPosX + icoSize + starsSize + 0.05f - starsTextField.transform.localPosition.x);

		starsTotTextField.transform.localPosition += Vector3.right * 
			(barPosX + icoSize + starsSize + 0.1f - starsTotTextField.transform.localPosition.x);
	}

	/// <summary>
	/// Centres the icon and count on x = -1.6. For example, "117" gives a block of 1.25, which
	/// places the icon at -1.925 and the text at -1.575.
	/// </summary>
	private void AdaptCoinsInfo()
	{
		float barCentralPos = -1.6f;
		// Position things around center
		float icoSize = 0.6f;
		float coinsSize = 0.2f * coinsTextField.text.Length;
		float barPosX = barCentralPos - (icoSize + coinsSize + 0.05f) * 0.5f;

		coinIco.transform.localPosition += Vector3.right * (barPosX + icoSize * 0.5f - coinIco.transform.localPosition.x);
		coinsTextField.transform.localPosition += Vector3.right * (barPosX + icoSize + 0.05f - coinsTextField.transform.localPosition.x);
	}

	private void FillNavBar()
	{
		coinsTextField.text = PlayerData.Coins.ToString();
		AdaptCoinsInfo();
		
		lifesTextField.text =  PlayerData.Lifes.ToString();
		
		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;

		scoreTextField.text =  PlayerData.Score.ToString();
		AdaptScoreLabelsOnScreen();

		starsTextField.text =  WorldConfiguration.Instance.TotalStarsWon.ToString();
		starsTotTextField.text = "/" + WorldConfiguration.Instance.TotalStars.ToString();
		AdaptStarsInfo();
	}

	private void OnBackRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		interfaces.State = GameInterface.WorldsPage;
	}
	
	private void OnNextRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		interfaces.State = GameInterface.WorldsPage;
	}

	private void OnShopRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		interfaces.GoToShop(ShopPageController.PageType.SHOP);
	}

	/// <summary>
	/// Rewinds the lives clip to its start so that it replays in full each time.
	/// </summary>
	private void OnLifeRechargedByTime()
	{
		lifesTextField.text =  PlayerData.Lifes.ToString();

		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ?  interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;

		lifesIcoAnim[lifesIcoAnim.clip.name].normalizedTime = 0;
		lifesIcoAnim.Play();
		AudioManager.Instance.PlaySound("Tump");
	}

	/// <summary>
	/// Freezes RewardBonusEnterAnim at speed 0. Update restores speed 1 at once if there are no
	/// coins, otherwise 0.9 seconds after the flyer launches.
	/// </summary>
	private void StartCoinsCounter()
	{
		coinsCounterStartTime = TimeManager.GetTime;
		animation["RewardBonusEnterAnim"].speed = 0;
	}

	private void PlayEnterAnim()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play("RewardBonusEnterAnim");
		}
	}

	private void PlayExitAnim()
	{
		// Stop all animations
		lifesIcoAnim.Stop();
		coinIcoAnim.Stop();
	}

	private void AddCoins()
	{
		headerAnim.Play("headerAddCoinsAnimation");
		// Shows the total less the 5 bonus coins while the flag is set, then re-centres the group
		// for the new text length.
		coinsTextField.text =  addWithoutPerfectBonus ? (PlayerData.Coins - 5).ToString() : PlayerData.Coins.ToString();
		AdaptCoinsInfo();
		coinIcoAnim.Play();
		AudioManager.Instance.PlaySound("Bonus");
	}
}
