/*
 * Runs the results screen shown after a minigame. Awake and Start gather references and fill the
 * score and combo panel, and when the game manager returns prizes they hide them in three shuffled
 * boxes. After an outside call to PlayEnterAnim, Update steps through the enter animation, the
 * statistics panel with its record updates, and a tap-to-continue prompt, pausing between stages
 * through waitTime. A tap either opens the box picker or leaves through GoToMinigameReward.
 * Picking a box grants its prize, saves player data and reveals the other two boxes one after
 * another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MinigameLaunchRewardController : MonoBehaviour
{
	public Sprite box1Sprite = null;
	public Sprite box2Sprite = null;
	public Sprite box3Sprite = null;
	public Sprite box4Sprite = null;
	public Sprite box5Sprite = null;
	public UITextField pickTextField = null;
	public Animation tapToContinueAnim = null;
	public UIButton tapToContinueBtn = null;
	public SpriteRenderer box1SpriteRenderer = null;
	public SpriteRenderer box2SpriteRenderer = null;
	public SpriteRenderer box3SpriteRenderer = null;
	public GameObject prize1Placeholder = null;
	public GameObject prize2Placeholder = null;
	public GameObject prize3Placeholder = null;
	public GameObject box1Btn = null;
	public GameObject box2Btn = null;
	public GameObject box3Btn = null;
	public GameObject statisticsGo = null;
	public GameObject prizesGo = null;
	public GameObject boxOpenFx = null;
	public GameObject prizeFeedbackGo = null;

	private GameManager gameManager = null;
	private GameInterface interfaces = null;
	/// <summary>
	/// Null when the game manager returns no prizes, and that null selects the no-prize path in
	/// Start, Update and OnTapToContinue. Entry 0 goes into one box and entry 1 into the other two.
	/// </summary>
	private GameManager.MinigamePrize[] minigamePrizes = null;
	/// <summary>
	/// Best score and combo are read in Start, before this run can overwrite them, so Update can
	/// tell whether a new record was set.
	/// </summary>
	private int prevScore = 0;
	private int prevCombo = 0;
	private Animation anim = null;
	private Animation statisticsAnim = null;
	private Animation prizesAnim = null;
	/// <summary>
	/// Stage flags for Update, each set once in order: the enter animation, then the statistics
	/// animation. rewardDone is set when a box is picked and also blocks any further picks.
	/// </summary>
	private bool animDone = false;
	private bool statisticsAnimDone = false;
	private bool prizesAnimDone = false;
	private bool rewardDone = false;

	private string AnimEnterName = "RewardMinigameEnterAnim";
	private string StatisticsAnimName = "RewardMinigameStatisticsEnterAnim";

	/// <summary>
	/// Seconds left before Update's stage logic resumes; -1 or 0 means no wait. Stage changes set
	/// it to 0.25 s, 1 s or 4 s.
	/// </summary>
	private float waitTime = -1f;

	/// <summary>
	/// A random order of 0, 1 and 2. Entry n is the prize slot placed in box n+1: slot 0 means
	/// minigamePrizes[0], and slot 1 or 2 means minigamePrizes[1].
	/// </summary>
	private List<int> idxShuffledList = null;

	/// <summary>
	/// Looks up labels by child path under the statistics panel, so every path used here must exist
	/// in the prefab. Both record badges get the same translated text.
	/// </summary>
	private void LocalizeTexts()
	{
		this.pickTextField.text = Translator.Instance.GetText( "pick_prize" );
		this.tapToContinueAnim.transform.FindChild( "Text" ).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText( "tap_to_continue" );
		this.statisticsGo.transform.FindChild( "Score/label" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "score" );
		this.statisticsGo.transform.FindChild( "BestScore/label" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "best_score" );
		this.statisticsGo.transform.FindChild( "Combo/label" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "combo" );
		this.statisticsGo.transform.FindChild( "BestCombo/label" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "best_combo" );
		this.statisticsGo.transform.FindChild( "congrats" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "congrats" );
		this.statisticsGo.transform.FindChild( "BestComboRecord" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "new_record_two_rows" );
		this.statisticsGo.transform.FindChild( "BestScoreRecord" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "new_record_two_rows" );

	}

	void Awake()
	{
		// Resolved in Awake rather than Start so that PlayEnterAnim, called from outside, finds
		// the Animation references even if it runs before Start.
		this.interfaces = GameObject.FindGameObjectWithTag( "interface" ).GetComponent<GameInterface>();
		this.gameManager = GameObject.FindGameObjectWithTag( "gameManagers" ).GetComponent<GameManager>();
		this.anim = this.transform.FindChild( "holder" ).gameObject.GetComponent<Animation>();
		this.statisticsAnim = this.statisticsGo.GetComponent<Animation>();
		this.prizesAnim = this.prizesGo.GetComponent<Animation>();
	}
	
	// Use this for initialization
	void Start () 
	{
		this.LocalizeTexts();

		this.prevScore = WorldConfiguration.CurrentMission.bestscore;
		// A stored best of 0 or less is shown as a dash; a first play with bestscore 0, for
		// example, shows "-".
		this.statisticsGo.transform.FindChild( "BestScore/value" ).GetComponent<UITextField>().text = this.prevScore <= 0 ? "-" : this.prevScore.ToString();
		this.prevCombo = WorldConfiguration.CurrentMission.bestcombo;
		this.statisticsGo.transform.FindChild( "BestCombo/value" ).GetComponent<UITextField>().text = this.prevCombo <= 0 ? "-" : this.prevCombo.ToString();
		this.statisticsGo.transform.FindChild( "Combo/value" ).GetComponent<UITextField>().text = this.gameManager.MaxComboReached.ToString();
		this.statisticsGo.transform.FindChild( "Score/value" ).GetComponent<UITextField>().text = this.gameManager.LevelScore.ToString();

		this.prizeFeedbackGo.SetActive( false );

		GameManager.MinigameLaunchResult minigameLaunchResult = this.gameManager.GetMinigameLaunchResult();

		this.minigamePrizes = this.gameManager.GetMinigameLaunchPrizes();
		if ( this.minigamePrizes != null )
		{
			// Difficulty 2 to 6 gives all three boxes one shared sprite, with 2 giving box1Sprite
			// and 6 giving box5Sprite. Any other value keeps the renderers' existing sprites.
			switch ( minigameLaunchResult.difficulty )
			{
				case 2: 
					this.box1SpriteRenderer.sprite = this.box1Sprite;
					this.box2SpriteRenderer.sprite = this.box1Sprite;
					this.box3SpriteRenderer.sprite = this.box1Sprite;
					break;
				case 3: 
					this.box1SpriteRenderer.sprite = this.box2Sprite;
					this.box2SpriteRenderer.sprite = this.box2Sprite;
					this.box3SpriteRenderer.sprite = this.box2Sprite;
					break;
				case 4: 
					this.box1SpriteRenderer.sprite = this.box3Sprite;
					this.box2SpriteRenderer.sprite = this.box3Sprite;
					this.box3SpriteRenderer.sprite = this.box3Sprite;
					break;
				case 5: 
					this.box1SpriteRenderer.sprite = this.box4Sprite;
					this.box2SpriteRenderer.sprite = this.box4Sprite;
					this.box3SpriteRenderer.sprite = this.box4Sprite;
					break;
				case 6: 
					this.box1SpriteRenderer.sprite = this.box5Sprite;
					this.box2SpriteRenderer.sprite = this.box5Sprite;
					this.box3SpriteRenderer.sprite = this.box5Sprite;
					break;
			}
			// Shuffles 0, 1 and 2 by drawing without replacement. Starting from [0,1,2], draws at
			// positions 1, 1 and 0 give [1,2,0], which places prize 1, prize 1 and prize 0 in
			// boxes 1, 2 and 3.
			List<int> idxList = new List<int>();
			idxList.Add( 0 );
			idxList.Add( 1 );
			idxList.Add( 2 );
			this.idxShuffledList = new List<int>();
			for ( int i = 0; i < 3; i++ )
			{
				int idx = Random.Range( 0, idxList.Count );
				this.idxShuffledList.Add( idxList[idx] );
				idxList.RemoveAt( idx );
			}
			
			// Instanciamos los premios
			this.InstantiatePrize( this.prize1Placeholder, this.idxShuffledList[0] );
			this.InstantiatePrize( this.prize2Placeholder, this.idxShuffledList[1] );
			this.InstantiatePrize( this.prize3Placeholder, this.idxShuffledList[2] );
		}
		else
		{
			// Without prizes, the congratulations line is replaced by the no-prize text and no
			// boxes are filled.
			this.statisticsGo.transform.FindChild( "congrats" ).GetComponent<UITextField>().text = Translator.Instance.GetText( "minigame_no_prize" );
		}

		// The prompt stays hidden until Update reaches its last stage.
		this.tapToContinueAnim.gameObject.SetActive( false );
		this.tapToContinueBtn.gameObject.SetActive( false );
	}

	/// <summary>
	/// Loads the prefab for prize slot idx, where 0 selects minigamePrizes[0] and any higher value
	/// selects minigamePrizes[1]. It parents the prefab under the placeholder and hides the
	/// placeholder until its box is opened.
	/// </summary>
	void InstantiatePrize( GameObject prizePlaceholder, int idx )
	{
		GameManager.MinigamePrize minigamePrize = this.minigamePrizes[0];
		if ( idx > 0 )
		{
			minigamePrize = this.minigamePrizes[1];
		}
		string prizeStr = string.Empty;
		switch ( minigamePrize.prizeCategory )
		{
		case GameManager.MinigamePrizeCategory.COINS:
			prizeStr = "CoinsPrize";
			break;
		case GameManager.MinigamePrizeCategory.DRAGON_SHURIKEN:
			prizeStr = "DragonShurikenPrize";
			break;
		case GameManager.MinigamePrizeCategory.KUNAI:
			prizeStr = "KunaiPrize";
			break;
		case GameManager.MinigamePrizeCategory.KUNAI_STORN:
			prizeStr = "KunaiStormPrize";
			break;
		case GameManager.MinigamePrizeCategory.LIFES:
			prizeStr = "LifePrize";
			break;
		case GameManager.MinigamePrizeCategory.SHIELDS:
			prizeStr = "ShieldPrize";
			break;
		default:
			break;
		}
		// The prefab name comes from the category switch above and is loaded from the Resources
		// path UI/MinigamePrizes.
		GameObject prizeLoadGo =  Resources.Load( "UI/MinigamePrizes/" + prizeStr, typeof( GameObject ) ) as GameObject;
		prizeLoadGo = Instantiate( prizeLoadGo, new Vector3( 0f, 0f, 0f ), Quaternion.identity ) as GameObject;
		// Setting parent keeps the world transform, so the local position, rotation and scale are
		// reset to sit the prize exactly on the placeholder.
		prizeLoadGo.transform.parent = prizePlaceholder.transform;
		prizeLoadGo.transform.localPosition = Vector3.zero;
		prizeLoadGo.transform.localRotation = Quaternion.identity;
		prizeLoadGo.transform.localScale = Vector3.one;
		
		// Hidden now; OnBoxCoroutine reactivates each placeholder as its box opens.
		prizePlaceholder.SetActive( false );
		
		// Enseñamos la cantidad de prize ganada
		if ( minigamePrize.quantity >= 1 )
		{
			// Only prefabs with a quantityGo child show a number; other prefabs show the prize
			// alone.
			Transform quantityGoTr = prizeLoadGo.transform.FindChild( "quantityGo" );
			if ( quantityGoTr != null )
			{
				quantityGoTr.FindChild( "quantity" ).gameObject.GetComponent<UITextField>().text = minigamePrize.quantity.ToString();
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each box's scale pulses on a sine between 0.985 and 1.015, with phase offsets 1 radian
		// apart so the boxes pulse out of step. This runs only while box 1's sprite object is
		// active, so once box 1 is opened all three stop at their last scale.
		if ( this.box1SpriteRenderer.gameObject.activeSelf )
		{
			float time = TimeManager.GetTime;
			this.box1SpriteRenderer.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin( 5f + time * 3.5f ) * 0.015f;
			this.box2SpriteRenderer.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin( 4f + time * 3.5f ) * 0.015f;
			this.box3SpriteRenderer.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin( 3f + time * 3.5f ) * 0.015f;
		}

		// While a wait is pending, the stage logic below is skipped but the box pulsing above
		// keeps running. A stage resumes on the first frame the counter reaches zero or below.
		if ( this.waitTime > 0f )
		{
			this.waitTime -= TimeManager.GetDeltaTime;
			if ( this.waitTime < 0f )
			{
				this.waitTime = -1f;
			}
			return;
		}

		if ( !this.animDone )
		{
			// Stage 1: once the enter clip finishes, show the statistics panel after a 0.25 s
			// pause.
			if ( this.anim[ this.AnimEnterName ].normalizedTime >= 1f )
			{
				this.animDone = true;
				this.waitTime = 0.25f;
				this.statisticsGo.SetActive( true );
			}
		}
		else if ( !this.statisticsAnimDone )
		{
			// PlayEnterAnim starts this clip frozen at speed 0, so the panel shows its first
			// frame. Setting the speed here starts playback only after the enter animation and the
			// pause.
			if ( this.statisticsAnim[ this.StatisticsAnimName ].speed == 0f )
			{
				this.statisticsAnim[ this.StatisticsAnimName ].speed = 1f;
			}
			if ( this.statisticsAnim[ this.StatisticsAnimName ].normalizedTime >= 1f )
			{
				// Records are compared against the values captured in Start, so each is written
				// and shown with its badge at most once per screen. The save runs only if at least
				// one of them changed.
				this.statisticsAnimDone = true;
				bool saveUserRecords = false;
				if ( this.prevScore < this.gameManager.LevelScore )
				{
					WorldConfiguration.CurrentMission.bestscore = this.gameManager.LevelScore;
					this.statisticsGo.transform.FindChild( "BestScore/value" ).GetComponent<UITextField>().text = this.gameManager.LevelScore.ToString();
					saveUserRecords = true;
					this.statisticsGo.transform.FindChild( "BestScoreRecord" ).gameObject.SetActive( true );
				}
				if ( this.prevCombo < this.gameManager.MaxComboReached )
				{
					WorldConfiguration.CurrentMission.bestcombo = this.gameManager.MaxComboReached;
					this.statisticsGo.transform.FindChild( "BestCombo/value" ).GetComponent<UITextField>().text = this.gameManager.MaxComboReached.ToString();
					saveUserRecords = true;
					this.statisticsGo.transform.FindChild( "BestComboRecord" ).gameObject.SetActive( true );
				}
				if ( saveUserRecords )
				{
					PlayerData.SaveWorldsPlayerPrefs( LoginManager.instance.PlayerId );
				}
				
				// One-second pause before the tap-to-continue prompt.
				this.waitTime = 1f;
			}
		}
		else if ( this.minigamePrizes == null )
		{
			// aparecemos tap to continue si es que no hay prizes que mostrar
			if ( !this.tapToContinueAnim.gameObject.activeSelf )
			{
				// Rewinding and sampling before activation makes the prompt appear from its first
				// frame rather than wherever the clip last stopped.
				this.tapToContinueAnim[ this.tapToContinueAnim.clip.name ].normalizedTime = 0f;
				this.tapToContinueAnim.Sample();
				this.tapToContinueAnim.Play( this.tapToContinueAnim.clip.name );
				this.tapToContinueAnim.gameObject.SetActive( true );
				this.tapToContinueBtn.gameObject.SetActive( true );
			}
		}
		else
		{
			// aparecemos tap to continue si hay prizes que mostrar
			if ( !this.prizesGo.activeSelf && !this.tapToContinueAnim.gameObject.activeSelf )
			{
				this.tapToContinueAnim[ this.tapToContinueAnim.clip.name ].normalizedTime = 0f;
				this.tapToContinueAnim.Sample();
				this.tapToContinueAnim.Play( this.tapToContinueAnim.clip.name );
				this.tapToContinueAnim.gameObject.SetActive( true );
				this.tapToContinueBtn.gameObject.SetActive( true );
			}
			// Second prompt, after a box is picked. OnBoxCoroutine sets waitTime to 4 s, so this
			// appears only after both 0.8 s reveals have run.
			if ( this.rewardDone && !this.tapToContinueAnim.gameObject.activeSelf )
			{
				this.tapToContinueAnim[ this.tapToContinueAnim.clip.name ].normalizedTime = 0f;
				this.tapToContinueAnim.Sample();
				this.tapToContinueAnim.Play( this.tapToContinueAnim.clip.name );
				this.tapToContinueAnim.gameObject.SetActive( true );
				this.tapToContinueBtn.gameObject.SetActive( true );
			}
		}
	}

	/// <summary>
	/// On the prize path, the first tap swaps the statistics panel for the box picker. A tap with
	/// no prizes, or once the picker is showing, leaves through the game manager.
	/// </summary>
	void OnTapToContinue( UIButton button )
	{
		AudioManager.Instance.PlaySound( "Click" );
		if ( this.minigamePrizes == null || this.prizesGo.activeSelf )
		{
			this.gameManager.GoToMinigameReward();
		}
		else
		{
			// activamos canvas para elegir box a abrir
			this.tapToContinueAnim.gameObject.SetActive( false );
			this.tapToContinueBtn.gameObject.SetActive( false );
			this.statisticsGo.SetActive( false );
			this.prizesGo.SetActive( true );
		}
	}

	void OnBox( UIButton button )
	{
		if ( !this.rewardDone )
		{
			// The coroutine sets rewardDone before its first yield, so a second box press cannot
			// start another reveal.
			StartCoroutine( this.OnBoxCoroutine( button ) );
		}
	}

	/// <summary>
	/// The chosen box is identified by its button name and opened at once, with its prize at full
	/// scale. The other prizes are set to 0.75 scale and stay hidden inside closed boxes.
	/// </summary>
	IEnumerator OnBoxCoroutine( UIButton button )
	{
		this.rewardDone = true;
        this.waitTime = 4f;

		AudioManager.Instance.PlaySound( "Minigame_PrizeReveal" );

		int idx = 0;

		int boxChoosen = 1;

		if ( button.gameObject.name.Equals( "box2" ) )
		{
			boxChoosen = 2;
		}
		else if ( button.gameObject.name.Equals( "box3" ) )
		{
			boxChoosen = 3;
		}

		// Choosing box 2, for example, hides only box 2's sprite and shows only prize2Placeholder.
		this.box1SpriteRenderer.gameObject.SetActive( boxChoosen != 1 );
		this.box2SpriteRenderer.gameObject.SetActive( boxChoosen != 2 );
		this.box3SpriteRenderer.gameObject.SetActive( boxChoosen != 3 );

		this.prize1Placeholder.SetActive( boxChoosen == 1 );
		this.prize2Placeholder.SetActive( boxChoosen == 2 );
		this.prize3Placeholder.SetActive( boxChoosen == 3 );

		float scale1 = (0.75f);
		float scale2 = (0.75f);
		float scale3 = (0.75f);

		GameObject fxOpenGo = Instantiate( this.boxOpenFx, button.gameObject.transform.position, Quaternion.identity ) as GameObject;
		fxOpenGo.transform.parent = this.transform;
		Destroy( fxOpenGo, 4f );

		// idx is the button's position in idxShuffledList, and the slot stored there then selects
		// minigamePrizes[0] or [1].
		if ( button.gameObject.name.Equals( "box1" ) )
		{
			scale1 = 1f;
			idx = 0;
		}
		else if ( button.gameObject.name.Equals( "box2" ) )
		{
			scale2 = 1f;
			idx = 1;
		}
		else
		{
			scale3 = 1f;
			idx = 2;
		}

		this.prize1Placeholder.transform.localScale = scale1 * Vector3.one;
		this.prize2Placeholder.transform.localScale = scale2 * Vector3.one;
		this.prize3Placeholder.transform.localScale = scale3 * Vector3.one;

		// With idxShuffledList [1,2,0] and box 3 chosen, idx is 2, the slot is 0 and the prize is
		// minigamePrizes[0].
		GameManager.MinigamePrize prize = this.minigamePrizes[0];
		if ( this.idxShuffledList[idx] > 0 )
		{
			prize = this.minigamePrizes[1];
		}
		
		// Coins always put the quantity in place of $ in the text. The item cases put it in only
		// when more than one is won, so a single item shows the translation unchanged.
		string feedbackStr = string.Empty;
		switch ( prize.prizeCategory )
		{
			case GameManager.MinigamePrizeCategory.COINS:
				PlayerData.Coins += prize.quantity;
				PlayerData.CoinsEarn += prize.quantity;
				feedbackStr = Translator.Instance.GetText( "minigame_prize_coins" );
				feedbackStr = feedbackStr.Replace( "$", prize.quantity.ToString() );
				break;
			case GameManager.MinigamePrizeCategory.DRAGON_SHURIKEN:
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN].owned = true;
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.DRAGONSHURIKEN].quantity += prize.quantity;
				feedbackStr = Translator.Instance.GetText( "minigame_prize_dragonshuriken" );
				if ( prize.quantity > 1 )
				{
					feedbackStr = feedbackStr.Replace( "$", prize.quantity.ToString() );
				}
				break;
			case GameManager.MinigamePrizeCategory.KUNAI:
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.KUNAI].owned = true;
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.KUNAI].quantity += prize.quantity;
				feedbackStr = Translator.Instance.GetText( "minigame_prize_kunai" );
				if ( prize.quantity > 1 )
				{
					feedbackStr = feedbackStr.Replace( "$", prize.quantity.ToString() );
				}
				break;
			case GameManager.MinigamePrizeCategory.KUNAI_STORN:
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.KUNAI_STORM].owned = true;
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.KUNAI_STORM].quantity += prize.quantity;
				feedbackStr = Translator.Instance.GetText( "minigame_prize_kunaistorm" );
				if ( prize.quantity > 1 )
				{
					feedbackStr = feedbackStr.Replace( "$", prize.quantity.ToString() );
				}
				break;
			case GameManager.MinigamePrizeCategory.LIFES:
				PlayerData.Lifes += prize.quantity;
				// Once lives reach MAX_LIFES or more, the recharge time is set to -1.
				if ( PlayerData.Lifes >= PlayerData.MAX_LIFES )
				{
					PlayerData.LifeRechargeTime = -1f;
				}
				feedbackStr = Translator.Instance.GetText( "minigame_prize_lifes" );
				if ( prize.quantity > 1 )
				{
					feedbackStr = feedbackStr.Replace( "$", prize.quantity.ToString() );
				}
				break;
			case GameManager.MinigamePrizeCategory.SHIELDS:
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.SHIELDS].owned = true;
				InventoryManager.Instance.ScrollItemDictionary[Inventory.SCROLL_CATEGORY.SHIELDS].quantity += prize.quantity;
				feedbackStr = Translator.Instance.GetText( "minigame_prize_shield" );
				if ( prize.quantity > 1 )
				{
					feedbackStr = feedbackStr.Replace( "$", prize.quantity.ToString() );
				}
				break;
			default:
				break;
		}

		// The prize is granted and saved before the reveal delays, so it is kept even if the
		// screen closes before the remaining boxes open.
		PlayerData.Save( LoginManager.instance.PlayerId );
		this.pickTextField.gameObject.SetActive( false );

		this.prizeFeedbackGo.SetActive( true );
		this.prizeFeedbackGo.GetComponentInChildren<UITextField>().text = feedbackStr;

		yield return new WaitForSeconds( 0.8f );
		
		AudioManager.Instance.PlaySound( "BoxLidOpen" );

		// The other two boxes open 0.8 s apart in cyclic order after the chosen one: choosing box
		// 1 opens 2 then 3, box 2 opens 3 then 1, and box 3 opens 1 then 2.
		if ( boxChoosen == 1 )
		{
			this.box2SpriteRenderer.gameObject.SetActive( false );
			this.prize2Placeholder.SetActive( true );
			GameObject fxOpenGo1 = Instantiate( this.boxOpenFx, this.box2Btn.transform.position, Quaternion.identity ) as GameObject;
			fxOpenGo1.transform.parent = this.transform;
			Destroy( fxOpenGo1, 4f );
		}
		else if ( boxChoosen == 2 )
		{
			this.box3SpriteRenderer.gameObject.SetActive( false );
			this.prize3Placeholder.SetActive( true );
			GameObject fxOpenGo1 = Instantiate( this.boxOpenFx, this.box3Btn.transform.position, Quaternion.identity ) as GameObject;
			fxOpenGo1.transform.parent = this.transform;
			Destroy( fxOpenGo1, 4f );
		}
		else
		{
			this.box1SpriteRenderer.gameObject.SetActive( false );
			this.prize1Placeholder.SetActive( true );
			GameObject fxOpenGo1 = Instantiate( this.boxOpenFx, this.box1Btn.transform.position, Quaternion.identity ) as GameObject;
			fxOpenGo1.transform.parent = this.transform;
			Destroy( fxOpenGo1, 4f );
		}

		yield return new WaitForSeconds( 0.8f );
		AudioManager.Instance.PlaySound( "BoxLidOpen" );
		if ( boxChoosen == 1 )
		{
			this.box3SpriteRenderer.gameObject.SetActive( false );
			this.prize3Placeholder.SetActive( true );
			GameObject fxOpenGo1 = Instantiate( this.boxOpenFx, this.box3Btn.transform.position, Quaternion.identity ) as GameObject;
			fxOpenGo1.transform.parent = this.transform;
			Destroy( fxOpenGo1, 4f );
		}
		else if ( boxChoosen == 2 )
		{
			this.box1SpriteRenderer.gameObject.SetActive( false );
			this.prize1Placeholder.SetActive( true );
			GameObject fxOpenGo1 = Instantiate( this.boxOpenFx, this.box1Btn.transform.position, Quaternion.identity ) as GameObject;
			fxOpenGo1.transform.parent = this.transform;
			Destroy( fxOpenGo1, 4f );
		}
		else
		{
			this.box2SpriteRenderer.gameObject.SetActive( false );
			this.prize2Placeholder.SetActive( true );
			GameObject fxOpenGo1 = Instantiate( this.boxOpenFx, this.box2Btn.transform.position, Quaternion.identity ) as GameObject;
			fxOpenGo1.transform.parent = this.transform;
			Destroy( fxOpenGo1, 4f );
		}
	}

	/// <summary>
	/// Not called within this class; it starts the sequence that Update watches. The statistics
	/// clip starts at speed 0 so it holds its first frame until Update releases it, and the box
	/// picker is hidden.
	/// </summary>
	public void PlayEnterAnim()
	{
		this.anim[ this.AnimEnterName ].speed = 1f;
		this.anim.Play( this.AnimEnterName );
		this.statisticsAnim[ this.StatisticsAnimName ].speed = 0f;
		this.statisticsAnim.Play( this.StatisticsAnimName );
		this.prizesGo.SetActive( false );
	}
}
