/*
 * Mirrors the game state onto the in-game HUD: hearts and shields, combo, score, mission timer,
 * enemy and breakable counters, the boss bar, the launch-minigame widgets and two circular
 * countdown timers. Awake finds the interface and game manager and, in boss missions, builds the
 * boss energy bar. Start then decides which widgets each mission type shows, and caches the
 * camera's Health and shuriken components that the per-frame code relies on. Update polls that
 * state every frame, while gameplay code pushes counters, score and minigame events through the
 * public methods. The special-weapon flow shares its active weapon with GameManager.SpecialWeapon,
 * which the button handler sets and the timer clears.
 */
using UnityEngine;
using static Inventory;

public class HudPageController : MonoBehaviour
{
	public UIButton pauseBtn;
	
	public Animation cinemaBarsAnim;
	public Animation heartsShieldsAnim;
	
	public System.Collections.Generic.List<GameObject> hearts;
	public Sprite heartOn;
	public Sprite heartOff;
	public GameObject FxEnergyGainPrefab;
	public GameObject FxEnergyLossPrefab;
	/// <summary>
	/// One lazily created gain and loss effect per heart index. Start fills both lists with nulls
	/// sized to hearts.Count, so the first hit on a heart instantiates its effect and later hits
	/// replay the same one.
	/// </summary>
	System.Collections.Generic.List<GameObject> heartsOnFx;
	System.Collections.Generic.List<GameObject> heartsOffFx;
	
	public GameObject shieldsGo;
	public System.Collections.Generic.List<GameObject> shields;
	public GameObject FxShieldsLostPrefab;
	/// <summary>
	/// Three slots, one per shield, filled lazily by OnHeartOff and indexed by the post-decrement
	/// shieldsActive value (2, then 1, then 0).
	/// </summary>
	System.Collections.Generic.List<GameObject> shieldsBrokenFx;
	
	public GameObject comboGo;
	public Animation comboAnimation;
	public UITextField comboValueTextField;

	public GameObject BossEnergyBarPrefab;
	
	public GameObject scoreGo;
	public UITextField scoreTextField;
	public UITextField labelScoreTextField;
	public GameObject timeGo;
	public UITextField timeValue;
	
	public GameObject minigameLaunchBarGo;
	public UINineSlice minigameLaunchBarNineSlice;
	public GameObject minigameErrorsGo;
	public Animation minigameErrorsAnim;
	public System.Collections.Generic.List<GameObject> minigameBalls;
	public System.Collections.Generic.List<GameObject> minigameErrors;
	public GameObject minigameErrorBonusFxPrefab;
	public GameObject minigamePrizeReachedFxPrefab;

	
	GameInterface interfaces;
	
	public GameObject specialWeaponGo;
	public GameObject enemiesCounterGo;
	public GameObject breakablesCounterGo;
	public GameObject enemiesCounterBannerGo;
	public GameObject breakablesCounterBannerGo;
	
	/// <summary>
	/// Latches once the counter first exceeds 9, so the 0.2 rightward shift for two-digit values is
	/// applied only once and never undone.
	/// </summary>
	bool enemiesCounterDoubleChars;
	bool breakablesCounterDoubleChars;
	
	Health playerHealth;
	
	ShurikenInputController shurikenInputController;
	ShurikenLauncher shurikenLauncher;
	
	/// <summary>
	/// Number of hearts currently drawn lit. UpdateLifes moves it one step at a time toward
	/// playerHealth.Lifes.
	/// </summary>
	int lifes;
	/// <summary>
	/// Set to 3 when the shield scroll activates and back to 0 when its timer runs out or the last
	/// shield breaks.
	/// </summary>
	int shieldsActive;//~ first shield rappresent the energy, and the extra shiields are the remaining 0,1,2
	bool lifesOn;
	bool weaponsOn;

	GameManager gameManager;
	ComboManager comboManager;
	int comboValue;

	bool isBossLevel;
	GameObject BossEnergyBar;
	GameObject[] BossHealths;
	GameObject BossStaminaBar;
	Health BossHealth;
	/// <summary>
	/// Starts at 4 to match the four health icons, and is compared each frame against 4 minus the
	/// boss death count.
	/// </summary>
	int BossLifes;
	Animation BossBarAnim;
	ParticleSystem BossHealthLoss;
	ParticleSystem BossStaminaLoss;
	/// <summary>
	/// Keeps the stamina-loss particles from being restarted every frame while the bar is still
	/// shrinking.
	/// </summary>
	bool BossStaminaLossPlaying;

	UITextField enemiesCounterTextField;
	UITextField breakablesCounterTextField;
	UITextField enemiesCounterTotalTextField;
	UITextField breakablesCounterTotalTextField;
	
