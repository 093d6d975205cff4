/*
 * Runs the defeat screen. It fills the header with coins, lives, score and stars and keeps the
 * life recharge countdown current each frame. Its buttons lead to the start page, the worlds page,
 * the shop, or a retry. It credits nothing and marks nothing passed, and Start calls
 * GoogleSavedGameManager.SaveGame but not PlayerData.Save.
 */
using UnityEngine;

public class RewardNegPageController : MonoBehaviour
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
	public Animation			lifesIcoAnim;

	/// <summary>
	/// Resolved by tag in Awake and used for colours and every page change.
	/// </summary>
	private GameInterface		interfaces;

	private void LocalizeTexts()
	{
		transform.FindChild("header/scoreLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("score") + ":";
		transform.FindChild("feedback1").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_neg_defeated1");

		transform.FindChild("feedback2").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("rew_neg_defeated2");
	}

	private void Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
	}

	private void Start()
	{
		// Localizes first, then fills the header, which lays out from text lengths.
		LocalizeTexts();
		FillNavBar();
		
		// Save player profile
		GoogleSavedGameManager.instance.SaveGame();
	}

	private void Update()
	{
		// Hides the countdown whenever LifeRechargeTime is zero or less.
		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0);
		if (PlayerData.LifeRechargeTime > 0)
			lifeTimeTextField.text = Core.StringUtils.MillisecondsToTime(PlayerData.LifeRechargeTime, false);
	}

	/// <summary>
	/// Centres label and score on x = 2.84. For example, "Score:" (1.2) and "9" (0.22) give 1.42,
	/// so the label goes to 2.13 and the score to 3.33.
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
	/// Centres the stars group on x = -3.62. For example, "0" and "/3" give a block of 1.27,
	/// placing the icon at -3.955, the count at -3.405 and the total at -3.355.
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
	/// Centres the icon and count on x = -1.6. For example, "5" places the icon at -1.725 and the
	/// text at -1.375.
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

		// Lives above MAX_LIFES use the over-max colour.
		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;

		scoreTextField.text =  PlayerData.Score.ToString();
		AdaptScoreLabelsOnScreen();

		starsTextField.text =  WorldConfiguration.Instance.TotalStarsWon.ToString();
		starsTotTextField.text = "/" + WorldConfiguration.Instance.TotalStars.ToString();
		AdaptStarsInfo();
	}

	private void OnContinueRelease(UIButton button)
	{
		Debug.Log("OnContinueRelease");
		AudioManager.Instance.PlaySound("Click");
		
		// Continue returns to the start page, while Back goes to the worlds page.
		interfaces.State = GameInterface.StartPage;
	}

	private void OnBackRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		interfaces.State = GameInterface.WorldsPage;
	}

	private void OnRetryRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		// A retry needs at least one life. At zero or below, the no-lives popup is shown and the
		// mission is not started.
		if (PlayerData.Lifes <= 0)
		{
			interfaces.ShowNoLivesLeftPopup();
			return;
		}

		interfaces.StartMission();
	}

	private void OnShopRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");

		interfaces.GoToShop(ShopPageController.PageType.SHOP);
	}

	private void OnLifeRechargedByTime()
	{
		lifesTextField.text =  PlayerData.Lifes.ToString();
		
		lifesTextField.color = PlayerData.Lifes > PlayerData.MAX_LIFES ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;

		// Resets the clip to its start so each recharge replays it fully.
		lifesIcoAnim[lifesIcoAnim.clip.name].normalizedTime = 0;
		lifesIcoAnim.Play();
		AudioManager.Instance.PlaySound("Tump");
	}

	private void PlayEnterAnim()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play("RewardNegativeEnterAnim");
		}
	}

	/// <summary>
	/// Only the lives icon has an animation to stop on this page.
	/// </summary>
	private void PlayExitAnim()
	{
		// Stop all animations
		lifesIcoAnim.Stop();
	}
}
