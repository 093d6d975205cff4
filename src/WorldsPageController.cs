/*
 * Drives the world-selection page: a scroller of world doors, a nav bar of coins, lives, score and
 * stars, and the mission icons inside the selected world. Start picks the world to show and fills
 * the bar. Update then keeps three things in step: the selected world with the scroller, a door
 * state machine, and a timer for date-locked missions. The states run Close → Opening → Open →
 * Closing → Close, moved on by PlayEnterWorldAnim, PlayExitWorldAnim and the finished door
 * animations. The arrow, tap and back handlers only act in the door states they check for, and the
 * mission icons call back into OnMissionRelease.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldsPageController : MonoBehaviour {

	public GameObject starIco;
	public GameObject coinIco;

	public UITextField	starsTextField;
	public UITextField	starsTotTextField;
	public UITextField	coinsTextField;
	public UITextField	lifesTextField;
	public UITextField	scoreLabelTextField;
	public UITextField	scoreTextField;
	public UITextField	lifeTimeTextField;
	public UIButton		arrowLeftBtn;
	public UIButton		arrowRightBtn;
	public UIButton		tapToEnterBtn;
	public UIButton		lockInputBtn;
	public Scroller		worldScroller;
	public GameObject	worldBg;
	public GameObject title;
	public GameObject tapToEnterTitle;

	/// <summary>
	/// Indexed by the same ids as WorldConfiguration.worlds; Start, Update and FillWorld read both
	/// lists with one index.
	/// </summary>
	public List<GameObject> worlds;

	public Animation coinIcoAnim;
	public Animation lifesIcoAnim;

	public GameObject coinSpentFxPrefab;

	/// <summary>
	/// Index of the shown world, kept equal to worldScroller.currentId whenever the doors are
	/// closed.
	/// </summary>
	int			currentWorldId;
	GameObject	currentWorld;
	
	enum DoorsState {
		Open,
		Close,
		Opening,
		Closing
	}
	Animation			doorAnim;
	DoorsState			doorsState;
	WorldPageTitle		worldPageTitle;
	GameInterface		interfaces;
	GameManager			gameManager;

	/// <summary>
	/// Game time (TimeManager.GetTime) at which date-locked missions are rebuilt; -1 means nothing
	/// is pending.
	/// </summary>
	float timeToUpdateMissionLockedForData;
	List<int> missionsLockedForDate;

	/// <summary>
	/// Scroller speed cached in Start so PlayExitWorldAnim can restore it after PlayEnterWorldAnim
	/// raises it to 10.
	/// </summary>
	float worldScrollerSpeedCoeff;

	/// <summary>
	/// Press position recorded by OnTapToEnterPressed and compared on release to tell a tap from a
	/// swipe.
	/// </summary>
	Vector2 tapToEnterStartInputPos;

	public int CurrentWorld{
		get {return currentWorldId;}
	}

	void LocalizeTexts() {
		transform.FindChild("header/scoreLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("score")+":";
		tapToEnterTitle.transform.FindChild("Text").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tap_to_enter");
	}
	
	void Awake() {
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		worldPageTitle = title.GetComponent<WorldPageTitle>();
		worldPageTitle.worldsPageController = this;
		doorsState = DoorsState.Close;
		lockInputBtn.gameObject.SetActive(false);
	}

	void Start () {		
		LocalizeTexts();
		FillNavBar();

		// A newly unlocked world, not yet shown, overrides the saved world and comes before the
		// minigame proposal; its flyer is shown once, because unlockedShown is set and saved.
		currentWorldId = WorldConfiguration.CurrentWorldId;

		// world unlocked criterium!
		int worldToUnlock = WorldConfiguration.Instance.FindWorldUnlockedToShow();
		if (worldToUnlock >= 0)
		{
			WorldConfiguration.CurrentWorldId = worldToUnlock;
			currentWorldId = WorldConfiguration.CurrentWorldId;
			gameManager.ShowNewWorldUnlockedFlyer(new Vector2(Screen.width*0.5f, Screen.height*0.5f));
			WorldConfiguration.CurrentWorld.unlockedShown = true;
			PlayerData.SaveWorldsPlayerPrefs(LoginManager.instance.PlayerId);
		}
		else if (gameManager.HaveToProposeMinigame)
		{
			// The minigame proposal always moves the page to world index 2 and then clears the
			// flag so it shows only once.
			WorldConfiguration.CurrentWorldId = 2;
			currentWorldId = WorldConfiguration.CurrentWorldId;
			gameManager.ShowProposeMinigameWorldFlyer(new Vector2(Screen.width*0.5f, Screen.height*0.5f));
			gameManager.HaveToProposeMinigame = false;
		} 

		arrowRightBtn.gameObject.SetActive(currentWorldId < WorldConfiguration.worlds.Length-1);
		arrowLeftBtn.gameObject.SetActive(currentWorldId > 0);
		worldScroller.Init();
		worldScroller.Setup(currentWorldId);
		worldScrollerSpeedCoeff = worldScroller.scrollSpeedCoeff;
		// Scaled in place, so this relies on Start running once per component; a second run would
		// scale the swipe threshold again.
		worldScroller.minDistToStartSwipe*= GameInterface.screenScaleX;

		FillWorld(currentWorldId);
		// The world background stays hidden until a door opens in PlayEnterWorldAnim.
		worldBg.SetActive(false);

		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0);

		// For each unlocked world, hides the inactive gradient on both doors; only the left door
		// is checked for null before the right one is used.
		for (int i = 0, n = worlds.Count; i < n; i++) {
			if (!WorldConfiguration.worlds[i].locked) {
				Transform door = worlds[i].transform.parent.FindChild("doorLeft/UIDoorInactiveGradient");
				if(door != null) {
					door.gameObject.SetActive(false);
					worlds[i].transform.parent.FindChild("doorRight/UIDoorInactiveGradient").gameObject.SetActive(false);
				}
			}
		}

		// Resetting normalizedTime to 0 before Play restarts the prompt animation from its first
		// frame.
		tapToEnterTitle.animation[tapToEnterTitle.animation.clip.name].normalizedTime = 0;
		tapToEnterTitle.animation.Play(tapToEnterTitle.animation.clip.name);

		tapToEnterBtn.gameObject.SetActive(!WorldConfiguration.worlds[currentWorldId].locked);

		// The prompt shows only for unlocked worlds that have missions, the same test OnTapToEnter
		// applies before opening doors.
		tapToEnterTitle.SetActive(!WorldConfiguration.worlds[currentWorldId].locked && WorldConfiguration.worlds[currentWorldId].missions.Count > 0);

		if (!PlayerData.TutorialWelcome){
			interfaces.ShowTutorial(GameManager.TutorialType.WELCOME);
		} 
	}
	
	// Update is called once per frame
	void Update () {
		// The Android back key acts like the back button, but only when no popup is in front and
		// no tutorial is running.
		if ((Application.platform == RuntimePlatform.Android) && (UIManager.Instance.FrontPopup == null) && !interfaces.IsTutorialActive())
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackRelease(transform.FindChild("backBtn").gameObject.GetComponent<UIButton>());
			}
		}

		// A swipe changes the scroller's current item without an arrow press; while the doors are
		// closed the page follows it, hides the old world and refills the new one.
		if ((doorsState == DoorsState.Close) && (worldScroller.currentId != currentWorldId)) {
			worlds[currentWorldId].SetActive(false);
			currentWorldId = worldScroller.currentId;
			FillWorld(currentWorldId);
			arrowRightBtn.gameObject.SetActive(currentWorldId < WorldConfiguration.worlds.Length-1);
			arrowLeftBtn.gameObject.SetActive(currentWorldId > 0);
			worldPageTitle.OnArrow();
			tapToEnterBtn.gameObject.SetActive(!WorldConfiguration.worlds[currentWorldId].locked);
			tapToEnterTitle.SetActive(!WorldConfiguration.worlds[currentWorldId].locked && WorldConfiguration.worlds[currentWorldId].missions.Count > 0);
		}

		// The door states move on only when the door clip's normalizedTime reaches 1, that is,
		// when the clip has finished playing.
		if (doorsState == DoorsState.Opening) {
			if (doorAnim["WorldsPageOpenDoorsAnim"].normalizedTime >= 1) {
				doorsState = DoorsState.Open;
				lockInputBtn.gameObject.SetActive(false);
				ShowMissionUnlocked();
			}
		} else if (doorsState == DoorsState.Closing) {
			if (doorAnim["WorldsPageCloseDoorsAnim"].normalizedTime >= 1) {
				// Closing done: hides the world content again, gives input back to the scroller
				// and restores the tap-to-enter prompt if the world is unlocked.
				worldPageTitle.PlayExitWorldAnim();
				doorsState = DoorsState.Close;
				worldBg.SetActive(false);
				worlds[currentWorldId].SetActive(false);
				worldScroller.InputEnabled = true;
				tapToEnterBtn.gameObject.SetActive(!WorldConfiguration.worlds[currentWorldId].locked);
				if (!WorldConfiguration.worlds[currentWorldId].locked) {
					tapToEnterTitle.SetActive(true);
					tapToEnterTitle.animation[tapToEnterTitle.animation.clip.name].normalizedTime = 0;
					tapToEnterTitle.animation.Play(tapToEnterTitle.animation.clip.name);
				}
				lockInputBtn.gameObject.SetActive(false);
			}
		}

		// The recharge countdown shows only while PlayerData.LifeRechargeTime is positive and is
		// rebuilt as text every frame.
		lifeTimeTextField.gameObject.SetActive(PlayerData.LifeRechargeTime > 0);
		if(PlayerData.LifeRechargeTime > 0)           
			lifeTimeTextField.text = Core.StringUtils.MillisecondsToTime(PlayerData.LifeRechargeTime, false);

		// Once the unlock time passes with the doors open, the timer is cleared to -1 and the
		// current world's missions are set up again so their date locks are refreshed.
		if ((doorsState == DoorsState.Open) && (timeToUpdateMissionLockedForData >= 0) && (TimeManager.GetTime > timeToUpdateMissionLockedForData))
		{
			timeToUpdateMissionLockedForData = -1;
			for (int i = 0; i < missionsLockedForDate.Count; i++)
			{
				uiWorld uiworld = currentWorld.GetComponent<uiWorld>();
				uiworld.worldsPageController = this;
				uiworld.interfaces = interfaces;
				uiworld.SetupWorld(currentWorldId);
			}
		}
	}

	/// <summary>
	/// Activates only the world at currentWorldId, sets up its mission icons, tints the background
	/// with the world's colour and arms the date-lock timer. Every call passes currentWorldId as
	/// worldId.
	/// </summary>
	void FillWorld(int worldId) {
		for (int i = 0; i < worlds.Count; i++)
		{
			worlds[i].SetActive(i == currentWorldId);
		}
		currentWorld = worlds[currentWorldId];
		uiWorld uiworld = currentWorld.GetComponent<uiWorld>();
		uiworld.worldsPageController = this;
		uiworld.interfaces = interfaces;
		uiworld.SetupWorld(worldId);
		worldBg.GetComponent<SpriteRenderer>().color = uiworld.bgColor;

		WorldConfiguration.World world = WorldConfiguration.Worlds[worldId];
		timeToUpdateMissionLockedForData = -1;
		missionsLockedForDate = new List<int>();
		for (int i = 0; i < world.missions.Count; i++)
		{
			if (WorldConfiguration.Instance.IsMissionLockedForDate(worldId, i))
			{
				missionsLockedForDate.Add(i);
			}
		}

		if (missionsLockedForDate.Count > 0) {
			// Example: if the lock date is 90 seconds away and game time is 500, the timer is set
			// to 590; a date already past gives a time below now, so Update acts on the next frame
			// the doors are open.
			System.TimeSpan differenceInTime = WorldConfiguration.MissionLockDateTime - System.DateTime.Now;
			timeToUpdateMissionLockedForData = TimeManager.GetTime + (float)differenceInTime.TotalSeconds;
		}
	}

	void ShowMissionUnlocked() {
		uiWorld uiworld = currentWorld.GetComponent<uiWorld>();
		uiworld.ShowMissionUnlocked();
	}

	/// <summary>
	/// Centres the label and the score as one block on x = 2.84, using rough character widths of
	/// 0.2 for the label and 0.22 for the score. Example: "Score:" (6 chars) and "1234" (4) give
	/// (1.2 + 0.88) * 0.5 = 1.04, so the label moves to 1.8 and the score to 1.8 + 1.2 = 3.0.
	/// </summary>
	private void AdaptScoreLabelsOnScreen() {
		float border = 2.84f;
		float posX = border - ((scoreLabelTextField.text.Length * 0.2f + scoreTextField.text.Length * 0.22f) * 0.5f );
		// Adding (target − x) along right sets x to the target while keeping y and z.
		scoreLabelTextField.transform.localPosition += Vector3.right * (posX - scoreLabelTextField.transform.localPosition.x);
		scoreTextField.transform.localPosition += Vector3.right * (posX + scoreLabelTextField.text.Length * 0.2f - scoreTextField.transform.localPosition.x);
	}

	/// <summary>
	/// Centres the star icon (0.6 wide), the won count (0.2 per char) and the "/total" text (0.16
	/// per char) on x = -3.62, with small gaps. Example: "12" and "/30" give a width of 1.63, left
	/// edge -4.435, icon at -4.135, count at -3.385, total at -3.345.
	/// </summary>
	private void AdaptStarsInfo() {
		float border = -3.62f;
		float starIcoLength = 0.6f;
		float starsTextFieldLenght = 0.2f * starsTextField.text.Length;
		float starsTotTextFieldLenght = 0.16f * starsTotTextField.text.Length;
		float widthContainerWithBorder = border - ( (starIcoLength + starsTextFieldLenght + starsTotTextFieldLenght + 0.15f) * 0.5f );
		starIco.transform.localPosition += Vector3.right * ( widthContainerWithBorder + (starIcoLength * 0.5f) - starIco.transform.localPosition.x);
		starsTextField.transform.localPosition += Vector3.right * (widthContainerWithBorder + starIcoLength + starsTextFieldLenght + 0.05f - starsTextField.transform.localPosition.x);
		starsTotTextField.transform.localPosition += Vector3.right * (widthContainerWithBorder + starIcoLength + starsTextFieldLenght + 0.1f - starsTotTextField.transform.localPosition.x);
	}

	/// <summary>
	/// Same centring on x = -1.6 for the coin icon and count. Example: "250" gives a width of 1.25,
	/// left edge -2.225, icon at -1.925, text at -1.575.
	/// </summary>
	private void AdaptCoinsInfo() {
		float border = -1.6f;
		float coinIcoLength = 0.6f;
		float coinsTextFieldLenght = 0.2f * coinsTextField.text.Length;
		float widthContainerWithBorder = border - ( (coinIcoLength + coinsTextFieldLenght + 0.05f) * 0.5f );
		coinIco.transform.localPosition += Vector3.right * (widthContainerWithBorder + (coinIcoLength*0.5f) - coinIco.transform.localPosition.x);
		coinsTextField.transform.localPosition += Vector3.right * (widthContainerWithBorder + coinIcoLength + 0.05f  - coinsTextField.transform.localPosition.x);

	}

	void FillNavBar() {
		coinsTextField.text = PlayerData.Coins.ToString();
		AdaptCoinsInfo();
		lifesTextField.text = PlayerData.Lifes.ToString();
		// Lives above PlayerData.MAX_LIFES use a separate colour.
		lifesTextField.color = (PlayerData.Lifes > PlayerData.MAX_LIFES) ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
		scoreTextField.text = PlayerData.Score.ToString();
		AdaptScoreLabelsOnScreen();
		starsTextField.text  = WorldConfiguration.Instance.TotalStarsWon.ToString();
		starsTotTextField.text = "/" + WorldConfiguration.Instance.TotalStars.ToString();
		AdaptStarsInfo();
	}

	void OnLifeRechargedByTime()
	{
		lifesTextField.text = PlayerData.Lifes.ToString();
		lifesTextField.color = (PlayerData.Lifes > PlayerData.MAX_LIFES) ? interfaces.lifesOverMaxTxtColor : interfaces.lifesTxtColor;
		// Rewinds the lives icon clip so each recharge replays it from the start.
		lifesIcoAnim[lifesIcoAnim.clip.name].normalizedTime = 0;
        lifesIcoAnim.Play();
        AudioManager.Instance.PlaySound("Tump");
	}

	void StartCoinSpentFx()
	{
		GameObject coinFx = GameObject.Instantiate(coinSpentFxPrefab, coinIco.transform.position, Quaternion.identity) as GameObject;
		coinFx.transform.parent = coinIco.transform;
		// Parented to the coin icon so it follows it, then moved 0.1 units back along local z; the
		// instance is destroyed after 2 seconds.
		coinFx.transform.localPosition -= Vector3.forward*0.1f;
		coinFx.GetComponent<ParticleSystem>().Play();
		Destroy(coinFx, 2.0f);
	}
	
	public void OnMinigameConfirmed()
	{
			coinIcoAnim.Play();
            AudioManager.Instance.PlaySound("Bonus");
			coinsTextField.text = PlayerData.Coins.ToString();
			AdaptCoinsInfo();
			StartCoinSpentFx();
	}

	/// <summary>
	/// Called by uiMissionIco. No lives opens the no-lives popup. Minigame missions need at least 5
	/// coins to open the confirm popup; any other mission records the world and mission as current,
	/// saves, and starts.
	/// </summary>
	public void OnMissionRelease(int worldId, int missionId, UIButton button) {
		AudioManager.Instance.PlaySound("Click");
		if (PlayerData.Lifes <= 0)
		{
			interfaces.ShowNoLivesLeftPopup();
		}
		else
		{
			WorldConfiguration.Mission mission = WorldConfiguration.worlds[worldId].missions[missionId];
			if (mission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
			{
				if (PlayerData.Coins >= 5)
				{
					interfaces.ShowMinigameConfirmPopup(worldId, missionId);
				}
				else
				{
					interfaces.ShowNotEnoughCoinsPopup();
				}
			}
			else
			{
			
				WorldConfiguration.CurrentWorldId = worldId;
				WorldConfiguration.CurrentMissionId = missionId;
				PlayerData.SaveWorldsPlayerPrefs(LoginManager.instance.PlayerId);
				interfaces.StartMission();
			}
		}
	}

	void OnBackRelease(UIButton button) {
		AudioManager.Instance.PlaySound("Click");
		// Back leaves the page only with the doors closed and closes them when open; during the
		// opening and closing animations it does nothing.
		if (doorsState == DoorsState.Close) {
			interfaces.State = GameInterface.StartPage;
		} else if (doorsState == DoorsState.Open) {
			PlayExitWorldAnim();
		}
	}

	void OnOptionsRelease(UIButton button) {
		interfaces.ShowSettingsPopupWithPause();
		AudioManager.Instance.PlaySoundDuringPause("Click");
	}

	void OnInventoryRelease(UIButton button) {
		AudioManager.Instance.PlaySound("Click");
		interfaces.GoToShop(ShopPageController.PageType.INVENTORY);
	}
	
	void OnShopRelease(UIButton button) {
		AudioManager.Instance.PlaySound("Click");
		interfaces.GoToShop(ShopPageController.PageType.SHOP);
	}

	void OnTapToEnter(UIButton button) {
		if (WorldConfiguration.Worlds[currentWorldId].missions.Count > 0)
		{
			// A release more than 50 × screenScaleX from the press point counts as a swipe and is
			// ignored; for example, at scale 2 the pointer may move up to 100 units.
			if ( (tapToEnterStartInputPos - button.PressedPos).magnitude > 50f * GameInterface.screenScaleX )
				return ;
			if (doorsState == DoorsState.Close) {
				PlayEnterWorldAnim();
			}
		}
	}

	void OnTapToEnterPressed(UIButton button) {
		tapToEnterStartInputPos = button.PressedPos;
	}

	void OnTapToEnterReleaseOutside(UIButton button) {
	}

	void OnDoorsTap(UIButton button) {
		if (doorsState == DoorsState.Open) {
			PlayExitWorldAnim();
		}
	}

	/// <summary>
	/// Arrow moves are allowed only with the doors closed. FillWorld sets up the new world and its
	/// content is then hidden again until the doors open, while the scroller animates to it.
	/// </summary>
	void OnArrowLeft(UIButton button) {
		if (doorsState != DoorsState.Close)
			return;
		currentWorldId--;
		if (currentWorldId >= 0) {
			FillWorld(currentWorldId);
			worlds[currentWorldId].SetActive(false);
			worldScroller.MoveTo(currentWorldId);
			worldPageTitle.OnArrow();
			AudioManager.Instance.PlaySound("SlidingDoorOpen");
			tapToEnterBtn.gameObject.SetActive(false);
			tapToEnterTitle.SetActive(!WorldConfiguration.worlds[currentWorldId].locked && WorldConfiguration.worlds[currentWorldId].missions.Count > 0);
            AudioManager.Instance.PlaySound("Click");
		}
		arrowRightBtn.gameObject.SetActive(currentWorldId < WorldConfiguration.worlds.Length-1);
		arrowLeftBtn.gameObject.SetActive(currentWorldId > 0);
	}
	
	void OnArrowRight(UIButton button) {
		if (doorsState != DoorsState.Close)
			return;
		currentWorldId++;
		// The upper bound is WorldConfiguration.worlds.Length, the same count the right arrow's
		// visibility is based on.
		if (currentWorldId < WorldConfiguration.worlds.Length) {
			FillWorld(currentWorldId);
			worlds[currentWorldId].SetActive(false);
			worldScroller.MoveTo(currentWorldId);
			worldPageTitle.OnArrow();
			AudioManager.Instance.PlaySound("SlidingDoorOpen");
			tapToEnterBtn.gameObject.SetActive(false);
			tapToEnterTitle.SetActive(!WorldConfiguration.worlds[currentWorldId].locked && WorldConfiguration.worlds[currentWorldId].missions.Count > 0);
            AudioManager.Instance.PlaySound("Click");
		}
		arrowRightBtn.gameObject.SetActive(currentWorldId < WorldConfiguration.worlds.Length-1);
		arrowLeftBtn.gameObject.SetActive(currentWorldId > 0);
	}
	
	void PlayEnterAnim() {
		tapToEnterBtn.gameObject.SetActive(true);
		worldPageTitle.PlayEnterAnim();
	}

	/// <summary>
	/// Starts opening the doors of the current world. The Animation is taken from the world's
	/// parent; without one, the buttons are put back and the state stays Close. Otherwise the world
	/// and background are shown, scroller input is turned off and the scroll speed is raised to 10
	/// while the doors open.
	/// </summary>
	void PlayEnterWorldAnim() {
		lockInputBtn.gameObject.SetActive(true);
		tapToEnterBtn.gameObject.SetActive(false);
		worldPageTitle.PlayEnterWorldAnim();
		doorAnim = worlds[currentWorldId].transform.parent.gameObject.GetComponent<Animation>();
		if (doorAnim != null) {
			doorAnim.Play("WorldsPageOpenDoorsAnim");
			doorsState = DoorsState.Opening;
			worldBg.SetActive(true);
			worlds[currentWorldId].SetActive(true);
			worldScroller.InputEnabled = false;
			worldScroller.MoveTo(currentWorldId);
			tapToEnterTitle.SetActive(false);

			worldScroller.scrollSpeedCoeff = 10.0f;
		} else {
			lockInputBtn.gameObject.SetActive(false);
			tapToEnterBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Starts closing the doors using the Animation on the scroller's current item holder; Update
	/// finishes the change to Close when the clip ends.
	/// </summary>
	void PlayExitWorldAnim() {
		lockInputBtn.gameObject.SetActive(true);
		tapToEnterBtn.gameObject.SetActive(false);
		doorAnim = worldScroller.GetCurrentItem().holder.gameObject.GetComponent<Animation>();
		if (doorAnim != null) {
			doorAnim.Play("WorldsPageCloseDoorsAnim");
			doorsState = DoorsState.Closing;
			worldScroller.scrollSpeedCoeff = worldScrollerSpeedCoeff;
		}
	}

	/// <summary>
	/// Opens the current world at once: it starts the enter sequence and then sets the open clip to
	/// its end, so the next Update sees normalizedTime 1 and moves to Open.
	/// </summary>
	void DoorsOpened() {
		PlayEnterWorldAnim();
		worldPageTitle.RemoveCoomingSoon();
		doorAnim = worldScroller.GetCurrentItem().holder.gameObject.GetComponent<Animation>();
		if (doorAnim != null) {
			doorAnim["WorldsPageOpenDoorsAnim"].normalizedTime = 1;
		}
	}
}