	/// <summary>
	/// Each path must exist under this object, or FindChild returns null and the text assignment
	/// throws.
	/// </summary>
	void LocalizeTexts()
	{
		transform.FindChild("Score/scoreLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("score");
		transform.FindChild("time/timeLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("time");
		
	}
	
	void Awake()
	{	
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();

		isBossLevel = false;
		// Only boss missions get the bar. It is built in Awake, so InitBossEnergyBar has cached
		// its parts before any Update call reads them.
		if(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS)
		{
			isBossLevel = true;
			BossHealth = null;
			BossLifes = 4;
			BossEnergyBar = Instantiate(BossEnergyBarPrefab, new Vector3(0,0,-1), Quaternion.identity) as GameObject;
			// Scale and local position are set after parenting, so the bar sits at (0, 6, -1)
			// relative to the HUD at unit scale, whatever the HUD's own transform is.
			BossEnergyBar.transform.parent = transform;
			BossEnergyBar.transform.localScale = Vector3.one;
			BossEnergyBar.transform.localPosition = new Vector3(0, 6, -1);
			InitBossEnergyBar();
		}
		
		shieldsActive = 0;//~ the first energy save is not a shield
	}

	void Start ()
	{	
		LocalizeTexts();
		var mission = WorldConfiguration.CurrentMission;
		
		enemiesCounterGo.SetActive(false);
		breakablesCounterGo.SetActive(false);
		enemiesCounterBannerGo.SetActive(false);
		breakablesCounterBannerGo.SetActive(false);
		
		breakablesCounterTextField = null;
		enemiesCounterTextField = null;
		
		// The counters are placed either in the banner-row variant or in the regular variant,
		// depending on whether an upper-centre ad banner is showing. The update methods return
		// early while the fields are null, that is, outside DEFAULT missions.
		if(mission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT)
		{
			bool isBannerUpperCenterActive = false;
			// A missing ads manager counts as no banner, so the regular counter variant is used.
			if(AdsManager.Instance != null && AdsManager.Instance.IsBannerUpperCenterActive())
				isBannerUpperCenterActive = true;
				
			if(isBannerUpperCenterActive)
			{
				enemiesCounterBannerGo.SetActive(true);
				breakablesCounterBannerGo.SetActive(true);
				enemiesCounterTextField = enemiesCounterBannerGo.transform.FindChild("Amount").gameObject.GetComponent<UITextField>();
				breakablesCounterTextField = breakablesCounterBannerGo.transform.FindChild("Amount").gameObject.GetComponent<UITextField>();
				enemiesCounterTotalTextField = enemiesCounterBannerGo.transform.FindChild("Total").gameObject.GetComponent<UITextField>();
				// The total is shown as a separate field prefixed with a slash, so enemiesCount 12
				// gives "/12" next to the live amount.
				enemiesCounterTotalTextField.text = "/" + WorldConfiguration.CurrentMission.enemiesCount.ToString();
				breakablesCounterTotalTextField = breakablesCounterBannerGo.transform.FindChild("Total").gameObject.GetComponent<UITextField>();
				breakablesCounterTotalTextField.text = "/" + WorldConfiguration.CurrentMission.breakablesCount.ToString();
			}
			else
			{
				enemiesCounterGo.SetActive(true);
				breakablesCounterGo.SetActive(true);
				
				enemiesCounterTextField = enemiesCounterGo.transform.FindChild("Amount").gameObject.GetComponent<UITextField>();
				breakablesCounterTextField = breakablesCounterGo.transform.FindChild("Amount").gameObject.GetComponent<UITextField>();
				
				enemiesCounterTotalTextField = enemiesCounterGo.transform.FindChild("Total").gameObject.GetComponent<UITextField>();
				enemiesCounterTotalTextField.gameObject.GetComponent<UITextField>().text = "/" + WorldConfiguration.CurrentMission.enemiesCount.ToString();
				
				breakablesCounterTotalTextField = breakablesCounterGo.transform.FindChild("Total").gameObject.GetComponent<UITextField>();
				breakablesCounterTotalTextField.gameObject.GetComponent<UITextField>().text = "/" + WorldConfiguration.CurrentMission.breakablesCount.ToString();
			}
		}
		
		// Starts blank with the same single-space value UpdateCombo writes for combos of 1 or
		// less.
		comboValueTextField.text = " ";

	
		
		int heartsCount=hearts.Count;
		heartsOnFx = new System.Collections.Generic.List<GameObject>();
		heartsOffFx = new System.Collections.Generic.List<GameObject>();
		// All hearts start lit and lifes equals the heart count. On the first Update, UpdateLifes
		// turns off the extras: with 5 hearts and 3 player lives it calls OnHeartOff(4), then
		// OnHeartOff(3).
		for(int i=0; i<heartsCount; i++)
		{
			hearts[i].GetComponent<SpriteRenderer>().sprite = heartOn;
			heartsOnFx.Add(null);
			heartsOffFx.Add(null);
		}
		lifes = heartsCount;


		shieldsGo.SetActive(false);
		shieldsBrokenFx=new System.Collections.Generic.List<GameObject>();
		// Three null slots, indexes 0 to 2, one per shield.
		for(int i=1; i<4; i++)
			shieldsBrokenFx.Add(null);
		

			

		// Only the breakables and windows bonus missions show the elapsed-time field, which Update
		// refreshes while it is active.
		if(mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS)
		{
			timeGo.SetActive(true);
			timeValue.text = Core.StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
		}
		else
		{
			timeGo.SetActive(false);
		}
		
		weaponsOn =  mission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS;
		// Hearts are only tracked in DEFAULT and BONUS_BOSS missions. When this is false, Update
		// skips UpdateLifes as well.
		lifesOn = mission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS;
		
		scoreGo.SetActive(mission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT || mission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS || mission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH);
		// The combo widget follows score visibility, and UpdateCombo does nothing while it is
		// hidden.
		comboGo.SetActive(scoreGo.activeSelf);
		
		if(!lifesOn)
			HideHearts();
		

		// Player Health and the shuriken input and launcher components all live on the main
		// camera. UpdateLifes and the special-weapon code use these cached references.
		GameObject mainCamera=GameObject.FindGameObjectWithTag("MainCamera");
		playerHealth = mainCamera.GetComponent<Health>();
		shurikenInputController=mainCamera.GetComponent<ShurikenInputController>();
		shurikenLauncher=mainCamera.GetComponent<ShurikenLauncher>();
		comboManager=LevelRoot.Instance.transform.gameObject.GetComponent<ComboManager>();
		// Resetting to 0 before UpdateCombo means only a non-zero combo already held by the
		// manager changes the text.
		comboValue=0;
		UpdateCombo();
		
		UpdateScore();
		
		InitSpecialWeapon();
		InitSlowTime();

		minigameLaunchBarGo.SetActive(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH);
		
		// In the launch minigame the five prize boxes, UI_MGBox1S to UI_MGBox5S, start at 0.7
		// scale and 85% opacity. ShowMinigamePrizeReached restores each one. The nine-slice bar is
		// disabled until UpdateMinigameLaunchBar raises it above its minimum.
		if(minigameLaunchBarGo.activeSelf)
		{
			minigameLaunchBarNineSlice.enabled = false;
			for(int i=1;i<6;++i)
			{
				GameObject go = minigameLaunchBarGo.transform.FindChild("UI_MGBox"+i+"S").gameObject;
				go.transform.localScale = Vector3.one*0.7F;
				go.GetComponentInChildren<SpriteRenderer>().color = new Color(1.0F,1.0F,1.0F,0.85F);
			}
		}

		
		minigameErrorsGo.SetActive(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH);
		
		// The three error stamps start hidden; ShowMinigameError reveals them by index.
		if(minigameErrorsGo.activeInHierarchy)
		{
			for(int i=0;i<3;++i)
			{
				minigameErrors[i].SetActive(false);
			}
		}

		// *** REMOVE HUD COMPONENTS **** //
		
		// *** cinema bar animation is always present and is the last to be invoked since is in charge to restore hud components if needed ***
		if(WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.BONUS_BOSS)
			cinemaBarsAnim.gameObject.SetActive(false);
	}

	/// <summary>
	/// idx is 1-based to match the box names. An index with no matching child does nothing. The
	/// effect is parented to the box, nudged 0.1 along z and destroyed after 4 seconds.
	/// </summary>
	public void ShowMinigamePrizeReached(int idx)
	{
		Transform t = minigameLaunchBarGo.transform.FindChild("UI_MGBox"+idx+"S");
		if(t != null)
		{
			AudioManager.Instance.PlaySound("Combox2");
			t.gameObject.GetComponentInChildren<Animation>().Play();
			t.localScale = Vector3.one;
			t.gameObject.GetComponentInChildren<SpriteRenderer>().color = new Color(1.0F,1.0F,1.0F,1.0F);


			GameObject prefab = Instantiate(minigamePrizeReachedFxPrefab, t.position, Quaternion.identity) as GameObject;
			prefab.transform.parent = t;
			prefab.transform.localPosition+= Vector3.forward*0.1F;
			prefab.GetComponent<ParticleSystem>().Play();
			Destroy(prefab, 4);
		}
	}

	/// <summary>
	/// Maps a fill fraction onto a height between 0.16 and 4.5. For example, 0.5 gives 0.16 + 4.34
	/// × 0.5 = 2.33. A value of 0 yields exactly MIN, which disables the slice so an empty bar is
	/// not drawn. The value is not clamped, so anything above 1 exceeds MAX.
	/// </summary>
	public void UpdateMinigameLaunchBar(float value)
	{
		float MIN = 0.16f;
		float MAX = 4.5f;
		minigameLaunchBarNineSlice.height = MIN+(MAX-MIN)*value;
		minigameLaunchBarNineSlice.enabled = (minigameLaunchBarNineSlice.height>MIN);
	}

	/// <summary>
	/// errorId indexes minigameErrors, which Start treats as indexes 0 to 2. Rewinding to time 0
	/// and sampling before Play makes the stamp restart from its first frame even if it was already
	/// showing.
	/// </summary>
	public void ShowMinigameError(int errorId)
	{
		minigameErrors[errorId].SetActive(true);

		Animation anim = minigameErrors[errorId].GetComponent<Animation>();
		anim["stampAnimation"].normalizedTime = 0;
		anim.Sample();
		anim.Play("stampAnimation");
	}

	/// <summary>
	/// The effect is created without a parent, so its localPosition is its world position. It is
	/// pulled 0.04 toward the camera along z and destroyed after 4 seconds.
	/// </summary>
	public void RemoveMinigameError(int errorId)
	{
		minigameErrors[errorId].SetActive(false);

		GameObject prefab = Instantiate(minigameErrorBonusFxPrefab, minigameErrors[errorId].transform.position, Quaternion.identity) as GameObject;
		prefab.transform.localPosition-= Vector3.forward*0.04F;
		prefab.GetComponent<ParticleSystem>().Play();
		Destroy(prefab, 4);
	}
	
	// circular timer
	private enum CircularProgressBarStatus
	{
		NONE = 0,
		LEFT = 1,
		RIGHT = 2
	}

	GameObject specialWeaponAmountGo;
	UITextField specialWeaponCounterTxt;
	GameObject specialWeaponIco;
	GameObject specialWeaponCircProgressLeft;
	GameObject specialWeaponCircProgressRight;
	GameObject specialWeaponCircProgressBgRight;
	UIButton specialWeaponBtn;
	string specialWeaponSndLoopId;
	CircularProgressBarStatus circularProgressBarStatus;
	/// <summary>
	/// -1 marks the timer as idle. UpdateSpecialWeapon only runs while this is positive.
	/// </summary>
	float circularProgressBarStartTime;
	float circularProgressBarDuration;

	public GameObject slowTimeGo;
	GameObject slowTimeCircProgressLeft;
	GameObject slowTimeCircProgressRight;
	GameObject slowTimeCircProgressBgRight;
	CircularProgressBarStatus slowTimeCircularProgressBarStatus;
	float slowTimecircularProgressBarStartTime;
	float slowTimecircularProgressBarDuration;

	/// <summary>
	/// Bonus breakables, bonus windows and launch missions hide the weapon slot and return before
	/// any child references are cached. Only the other mission types get a usable button.
	/// </summary>
	void InitSpecialWeapon()
	{
		circularProgressBarStatus = CircularProgressBarStatus.NONE;
		circularProgressBarStartTime = -1;
		if(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES || 
			WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS ||
			WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
		{
			specialWeaponGo.SetActive(false);
			return;
		}
		
		specialWeaponGo.SetActive(true);
		specialWeaponAmountGo = specialWeaponGo.transform.FindChild("AmountGo").gameObject;
		specialWeaponCounterTxt=specialWeaponAmountGo.transform.FindChild("Amount").GetComponent<UITextField>();
		specialWeaponIco=specialWeaponGo.transform.FindChild("UI_IGSpecWepIcon").gameObject;
		specialWeaponCircProgressLeft = specialWeaponGo.transform.FindChild("UI_IGSpecWepTimerLeftBG").gameObject;
		specialWeaponCircProgressRight = specialWeaponGo.transform.FindChild("UI_IGSpecWepTimerRightBG").gameObject;
		specialWeaponCircProgressBgRight = specialWeaponGo.transform.FindChild("UI_IGSpecWepBGRight").gameObject;
		specialWeaponBtn = specialWeaponGo.transform.FindChild("btn").GetComponent<UIButton>();
		
		specialWeaponSndLoopId=string.Empty;
		
		// With nothing equipped, the slot still shows its amount, reading "0", with no icon and a
		// disabled button.
		if(gameManager.SpecialWeaponEquipped != null)
		{
			specialWeaponAmountGo.SetActive(true);
			specialWeaponCounterTxt.text = gameManager.SpecialWeaponEquipped.quantity.ToString();
			specialWeaponIco.GetComponent<SpriteRenderer>().sprite = gameManager.SpecialWeaponEquipped.icoSprite;
			specialWeaponBtn.State=UIButton.StateType.Normal;
		}
		else
		{
			specialWeaponAmountGo.SetActive(true);
			specialWeaponCounterTxt.text = "0";
			specialWeaponIco.SetActive(false);
			specialWeaponBtn.State=UIButton.StateType.Disabled;
		}

		specialWeaponCircProgressLeft.SetActive (false);
		specialWeaponCircProgressRight.SetActive (false);
	}
	
	/// <summary>
	/// Resets both half-discs to their start rotations and moves the right background back to its
	/// starting depth. The button stays disabled until UpdateSpecialWeapon finishes the countdown,
	/// so the weapon cannot be triggered again mid-effect.
	/// </summary>
	void StartSpecialWeaponCounter(float duration)
	{
		specialWeaponIco.SetActive (false);
		circularProgressBarStartTime = TimeManager.GetTime;
		circularProgressBarDuration = duration;
		circularProgressBarStatus = CircularProgressBarStatus.RIGHT;
		specialWeaponCircProgressLeft.SetActive (true);
		specialWeaponCircProgressRight.SetActive (true);
		
		specialWeaponCircProgressLeft.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));
		specialWeaponCircProgressRight.transform.rotation = Quaternion.identity;
		specialWeaponCircProgressBgRight.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));
		specialWeaponCircProgressBgRight.transform.localPosition = new Vector3(specialWeaponCircProgressBgRight.transform.localPosition.x, specialWeaponCircProgressBgRight.transform.localPosition.y, 0.407422f);
		specialWeaponBtn.State=UIButton.StateType.Disabled;
	}


	/// <summary>
	/// t is the elapsed fraction of the duration. Over the first half, the right half-disc turns
	/// from 0 to -180 degrees around z. Over the second half, the left one turns from 0 to 180. For
	/// example, with a 10 s duration, 2.5 s in gives t = 0.25 and a right rotation of -90, and 7.5
	/// s in gives t = 0.75 and a left rotation of 90. Once t passes 1, the weapon's effects are
	/// undone and the slot is reset.
	/// </summary>
	void UpdateSpecialWeapon()
	{
		if(circularProgressBarStartTime > 0)
		{
			float t = (TimeManager.GetTime - circularProgressBarStartTime) / circularProgressBarDuration;
			
			if(circularProgressBarStatus == CircularProgressBarStatus.RIGHT)
			{
				if(t <= 0.5f)
				{
					specialWeaponCircProgressRight.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180 * t * 2.0f));
				}
				else
				{
					specialWeaponCircProgressRight.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180));
					specialWeaponCircProgressRight.SetActive(false);
					specialWeaponCircProgressBgRight.transform.localPosition = new Vector3(specialWeaponCircProgressBgRight.transform.localPosition.x, specialWeaponCircProgressBgRight.transform.localPosition.y, 0.243199992f);
					circularProgressBarStatus = CircularProgressBarStatus.LEFT;
				}
			}
			
			// This is a separate if, not an else, so on the frame the right half finishes the left
			// half starts updating immediately.
			if(circularProgressBarStatus == CircularProgressBarStatus.LEFT)
			{
				if(t <= 1.0f)
				{
					specialWeaponCircProgressLeft.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 360 * (t - 0.5f)));
				}
				else
				{
					specialWeaponCircProgressLeft.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 180));
					specialWeaponCircProgressLeft.SetActive(false);
					specialWeaponCircProgressBgRight.transform.localPosition = new Vector3(specialWeaponCircProgressBgRight.transform.localPosition.x, specialWeaponCircProgressBgRight.transform.localPosition.y, 0.407422f);
					circularProgressBarStatus = CircularProgressBarStatus.NONE;
					circularProgressBarStartTime = -1;
					
					// Each weapon is undone here. Kunai and kunai storm broadcast OnEquipShuriken
					// to the level, shields are zeroed on both the HUD and the player's Health,
					// and the dragon shuriken switches the launcher back to the player shuriken
					// between OnDisable and OnEnable, as the activation path does.
					if(gameManager.SpecialWeapon == SCROLL_CATEGORY.KUNAI)
					{
						LevelRoot.Instance.BroadcastMessage("OnEquipShuriken");
					}
					else if(gameManager.SpecialWeapon == SCROLL_CATEGORY.SHIELDS)
					{
						shieldsActive = 0;
						playerHealth.Shields = 0;
						for(int i=0; i<3; i++)
							 shields[i].SetActive(false);
					}
					else if(gameManager.SpecialWeapon == SCROLL_CATEGORY.KUNAI_STORM)
					{
						LevelRoot.Instance.BroadcastMessage("OnEquipShuriken");
					}
					else if(gameManager.SpecialWeapon == SCROLL_CATEGORY.DRAGONSHURIKEN)
					{
						shurikenInputController.InputEnabled = true;
						shurikenLauncher.OnDisable();
						shurikenLauncher.equippedShuriken = ShurikenDatabase.ShurikenType.SHURIKEN_PLAYER;
						shurikenLauncher.OnEnable();
					}
					
					// The looping sound id is only non-empty when activation started a loop, so
					// only real loops are freed.
					if(specialWeaponSndLoopId.Length > 0)
					{
						AudioManager.Instance.Free3DSound(specialWeaponSndLoopId);
					}
					specialWeaponSndLoopId=string.Empty;
					
					gameManager.SpecialWeapon = SCROLL_CATEGORY.NONE;

					// equipped is cleared in OnSpecialWeaponRelease when the quantity reaches 0.
					// In that case the slot is emptied instead of re-armed.
					if(gameManager.SpecialWeaponEquipped.equipped)
					{
						specialWeaponBtn.State=UIButton.StateType.Normal;
						specialWeaponIco.SetActive (true);
					}
					else
					{
						specialWeaponAmountGo.SetActive(false);
						specialWeaponBtn.State=UIButton.StateType.Disabled;
						specialWeaponIco.SetActive(false);
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Ignores presses while the same weapon is already running, while the game is not in the
	/// Playing state, or while a tutorial is showing. Otherwise it consumes one item, saves the
	/// inventory, activates the weapon's effect, starts its sounds and starts the countdown, in
	/// that order.
	/// </summary>
	void OnSpecialWeaponRelease(UIButton button)
	{
		SCROLL_CATEGORY category = gameManager.SpecialWeaponEquipped.category;

		if(gameManager.SpecialWeapon == category)
			return;
		
		if(gameManager.GameState != GameManager.GameStates.Playing)
			return;
		
		if(interfaces.IsTutorialActive())
			return;
		
		// update the quantity of the special weapon (tool)
		
		// remove the item from the inventory amount available
		gameManager.SpecialWeaponEquipped.quantity--;
		// The last item marks the scroll as neither owned nor equipped, which makes
		// UpdateSpecialWeapon empty the slot when the effect ends.
		if(gameManager.SpecialWeaponEquipped.quantity <= 0)
		{
			gameManager.SpecialWeaponEquipped.owned = false;
			gameManager.SpecialWeaponEquipped.equipped = false;
		}
		InventoryManager.Instance.SavePlayerPrefs(SA_Singleton<LoginManager>.instance.PlayerId);
		
		specialWeaponCounterTxt.text = gameManager.SpecialWeaponEquipped.quantity.ToString();
		
		AudioManager.Instance.PlaySound("FxScroll");
		
		
		// activation of the special weapon
		gameManager.SpecialWeapon = category;
		if(category == Inventory.SCROLL_CATEGORY.SHIELDS)
		{
			// Health shields and shieldsActive are raised together to 3. UpdateLifes compares
			// lifes + shieldsActive with Lifes + Shields, so both sides grow equally and no hearts
			// are relit.
			playerHealth.Shields = 3;
			shieldsActive=3;
			shieldsGo.SetActive (true);
			for(int i=1; i<4; i++)
				shields[i-1].SetActive(true);

			SA_Singleton<AchievementsManager>.instance.NotifyShieldUse();
		}
		else if(category == Inventory.SCROLL_CATEGORY.KUNAI)
		{
			SA_Singleton<AchievementsManager>.instance.NotifyKunaiUse();
			
			LevelRoot.Instance.BroadcastMessage("OnEquipKunai");
		}
		else if(category == Inventory.SCROLL_CATEGORY.KUNAI_STORM)
		{
			SA_Singleton<AchievementsManager>.instance.NotifyKunaiStormUse();
			
			// The same duration value from GetSpecialWeaponElapsedTime is also passed to the HUD
			// countdown below.
			gameManager.StartKunaiStorm(gameManager.GetSpecialWeaponElapsedTime(category));
		}
		else if(category == Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN)
		{
			SA_Singleton<AchievementsManager>.instance.NotifyDragonShurikenUse();
			
			shurikenInputController.InputEnabled = true;
			shurikenLauncher.OnDisable();
			shurikenLauncher.equippedShuriken = ShurikenDatabase.ShurikenType.SHURIKEN_DRAGON;
			shurikenLauncher.OnEnable();
		}
		
		// stop previous special weapon sound
		specialWeaponSndLoopId=string.Empty;
		
		// play the new special weapon sound
		Inventory.ScrollItem scrollItem = InventoryManager.Instance.ScrollItemDictionary[category];
		// Empty sound names skip playback. The loop's id is kept so the timer's end can free it
		// through Free3DSound.
		if(scrollItem.sndActivationName.Length > 0)
		{
			AudioManager.Instance.PlaySound(scrollItem.sndActivationName);
		}
		if(scrollItem.sndActivationLoopName.Length > 0)
		{
			specialWeaponSndLoopId = AudioManager.Instance.Play3DSound(gameObject, scrollItem.sndActivationLoopName, true);
		}
		// special weapon counter
		StartSpecialWeaponCounter(gameManager.GetSpecialWeaponElapsedTime(category));
		
	}

	/// <summary>
	/// The slow-time widget exists only in launch missions. Elsewhere its child references stay
	/// unset, so StartSlowTimeCounter is only callable there.
	/// </summary>
	void InitSlowTime()
	{
		slowTimeCircularProgressBarStatus = CircularProgressBarStatus.NONE;
		slowTimecircularProgressBarStartTime = -1;
		slowTimeGo.SetActive(false);

		if(WorldConfiguration.CurrentMission.missionType != WorldConfiguration.Mission.MissionType.MINIGAME_LAUNCH)
			return;

		slowTimeCircProgressLeft = slowTimeGo.transform.FindChild("UI_IGSpecWepTimerLeftBG").gameObject;
		slowTimeCircProgressRight = slowTimeGo.transform.FindChild("UI_IGSpecWepTimerRightBG").gameObject;
		slowTimeCircProgressBgRight = slowTimeGo.transform.FindChild("UI_IGSpecWepBGRight").gameObject;

		slowTimeGo.transform.FindChild("label").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("slowtime");

		slowTimeCircProgressLeft.SetActive(false);
		slowTimeCircProgressRight.SetActive(false);
	}

	/// <summary>
	/// Shows the widget and runs the same two-half countdown as StartSpecialWeaponCounter, with
	/// separate state fields.
	/// </summary>
	public void StartSlowTimeCounter(float duration)
	{
		slowTimeGo.SetActive(true);
		slowTimecircularProgressBarStartTime = TimeManager.GetTime;
		slowTimecircularProgressBarDuration = duration;
		slowTimeCircularProgressBarStatus = CircularProgressBarStatus.RIGHT;
		slowTimeCircProgressLeft.SetActive (true);
		slowTimeCircProgressRight.SetActive (true);
		
		slowTimeCircProgressLeft.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));
		slowTimeCircProgressRight.transform.rotation = Quaternion.identity;
		slowTimeCircProgressBgRight.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 0));
		slowTimeCircProgressBgRight.transform.localPosition = new Vector3(slowTimeCircProgressBgRight.transform.localPosition.x, slowTimeCircProgressBgRight.transform.localPosition.y, 0.407422f);
	}

	void UpdateSlowTimeCounter()
	{
		if(slowTimecircularProgressBarStartTime > 0)
		{
			// While the game is not in the Playing state, the widget is hidden and the timer state
			// is left untouched, and no rotation is updated that frame.
			if(gameManager.GameState != GameManager.GameStates.Playing)
			{
				slowTimeGo.SetActive(false);
				return;
			}
			
			float t = (TimeManager.GetTime - slowTimecircularProgressBarStartTime) / slowTimecircularProgressBarDuration;
			
			if(slowTimeCircularProgressBarStatus == CircularProgressBarStatus.RIGHT)
			{
				if(t <= 0.5f)
				{
					slowTimeCircProgressRight.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180 * t * 2.0f));
				}
				else
				{
					slowTimeCircProgressRight.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180));
					slowTimeCircProgressRight.SetActive(false);
					slowTimeCircProgressBgRight.transform.localPosition = new Vector3(slowTimeCircProgressBgRight.transform.localPosition.x, slowTimeCircProgressBgRight.transform.localPosition.y, 0.243199992f);
					slowTimeCircularProgressBarStatus = CircularProgressBarStatus.LEFT;
				}
			}
			
			if(slowTimeCircularProgressBarStatus == CircularProgressBarStatus.LEFT)
			{
				if(t <= 1.0f)
				{
					slowTimeCircProgressLeft.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 360 * (t - 0.5f)));
				}
				else
				{
					slowTimeCircProgressLeft.transform.rotation = Quaternion.Euler(new Vector3(0, -180, 180));
					slowTimeCircProgressLeft.SetActive(false);
					slowTimeCircProgressBgRight.transform.localPosition = new Vector3(slowTimeCircProgressBgRight.transform.localPosition.x, slowTimeCircProgressBgRight.transform.localPosition.y, 0.407422f);
					slowTimeCircularProgressBarStatus = CircularProgressBarStatus.NONE;
					slowTimecircularProgressBarStartTime = -1;
					// When the countdown completes, the widget is hidden again until the next
					// StartSlowTimeCounter.
					slowTimeGo.SetActive(false);
				}
			}
		}
	}

	




	void InitBossEnergyBar()
	{
		BossEnergyBar.transform.FindChild("healthLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("health");
		BossEnergyBar.transform.FindChild("staminaLabel").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("stamina");
		// Icons are stored in name order, so index i is the (i+1)-th health icon. UpdateBossBar
		// shows those with index below BossLifes.
		BossHealths = new GameObject[] 
		{
			BossEnergyBar.transform.FindChild("UI_IGBossHealth1").gameObject,
			BossEnergyBar.transform.FindChild("UI_IGBossHealth2").gameObject,
			BossEnergyBar.transform.FindChild("UI_IGBossHealth3").gameObject,
			BossEnergyBar.transform.FindChild("UI_IGBossHealth4").gameObject,
		};
		BossStaminaBar = BossEnergyBar.transform.FindChild("UI_IGBossStamina").gameObject;
		BossBarAnim = BossEnergyBar.GetComponent<Animation>();
		BossHealthLoss = BossEnergyBar.transform.FindChild("FxBossHealthLoss").gameObject.GetComponent<ParticleSystem>();
		BossStaminaLoss = BossEnergyBar.transform.FindChild("FxBossStaminaLoss").gameObject.GetComponent<ParticleSystem>();
		BossStaminaLossPlaying = false;

		if(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS)
		{
			// Only the ninja and kunoichi boss icons replace the sprite. Any other icon keeps the
			// prefab's sprite.
			switch(WorldConfiguration.CurrentMission.missionIcon)
			{
			case WorldConfiguration.Mission.MissionIcon.NINJA_BOSS:	
				BossEnergyBar.transform.FindChild("UIOGIconBoss").gameObject.GetComponent<SpriteRenderer>().sprite = interfaces.ninjaBossSprite;
				break;
			case WorldConfiguration.Mission.MissionIcon.KUNOICI_BOSS:	
				BossEnergyBar.transform.FindChild("UIOGIconBoss").gameObject.GetComponent<SpriteRenderer>().sprite = interfaces.kunoiciBossSprite;
				break;
			}
		}
	}
	
	/// <summary>
	/// Deactivates the heart objects themselves; their sprites and effects are left as they are.
	/// </summary>
	void HideHearts()
	{
		int heartsCount = hearts.Count;
		for(int i=0; i<heartsCount; i++)
			hearts[i].SetActive(false);
	}




	
	/// <summary>
	/// id is the heart index to turn off. While the shield weapon is active, id is replaced by
	/// shieldsActive, which UpdateLifes has already decremented, so shields break in order 2, 1, 0.
	/// For example, with 3 shields a hit leaves 2, and shields[2] is the one broken.
	/// </summary>
	void OnHeartOff(int id)
	{
		if(gameManager.SpecialWeapon == SCROLL_CATEGORY.SHIELDS && shieldsActive >= 0)
		{
			id=shieldsActive;
			
			if(shieldsBrokenFx[id] == null)
			{
				GameObject prefab = Instantiate(FxShieldsLostPrefab) as GameObject;
				prefab.transform.parent = shields[id].transform;
				prefab.transform.localPosition = new Vector3(0,0,-0.1f);
				prefab.transform.localRotation = Quaternion.identity;
				prefab.transform.localScale = Vector3.one;
				// After positioning on the shield, the effect is moved up to the shield's parent,
				// so deactivating the shield on the next lines does not deactivate the effect with
				// it.
				prefab.transform.parent = shields[id].transform.parent;
				shieldsBrokenFx[id] = prefab;
			}

			shieldsBrokenFx[id].GetComponent<ParticleSystem>().Play();

			shields[id].SetActive(false);
			
			return;
		}
		
		// Indexes at or past the heart count are ignored, for example if Health reports more lives
		// than there are heart objects.
		if(hearts.Count <= id) return;
		
		hearts[id].GetComponent<SpriteRenderer>().sprite = heartOff;
		if(heartsOffFx[id] == null)
		{
			GameObject prefab = Instantiate(FxEnergyLossPrefab) as GameObject;
			prefab.transform.parent = hearts[id].transform;
			prefab.transform.localPosition = new Vector3(0,0,-0.1f);
			prefab.transform.localRotation = Quaternion.identity;
			prefab.transform.localScale = Vector3.one;
			heartsOffFx[id] = prefab;
		}
		heartsOffFx[id].GetComponent<ParticleSystem>().Play();
			
		AudioManager.Instance.PlaySound("EnergyLoss");
	}
	
	/// <summary>
	/// Called with the current lifes value before it is incremented, so it relights the lowest
	/// unlit heart.
	/// </summary>
	void OnHeartOn(int id)
	{
		if(hearts.Count <= id) return;
		
		hearts[id].GetComponent<SpriteRenderer>().sprite = heartOn;
		if(heartsOnFx[id] == null)
		{
			GameObject prefab = Instantiate(FxEnergyGainPrefab) as GameObject;
			prefab.transform.parent = hearts[id].transform;
			prefab.transform.localPosition = new Vector3(0,0,-0.1f);
			prefab.transform.localRotation = Quaternion.identity;
			prefab.transform.localScale = Vector3.one;
			heartsOnFx[id] = prefab;
		}
		heartsOnFx[id].GetComponent<ParticleSystem>().Play();
	
		AudioManager.Instance.PlaySound("EnergyGain");
	}
	
	/// <summary>
	/// Keeps lifes + shieldsActive equal to the player's Lifes + Shields one step per iteration.
	/// Losses use up shields before hearts. Gains only relight hearts, so shields are raised only
	/// by OnSpecialWeaponRelease. For example, lifes 3, shieldsActive 2, and player 3 + 0: two
	/// iterations each remove a shield, and no heart changes.
	/// </summary>
	void UpdateLifes()
	{
		if(lifes + shieldsActive > playerHealth.Lifes + playerHealth.Shields)
		{
			do
			{
				if(shieldsActive > 0)
				{
					shieldsActive--;
				}
				else
				{
					lifes--;
				}
				OnHeartOff(lifes);
				
				// if there are no more shields break to msg waiting shield -> no shield feature
				if(gameManager.SpecialWeapon == SCROLL_CATEGORY.SHIELDS && shieldsActive <= 0)
				{
					// Clears the active weapon as soon as the last shield breaks. From then on,
					// further hits in OnHeartOff go to hearts.
					gameManager.SpecialWeapon = SCROLL_CATEGORY.NONE;
				}
			}
			while(lifes + shieldsActive > playerHealth.Lifes + playerHealth.Shields);
		}
		else if(lifes + shieldsActive < playerHealth.Lifes + playerHealth.Shields)
		{
			do
			{
				OnHeartOn(lifes);
				lifes++;
			}
			while(lifes + shieldsActive < playerHealth.Lifes + playerHealth.Shields);
		}
	}
	
	/// <summary>
	/// Only rewrites the widget when the manager's value changes. Values of 0 or 1 blank the text
	/// and hide the animation. A value of 3 shows "COMBO: x3" and restarts the pulse through Stop
	/// and CrossFade, so each increment replays it.
	/// </summary>
	void UpdateCombo()
	{
		if(!comboGo.activeInHierarchy) return;
		
		if(comboManager.ComboValue != comboValue)
		{
			comboValue = comboManager.ComboValue;
			comboValueTextField.text = comboValue <= 1 ? " " : "COMBO: x" + comboValue;
			comboAnimation.gameObject.SetActive(comboValue > 1);
			if(comboValue >= 2)
			{
				comboAnimation.Stop();
				comboAnimation.CrossFade("comboAnimation",0.1f);
			}
		}
	}

	/// <summary>
	/// Toggles pause on the shared time source, except while a tutorial is showing. The click
	/// sounds use the pause-aware playback so they are heard even right after pausing.
	/// </summary>
	void OnPauseBtn(UIButton button)
	{
		if(interfaces.IsTutorialActive()) return;
		
		if(TimeManager.Instance.TimeSource.IsPaused)
		{
			TimeManager.Instance.TimeSource.Resume();
		}
		else
		{
			TimeManager.Instance.TimeSource.Pause();
		}
		AudioManager.Instance.PlaySoundDuringPause("Click");
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
	}

	/// <summary>
	/// Returns immediately outside DEFAULT missions, where Start leaves the field null. The shown
	/// number is the argument, but the completion cue checks the game manager's kill count against
	/// the mission total. The cue plays on whichever counter variant is active, the regular one if
	/// shown, else the banner one.
	/// </summary>
	public void UpdateEnemiesCounter(int value)
	{
		if(enemiesCounterTextField == null)
			return;
			
		enemiesCounterTextField.text = value.ToString();
		
		
		if(value > 9 && !enemiesCounterDoubleChars)
		{
			enemiesCounterDoubleChars = true;
			enemiesCounterTextField.transform.localPosition += Vector3.right*0.2f;
			enemiesCounterTotalTextField.transform.localPosition += Vector3.right*0.2f;
		}
		
		var mission = WorldConfiguration.CurrentMission;
		
		if(gameManager.EnemyKilled == mission.enemiesCount)
		{
			if(enemiesCounterGo.activeSelf)
			{
				enemiesCounterGo.transform.FindChild("UI_IconEnemiesCounter").gameObject.GetComponent<Animation>().Play();
			}
			else
			{
				enemiesCounterBannerGo.transform.FindChild("UI_IconEnemiesCounter").gameObject.GetComponent<Animation>().Play();
			}
			AudioManager.Instance.PlaySound("Tump");
		}
	}
	
	/// <summary>
	/// Same pattern as the enemies counter, but completion compares BreakableDone with BreakableTot
	/// from the game manager, and the cue sound is played at 0.6 volume.
	/// </summary>
	public void UpdateBreakablesCounter(int value)
	{
		if(breakablesCounterTextField == null)
			return;
			
		breakablesCounterTextField.text = value.ToString();
		
		if(value > 9 && !breakablesCounterDoubleChars)
		{
			breakablesCounterDoubleChars = true;
			breakablesCounterTextField.transform.localPosition += Vector3.right*0.2f;
			breakablesCounterTotalTextField.transform.localPosition += Vector3.right*0.2f;
		}
		if(gameManager.BreakableDone == gameManager.BreakableTot)
		{
			if(breakablesCounterGo.activeSelf)
			{
				breakablesCounterGo.transform.FindChild("UI_IconBreakablesCounter").gameObject.GetComponent<Animation>().Play();
			}
			else
			{
				breakablesCounterBannerGo.transform.FindChild("UI_IconBreakablesCounter").gameObject.GetComponent<Animation>().Play();
			}
			AudioManager.Instance.PlaySound("Tump",1,false, 0.6F);
		}
	}
	
	/// <summary>
	/// Places the label to the left of the score in world space by 0.22 plus 0.2 per digit. A score
	/// of "1500" puts it 1.02 left of the score's x, so longer scores push the label further left.
	/// </summary>
	public void UpdateScore()
	{
		scoreTextField.text = gameManager.LevelScore.ToString();
		labelScoreTextField.transform.position = 
			new Vector3(scoreTextField.transform.position.x - 0.22f - 0.20f*scoreTextField.text.Length,
									 labelScoreTextField.transform.position.y, labelScoreTextField.transform.position.z);

	}

	/// <summary>
	/// The boss Health is looked up lazily until the boss object exists. Stamina is HitsCount /
	/// HitsForLossLife, so 3 of 6 hits gives 0.5. While the boss is inactive, the bar's current
	/// scale is kept as the target. The bar eases toward the target at rate deltaTime × 8, with the
	/// loss particles following its right end, and snaps and stops them once within 0.0001.
	/// </summary>
	void UpdateBossBar()
	{
		if(BossHealth == null && LevelBossManager.Instance != null && LevelBossManager.Instance.BossGo != null)
		{
			BossHealth = LevelBossManager.Instance.BossGo.GetComponent<Health>();
		}
		
		if(BossHealth != null)
		{
			float BossStaminaBarValue = BossStaminaBar.transform.localScale.x;
			if(BossHealth.gameObject.activeSelf)
				BossStaminaBarValue = (float)BossHealth.HitsCount/(float)LevelBossManager.Instance.HitsForLossLife;

			if(Mathf.Abs(BossStaminaBar.transform.localScale.x - BossStaminaBarValue) > 0.0001f)
			{
				if(BossStaminaBar.transform.localScale.x > BossStaminaBarValue && !BossStaminaLossPlaying)
				{
					BossStaminaLoss.Play();
					BossStaminaLossPlaying = true;
				}

				BossStaminaBar.transform.localScale = Vector3.Lerp(BossStaminaBar.transform.localScale, new Vector3(BossStaminaBarValue, 1, 1), TimeManager.GetDeltaTime*8);
				BossStaminaLoss.transform.localPosition = new Vector3(BossStaminaBar.transform.localPosition.x+BossStaminaBar.transform.localScale.x*2, BossStaminaLoss.transform.localPosition.y, BossStaminaLoss.transform.localPosition.z);
			}
			else if(BossStaminaLossPlaying)
			{
				BossStaminaBar.transform.localScale = new Vector3(BossStaminaBarValue, 1, 1);
				BossStaminaLoss.Stop();
				BossStaminaLossPlaying = false;
			}
		
			// Remaining boss lives are 4 minus the death count, clamped to 0 to 4. With one death,
			// BossLifes becomes 3, the effect plays at BossHealths[3] (the icon just lost), and
			// icons 0 to 2 stay visible.
			int NewBossLifes = Mathf.Clamp(4-LevelBossManager.Instance.BossDeadCount, 0, 4);
			if(BossLifes != NewBossLifes)
			{
				AudioManager.Instance.PlaySound("LevelUnlock");

				BossLifes = NewBossLifes;
				BossHealthLoss.transform.localPosition = BossHealths[BossLifes].transform.localPosition;
				BossHealthLoss.transform.localPosition = new Vector3(BossHealthLoss.transform.localPosition.x, BossHealthLoss.transform.localPosition.y, BossHealthLoss.transform.localPosition.z-0.1f);
				BossHealthLoss.Play();
				for(int i=0; i<4; i++)
				{
					BossHealths[i].SetActive(i < BossLifes);
				}
			}
		}
	}
	/// <summary>
	/// Polls every HUD element each frame. The two countdowns run last, after lives, combo, time
	/// and boss bar.
	/// </summary>
	void Update()
	{
		if(lifesOn)
		{
			UpdateLifes();
		}

		UpdateCombo();

		if(timeGo.activeInHierarchy)
			timeValue.text = Core.StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
			
		if(isBossLevel)
		{
			UpdateBossBar();
		}
		
		UpdateSpecialWeapon();
		UpdateSlowTimeCounter();
		
	}

	/// <summary>
	/// Slides in the page and whichever bottom-left panels are active. The minigame error panel
	/// reuses the bottom-left clip names.
	/// </summary>
	void PlayEnterAnim()
	{
		Animation anim = GetComponent<Animation>();
		if(anim != null)
			anim.Play("HudPageEnterAnim");
		if(heartsShieldsAnim.gameObject.activeInHierarchy)
			heartsShieldsAnim.Play("HudBottomLeftEnterAnimation");
		if(minigameErrorsGo.activeInHierarchy)
			minigameErrorsAnim.Play("HudBottomLeftEnterAnimation");
	}

	/// <summary>
	/// With hudIsPresent false, the exit clips are jumped to their last frame, so the HUD is
	/// already hidden instead of sliding out under the cinema bars.
	/// </summary>
	void PlayCinemaBarsEnterAnim(bool hudIsPresent)
	{
		// *** starting entrance animation ***
		cinemaBarsAnim.gameObject.SetActive(true);
		cinemaBarsAnim.Play("CinemaBarEnterAnim"); // cinemaBarsAnim will invoke a cascade on others anim, this is the last anim to be invoked
		Animation anim = GetComponent<Animation>();
		if(anim != null)
		{
			anim.Play("HudPageExitAnim");

			if(!hudIsPresent)
			{
				anim["HudPageExitAnim"].normalizedTime = 1.0f;
				if(heartsShieldsAnim.gameObject.activeInHierarchy)
				{
					heartsShieldsAnim.Play("HudBottomLeftExitAnimation");
					heartsShieldsAnim["HudBottomLeftExitAnimation"].normalizedTime = 1.0f;
				}
				if(minigameErrorsGo.activeInHierarchy)
				{
					minigameErrorsAnim.Play("HudBottomLeftExitAnimation");
					minigameErrorsAnim["HudBottomLeftExitAnimation"].normalizedTime = 1.0f;
				}
			}
		}
	}

	/// <summary>
	/// With restoreHud true, replays the same entry clips as PlayEnterAnim while the bars slide
	/// away.
	/// </summary>
	void PlayCinemaBarsExitAnim(bool restoreHud)
	{
		// *** starting exit animation for the cinema bars ***
		cinemaBarsAnim.Play("CinemaBarExitAnim");
		// restore hud *if needed*
		if(restoreHud)
		{
			Animation anim = GetComponent<Animation>();
			if(anim != null)
				anim.Play("HudPageEnterAnim");
			if(heartsShieldsAnim.gameObject.activeInHierarchy)
				heartsShieldsAnim.Play("HudBottomLeftEnterAnimation");
			if(minigameErrorsGo.activeInHierarchy)
				minigameErrorsAnim.Play("HudBottomLeftEnterAnimation");
		}
	}

	/// <summary>
	/// Locks the pause and special-weapon buttons so neither can be pressed during a restart.
	/// </summary>
	public void OnRestart()
	{
		pauseBtn.State = UIButton.StateType.Disabled;
		specialWeaponBtn.State = UIButton.StateType.Disabled;
	}
	
	/// <summary>
	/// Slides the HUD out. The boss bar has its own exit clip, played only in boss missions, the
	/// only ones where it exists.
	/// </summary>
	void OnLevelEnded()
	{
		Animation anim = GetComponent<Animation>();
		if(anim != null)
			anim.Play("HudPageExitAnim");
			
		if(isBossLevel)
		{
			BossBarAnim.Play("BossBarExitAnim");
		}
	}

	void OnStartBossGameplay()
	{
	}

	/// <summary>
	/// The cinema bars leave, the HUD is restored and the boss bar slides in, in that order.
	/// OnBossDamagedFinished repeats the same sequence.
	/// </summary>
	void OnBossIntroFinished()
	{
		PlayCinemaBarsExitAnim(true);
		BossBarAnim.Play("BossBarEnterAnim");
	}
	
	/// <summary>
	/// Brings in the cinema bars while the HUD slides out. Hearts and shields are sent out
	/// directly, even if their panel is inactive.
	/// </summary>
	void OnBossIsDamaged()
	{
		PlayCinemaBarsEnterAnim(true);
		heartsShieldsAnim.Play("HudBottomLeftExitAnimation");
	}
	
	void OnBossDamagedFinished()
	{
		PlayCinemaBarsExitAnim(true);
		BossBarAnim.Play("BossBarEnterAnim");
	}
}
