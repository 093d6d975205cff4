/*
 * Runs the win screen after a boss mission. Start marks the current mission passed and shows the
 * NINJA_BOSS or KUNOICI_BOSS sprite. It then runs unlock checks, credits RewardBossCoinsPrize to
 * PlayerData and saves. The header is filled before that credit, so it keeps the old coin total
 * until AddCoins runs. StartCoinsCounter pauses RewardBossEnterAnim and Update counts the prize
 * up. A flyer then launches, and 0.9 seconds later the animation resumes, the boss icon animates
 * and the header coins refresh.
 */
using UnityEngine;

public class RewardBossPageController : MonoBehaviour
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
	public SpriteRenderer		bossIco;

	public UITextField			coinsFoundTextField;
	public UITextField			lockedByDateTextField;
	public UITextField			lockedByDateFeedbackTextField;
	public Animation			coinIcoAnim;
	public Animation			lifesIcoAnim;

	private GameManager			gameManager;
	private GameInterface		interfaces;

	/// <summary>
	/// Start time of the count-up. Awake sets it to -1, and Update counts only while it is above
	/// zero.
	/// </summary>
	private float				coinsCounterStartTime	= 0.0f;
	private int					coinsCounterValue       = 0;
	/// <summary>
	/// When Update resumes the enter animation and plays the boss icon animation. It is -1 while
	/// nothing is pending.
	/// </summary>
	private float				restoreRewardAnimSpeedTimer	= -1.0f;
	private float				navbarAddCoinsTimer 	= -1.0f;

	private void LocalizeTexts()
	{
		transform.FindChild("header/scoreLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("score") + ":";
		transform.FindChild("GRPCoins/txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_boss_reward");
		transform.FindChild("GRPCoins/txt2").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("coins");
		transform.FindChild("congrats").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("congrats");

		transform.FindChild("congrats_sub").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_boss_defeated");
		transform.FindChild("replayText").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_bonus_replay");
	}

	private void Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		// Replaces the initializer's 0 so that the count-up starts idle.
		coinsCounterStartTime	= -1;
		restoreRewardAnimSpeedTimer = -1;
		navbarAddCoinsTimer = -1;
	}

	private void Start()
	{
		LocalizeTexts();
		// Fills the header before the prize is credited, so its coin total is the old one.
		FillNavBar();

		coinsFoundTextField.text = "0";
		coinsCounterValue = 0;

		// Mark current level as passed
		WorldConfiguration.Mission currentMission = WorldConfiguration.CurrentMission;
		currentMission.passed = true;
		
		// Any other mission icon leaves the boss sprite unchanged.
		switch(currentMission.missionIcon)
		{
			case WorldConfiguration.Mission.MissionIcon.NINJA_BOSS:
				bossIco.GetComponent<SpriteRenderer>().sprite = interfaces.ninjaBossSprite;
				break;
			case WorldConfiguration.Mission.MissionIcon.KUNOICI_BOSS:
				bossIco.GetComponent<SpriteRenderer>().sprite = interfaces.kunoiciBossSprite;
				break;
		}

		// Check if missions under condition of the current one has to be unlocked
		WorldConfiguration.Instance.CheckForUnlocks();

		// If mission is locked, show lock-by-date message
		lockedByDateTextField.text = WorldConfiguration.GetLockedForDateString();
		
		// Add coins found during session to the player's portfolio
		PlayerData.Coins += gameManager.RewardBossCoinsPrize;
		// CoinsEarn rises by the same prize as Coins.
		PlayerData.CoinsEarn += gameManager.RewardBossCoinsPrize;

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
			// This runs each frame, so both lock texts hide once the date lock ends.
			lockedByDateTextField.gameObject.SetActive(false);
			lockedByDateFeedbackTextField.gameObject.SetActive(false);
		}

		// The countdown is visible only while LifeRechargeTime, in milliseconds, is positive.
		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0);
		if (PlayerData.LifeRechargeTime > 0)
			lifeTimeTextField.text = Core.StringUtils.MillisecondsToTime(PlayerData.LifeRechargeTime, false);

		if (restoreRewardAnimSpeedTimer > 0 && TimeManager.GetTime > restoreRewardAnimSpeedTimer)
		{
			restoreRewardAnimSpeedTimer = -1;
			animation["RewardBossEnterAnim"].speed = 1;
			// The boss icon animation plays only here, so it starts only after a prize above zero.
			bossIco.GetComponent<Animation>().Play();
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
			// At speed 3 the count takes a third of a second. For example, with a prize of 25, 0.1
			// seconds in, progress is 0.3 and the text shows (int)7.5 = 7.
			float counterProgress = (time - coinsCounterStartTime) * speed;
			if (counterProgress > 1)
			{
				coinsCounterStartTime = -1;
				counterProgress = 1;
				// A zero prize skips the flyer and both timers and resumes the animation at once.
				if (gameManager.RewardBossCoinsPrize > 0)
				{
					// Create a coin flyer
					GameObject flyer = interfaces.AddFlyer("UI/Flyer/RewardScoreFlyer", coinsFoundTextField.transform.position, 3.5f);
					flyer.transform.FindChild("AnimRoot/txt").gameObject.GetComponent<UITextField>().text = "+" + gameManager.RewardBossCoinsPrize.ToString();
					FlyerDestination fd = flyer.GetComponent<FlyerDestination>();
					// The flyer gets 0.9 seconds, the same delay set on both timers.
					fd.StartMovement(new Vector3(-2, (2.6f), 0), 0.9f);
					restoreRewardAnimSpeedTimer = TimeManager.GetTime + 0.9f;
					
					navbarAddCoinsTimer = TimeManager.GetTime + 0.9f;
				}
				else
					animation["RewardBossEnterAnim"].speed = 1;
			}
	
			// Truncation keeps the shown value below the prize until progress is clamped to 1.
			coinsCounterValue = (int)(gameManager.RewardBossCoinsPrize * counterProgress);
			coinsFoundTextField.text = coinsCounterValue.ToString();
		}
	}

	/// <summary>
	/// Centres label and score on x = 2.84. For example, "Score:" (1.2) plus "250" (0.66) makes
	/// 1.86, so the label goes to 1.91 and the score to 3.11.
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
	/// Centres the stars group on x = -3.62. For example, "7" and "/45" make a block of 1.43,
	/// placing the icon at -4.035, the count at -3.485 and the total at -3.435.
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
	/// Centres the icon and count on x = -1.6. For example, "40" places the icon at -1.825 and the
	/// text at -1.475.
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
		// Next leads to the same worlds page as Back.
		interfaces.State = GameInterface.WorldsPage;
	}

	private void OnShopRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		interfaces.GoToShop(ShopPageController.PageType.SHOP);
	}

	/// <summary>
	/// Rewinds the lives clip before replaying it, so that each recharge restarts the animation.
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
	/// Holds RewardBossEnterAnim at speed 0 until the count-up ends.
	/// </summary>
	private void StartCoinsCounter()
	{
		coinsCounterStartTime = TimeManager.GetTime;
		animation["RewardBossEnterAnim"].speed = 0;
	}

	private void PlayEnterAnim()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play("RewardBossEnterAnim");
		}
	}

	private void AddCoins()
	{
		headerAnim.Play("headerAddCoinsAnimation");
		// Shows the total that Start already credited, then re-centres the group.
		coinsTextField.text =  PlayerData.Coins.ToString();
		AdaptCoinsInfo();
		coinIcoAnim.Play();
		AudioManager.Instance.PlaySound("Bonus");
	}

	private void PlayExitAnim()
	{
		// Stop all animations
		lifesIcoAnim.Stop();
		coinIcoAnim.Stop();
	}
}
