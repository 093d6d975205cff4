/*
 * Runs the game's 2D UI layer as a state machine over pages: intro, preload, start, worlds,
 * ingame, reward, negative reward, shop and loading. Each page is loaded from Resources when its
 * state is entered, plays its entry animation once on the first exec tick, and is destroyed on
 * exit. Scene changes run in coroutines that fade out, load "empty_scene" or a mission scene, and
 * poll the `loaded` flag that OnLevelWasLoaded sets, then switch State and fade back in. Most
 * popups are created lazily into fields and registered with UIManager, and their Remove methods
 * usually re-enable Scroller input. Tutorials, swipe markers keyed by finger id, flyers and hit
 * effects are all spawned as children of this object, and the static helpers convert screen pixels
 * into the centred, 0.01-scaled UI space that swipe markers use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inherits AddState, State, PrevState and UpdateFSM from FSM_. Pages change only by assigning
/// State, which moves between the enter/exec/exit handler names registered in StartInterface. Most
/// public methods assume a particular page or popup field is already set and dereference it without
/// a null check.
/// </summary>
public class GameInterface : FSM_ 
{
	public Color lifesTxtColor;
	public Color lifesOverMaxTxtColor;
	/// <summary>
	/// Cloned once per StartHitFx2dEffect call; the clone must carry a HitFx2d component and a
	/// child named "flash".
	/// </summary>
	public GameObject hitFx2dPrefab;
	/// <summary>
	/// Cloned by each SwipeFeedback; its default Animation clip plays when the marker is shot.
	/// </summary>
	public GameObject swipeFeedbackPrefab;
	public Sprite ninjaBossSprite;
	public Sprite kunoiciBossSprite;
	
	// Intro & Preload
	public GameObject introPrefab;
	/// <summary>
	/// Cleared to null in OnPreloadExit, so, like introPrefab, it supports only one pass through
	/// the Preload state.
	/// </summary>
	public GameObject preloaderPrefab;
	
	// Gameplay
	protected GameManager gameManager;
	/// <summary>
	/// Looked up by the "MainCamera" tag; used for raycast-to-screen conversion in
	/// ShowSwipeFeedback and to disable weapons on restart.
	/// </summary>
	protected GameCamera gameCamera;
	protected AudioManager audioManager;
	/// <summary>
	/// Filled from the main camera in OnLevelStarted.
	/// </summary>
	protected BombLauncher bombLauncher;
	protected KunaiLauncher kunaiLauncher;
	
	// Pages
	public static int Void = -100;
    public static int StartPage = 0;
	public static int WorldsPage = 1;
	public static int IngamePage = 2;
	public static int RewardPage = 3;
	public static int NegRewardPage = 4;
	public static int ShopPage = 5;
	public static int Intro = 6;
	public static int Preload = 7;
	public static int Loading = 8;
	
	/// <summary>
	/// Shared by every page: each Enter that creates its page object resets it to false, and the
	/// matching Exec sends the entry animation once and sets it true. A page whose object already
	/// exists on Enter keeps the previous value.
	/// </summary>
	private bool enterAnimPlayed;
	
	// UI
	GameObject faderGo;
	/// <summary>
	/// Assigned in InstantiateInterfaceResources; every fade in this class goes through it, so it
	/// must exist before any page or load coroutine runs.
	/// </summary>
	[System.NonSerialized]public FadeController fadeController;
	
	/// <summary>
	/// Created at most once per level on an Energy game over, and destroyed and cleared in
	/// OnIngameExit.
	/// </summary>
	GameObject deathEffectGo;
	/// <summary>
	/// Created by CreateLoading and destroyed at the end of LoadLevel.
	/// </summary>
	GameObject LoadingGo;
	
	// Popups
	GameObject startPageGo;
	GameObject worldsPageGo;
	GameObject hudPageGo;
	GameObject rewardPageGo;
	GameObject rewardNegPageGo;
	GameObject shopPageGo;
	GameObject minigameRewardGo;
	GameObject minigameSaveMePopupGo;
	GameObject dailyRewardPrizePopupGo;
	
	/// <summary>
	/// Each popup field holds at most one live instance: its Create method returns early while the
	/// field is set, and its Delete method destroys the popup and clears the field.
	/// </summary>
	GameObject popupPauseGo;
	GameObject popupQuitConfirmGo;
	GameObject popupQuitConfirmStandardLevelGo;
	GameObject popupRestartConfirmGo;
	GameObject popupQuitConfirmBonusLevelGo;
	GameObject popupSettingsGo;
	GameObject popupPurchaseConfirmGo;
	GameObject popupPurchaseSingleItemConfirmGo;
	GameObject popupNoLivesLeftGo;
	GameObject popupNotEnoughCoinsGo;
	GameObject popupCollectionGo;
	GameObject popupCreditsGo;
	GameObject popupPurchasingFeedbackGo;
	GameObject popupGooglePlayGamesGo;
	GameObject popupGoogleSavedGamesGo;
	GameObject popupGooglePlusConfirmGo;
	GameObject popupMinigameConfirmGo;
	GameObject popupLanguageGo;

	/// <summary>
	/// Created through CreatePopup by the tutorial Show methods; OnPause refuses to open the pause
	/// popup while one of them is the front popup.
	/// </summary>
	GameObject tutorialAvoidHitInnocentsGo;
	GameObject tutorialAvoidWeaponsHitGo;
	
	/// <summary>
	/// The one tutorial opened by ShowTutorial. While it is non-null, OnPause does nothing and
	/// IsTutorialActive returns true; RemoveTutorialPopup clears it.
	/// </summary>
	GameObject tutorialPopupActive;
    
    // converts a point from native pixel space to UI division (e.g. 960x640)
    public static float screenScaleX = Screen.width / 960.0f;
    public static float screenScaleY = Screen.height / 640.0f;
	
    /// <summary>
    /// Cached reciprocals so the conversion multiplies instead of divides; these must be refreshed
    /// whenever screenScaleX/Y change, as SetupUI does.
    /// </summary>
    static private float invScreenScaleX = 1.0f / screenScaleX;
    static private float invScreenScaleY = 1.0f / screenScaleY;

    /// <summary>
    /// Set only in SetupUI. Until it runs, the centre is (0,0) and aspectScale is 0, so
    /// ConvertScreenPosToUiPos returns x = 0 for every point.
    /// </summary>
    static Vector2 screenCenterP;
    static float aspectScale;

    // converts a point from a generic aspect ratio to center relative space (0,0 at screen center)
    public static Vector2 ConvertPosition(Vector2 p)
    {
        // Example: on a 1024x768 screen the centre is (512,384), so the pixel (612,384) becomes
        // (100,0).
        p -= screenCenterP;
        return p;
    }

    // converts a point from a generic screen space expressed in pixels to UI space
    public static Vector2 ConvertScreenPosToUiPos(Vector3 _p)
    {
        // Full trace on 1920x1280 with aspectScale 1: (1920,1280) minus the centre (960,640) gives
        // (960,640); multiplying by the inverse scale 0.5 gives (480,320), and the final 0.01
        // factor gives (4.8,3.2).
        Vector2 p = ConvertPosition(_p);

        // Only x carries aspectScale; y is scaled purely by the 640-unit reference height.
        p.x *= invScreenScaleX * aspectScale;
        p.y *= invScreenScaleY;

        // Maps the 960x640 reference units to local units a hundredth of that size, so the full
        // reference width spans 9.6 units.
        p *= 0.01f;

        return p;
    }
    
    /// <summary>
    /// Must run before any conversion or swipe feedback. It recomputes the centre, the scales and
    /// aspectScale from the current Screen size and UIManager's UI camera, then stretches this
    /// object's x scale by aspectScale.
    /// </summary>
    public void SetupUI()
    {
        screenCenterP = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		
		screenScaleX = Screen.width / 960.0f;
    	screenScaleY = Screen.height / 640.0f;
    	
    	invScreenScaleX = 1.0f / screenScaleX;
    	invScreenScaleY = 1.0f / screenScaleY;
		
        // This is the UI camera's aspect divided by the base aspect. For example, with a base of
        // 960x640 and a 16:9 camera: 640 * 1.778 / 960 ≈ 1.185. When the aspects match, the result
        // is 1.
        aspectScale = UIManager.Instance.baseScreenHeight * UIManager.Instance.UICamera.aspect / UIManager.Instance.baseScreenWidth;

        // Every child (pages, popups, markers, flyers) inherits this horizontal stretch because
        // all of them are parented here.
        transform.localScale = new Vector3(aspectScale*1.0f,1.0f,1.0f);
    }
    
	void Awake()
	{
		// Lets FSM_ do its own setup before the tutorial slot is cleared.
		base.Awake();
		tutorialPopupActive = null;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Refreshes the conversion statics from the real screen and UI camera once this component
		// starts.
		SetupUI();
	}
	
	/// <summary>
	/// Creates the loading overlay once while LoadingGo is null. Its "root/txt" child receives the
	/// translated "loading" string, and a missing prefab just leaves LoadingGo null.
	/// </summary>
	void CreateLoading()
	{
		if(LoadingGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/Loading", typeof(GameObject));
			if(prefab != null)
			{
				LoadingGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(0,0,0), Quaternion.identity);
				LoadingGo.transform.parent = transform;
				LoadingGo.transform.localScale = Vector3.one;
				
				// Requires the prefab to contain root/txt with a UITextField, or this line throws.
				LoadingGo.transform.FindChild("root/txt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("loading");
			}
		}
	}
	
	/// <summary>
	/// Idempotent: the fader is created once and later calls return immediately. The fader is
	/// scaled, and a 1 s fade-in starts at creation.
	/// </summary>
	void InstantiateInterfaceResources()
	{
		if(faderGo != null)
			return;
	
		if(faderGo == null)
        {
            GameObject prefab = (GameObject)Resources.Load("UI/Fader", typeof(GameObject));
            if(prefab != null)
            {
                faderGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(0,0,0), Quaternion.identity);
                faderGo.transform.parent = transform;
				faderGo.transform.localScale = Vector3.one;
				
				float fadeInTime = 1.0f;
				
				// Set fader size
				float widthMultiplier = 240.0f;
				float heightMultiplier = 160.0f;
				
				// Stretches the fader's quad by the same 3:2 ratio (240x160) as the 960x640
				// reference layout so it covers the screen.
				faderGo.GetComponent<FadeController>().fadeGo.transform.localScale = new Vector3(widthMultiplier, heightMultiplier, 1.0f);
				
				fadeController = faderGo.GetComponent<FadeController>();
				fadeController.StartFadeIn(fadeInTime,1.0f);
            }
        }
	}
	
	/// <summary>
	/// One-time setup of the state machine. It needs objects tagged "gameManagers" and "MainCamera"
	/// in the scene; otherwise GetComponent runs on null and throws. The fader is created before
	/// any state so later fades have a controller.
	/// </summary>
	void StartInterface()
	{
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		gameCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameCamera>();
	
		InstantiateInterfaceResources();
		
		// Define states
		AddState(Void, null, null, null);
		AddState(Loading,"OnLoadingEnter", "OnLoadingExec", "OnLoadingExit");
		AddState(StartPage,"StartPageEnter", "StartPageExec", "StartPageExit");
		AddState(WorldsPage,"WorldsPageEnter", "WorldsPageExec", "WorldsPageExit");
		AddState(IngamePage,"OnIngameEnter", "OnIngameExec", "OnIngameExit");
		AddState(RewardPage,"RewardPageEnter", "RewardPageExec", "RewardPageExit");
		AddState(NegRewardPage,"RewardNegativePageEnter", "RewardNegativePageExec", "RewardNegativePageExit");
		AddState(ShopPage,"ShopPageEnter", "ShopPageExec", "ShopPageExit");
		AddState(Intro,"OnIntroEnter", "OnIntroExec", "OnIntroExit");
		AddState(Preload,"OnPreloadEnter", "OnPreloadExec", "OnPreloadExit");
	
		// Go to the initial state
		State = Intro;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Feeds the TimeManager clock into the state machine each frame, so the active state's
		// Exec handler runs once per frame.
		UpdateFSM(TimeManager.GetTime);
	}

	/// <summary>
	/// Live swipe markers keyed by finger id. OnIngameEnter replaces the map, so the drag methods
	/// assume the ingame page has been entered at least once.
	/// </summary>
	Dictionary<string, SwipeFeedback> fingers;

	/// <summary>
	/// A repeated StartDragging call for a finger already tracked is ignored, so the marker stays
	/// where it was first created.
	/// </summary>
	public void StartDragging(string fingerId, Vector2 p)
	{
		if (!fingers.ContainsKey(fingerId))
		{
			// Converts the screen-pixel touch point to UI space before the marker is placed at it.
			fingers.Add (fingerId, new SwipeFeedback(fingerId, GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y)), this));
		}
	}

	/// <summary>
	/// Moves the finger's marker to the converted point. Unknown ids are ignored, and SwipeFeedback
	/// ignores moves after it has been shot.
	/// </summary>
	public void ContinueDragging(string fingerId, Vector2 p)
	{
		if (fingers.ContainsKey(fingerId))
		{
			fingers [fingerId].ContinueDragging(GameInterface.ConvertScreenPosToUiPos(new Vector2(p.x, p.y)));
		}
	}

	/// <summary>
	/// Destroys every marker that has not been shot; shot markers already have a timed Destroy
	/// scheduled by Shot. The map is then replaced with a new empty one rather than changed inside
	/// the loop.
	/// </summary>
	public void ClearAllDrags()
	{
		foreach(KeyValuePair<string, SwipeFeedback> kp in fingers)
		{
			if (!kp.Value.shot)
			{
				kp.Value.Clear();
			}
		}
		
		fingers = new Dictionary<string, SwipeFeedback>();
	}

	/// <summary>
	/// Same rule for a single finger: an unshot marker is destroyed, and the entry is removed in
	/// either case.
	/// </summary>
	public void ClearDrag(string fingerId)
	{
		if (fingers.ContainsKey(fingerId))
		{
			SwipeFeedback sf = fingers[fingerId];
			if (!sf.shot)
			{
				sf.Clear();
			}

			fingers.Remove(fingerId);
		}
	}

	/// <summary>
	/// Ends a finger's drag by shooting its marker. The target defaults to the marker's current
	/// world position; if a ray from startPos along dir hits the shuriken input layer, the hit
	/// point is projected to the screen and converted to UI space instead.
	/// </summary>
	public void ShowSwipeFeedback(string fingerId, Vector3 startPos, Vector3 dir)
	{
		if (fingers.ContainsKey(fingerId))
		{
			SwipeFeedback sf = fingers[fingerId];
			Vector3 target = sf.feedbackGo.transform.position;
			
			RaycastHit hit2;
			// Infinite range; only colliders in ShurikenInputController.layerMask count.
			if (Physics.Raycast(startPos, dir, out hit2, float.PositiveInfinity, ShurikenInputController.layerMask))
			{
				target = gameCamera.camera.WorldToScreenPoint(hit2.point);
				target = ConvertScreenPosToUiPos(new Vector2(target.x, target.y));
			}
			
			sf.Shot(target);
			// Removing the entry hands the marker's lifetime over to the Destroy timer started in
			// Shot.
			fingers.Remove(fingerId);
		}
	}
	
	
	/// <summary>
	/// One on-screen marker per finger. `shot` separates a marker that is still following the
	/// finger from one that has been released and is animating out.
	/// </summary>
	class SwipeFeedback
	{
		public GameObject feedbackGo;
		public bool shot;
		GameInterface interfaces;
		string fingerId;

		public SwipeFeedback(string _fingerId, Vector2 p, GameInterface _interfaces)
		{
			interfaces = _interfaces;

			// The marker is cloned from the owning interface's prefab and parented to it, so it
			// lives in UI local space.
			feedbackGo = (GameObject) GameObject.Instantiate(interfaces.swipeFeedbackPrefab);
			feedbackGo.transform.parent = interfaces.transform;
			feedbackGo.transform.localScale = Vector3.one;
			// Fixed local z of 0.01 keeps every marker at the same depth relative to the UI root.
			feedbackGo.transform.localPosition = new Vector3(p.x, p.y, 0.01f);
			feedbackGo.transform.localRotation = Quaternion.identity;


			fingerId = _fingerId;
		}

		public void ContinueDragging(Vector2 p)
		{
			if (shot)
			{
				return ;
			}
			feedbackGo.transform.localPosition = new Vector3(p.x, p.y, 0.01f);
		}

		public void Clear()
		{
			GameObject.Destroy (feedbackGo);
		}

		/// <summary>
		/// Marks the marker shot, detaches it from the UI root and places it at pos. It then plays
		/// its default clip forward at normal speed and schedules destruction 2.5 s later.
		/// </summary>
		public void Shot(Vector3 pos)
		{
			shot = true;
			// Unparenting first means the following position assignment is not affected by the
			// root's aspect stretch.
			feedbackGo.transform.parent = null;
			feedbackGo.transform.position = pos;
			
			Animation anim = feedbackGo.GetComponent<Animation>();
			
			// Forces the clip's speed to 1 so it plays forward regardless of the speed stored in
			// the prefab.
			anim[anim.clip.name].speed = 1;
			anim.Play();
			
			GameObject.Destroy (feedbackGo, 2.5f);
		}
	}

	#region STATES ROUTINES
	#region ========================================= Popups =========================================================================
	
	/// <summary>
	/// Unlike the dedicated Create methods, this always instantiates a new instance. Callers
	/// overwrite their field with it, so an earlier instance must be removed first. It returns null
	/// when the resource is missing; the instance starts inactive.
	/// </summary>
	GameObject CreatePopup(string resPath, Vector3 pos)
	{
		GameObject popupGo = null;
		
		GameObject prefab = (GameObject)Resources.Load(resPath, typeof(GameObject));
		if(prefab != null)
		{
			// pos is a world position given before parenting, so the resulting local position
			// depends on this object's transform.
			popupGo = (GameObject)GameObject.Instantiate(prefab, pos, Quaternion.identity);
			popupGo.transform.parent = transform;
			popupGo.SetActive(false);
		}
		
		return popupGo;
	}

	/// <summary>
	/// Destroys the given popup if it exists. The caller's own field still refers to the destroyed
	/// object; Unity's == treats that object as null once destruction completes.
	/// </summary>
	void DeletePopup(GameObject popupGo)
	{
		if(popupGo != null)
		{
			Destroy(popupGo);
			popupGo = null;
		}
	}

	// Pause.
	void CreatePopupPause()
	{
		// Lazily creates the pause popup inactive. Activating and ordering it is left to
		// UIManager.AddPopup and its PlayEnterAnim.
		if(popupPauseGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupPause", typeof(GameObject));
			if(prefab != null)
			{
				popupPauseGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupPauseGo.transform.parent = transform;
				popupPauseGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupPause()
	{
		if(popupPauseGo != null)
		{	
			Destroy(popupPauseGo);
			popupPauseGo = null;
		}
	}
	
	// QuitConfirm.
	void CreatePopupQuitConfirm()
	{
		if(popupQuitConfirmGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupQuitConfirm", typeof(GameObject));
			if(prefab != null)
			{
				popupQuitConfirmGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupQuitConfirmGo.transform.parent = transform;
				popupQuitConfirmGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupQuitConfirm()
	{
		if(popupQuitConfirmGo != null)
		{	
			Destroy(popupQuitConfirmGo);
			popupQuitConfirmGo = null;
		}
	}

	// QuitConfirm Standard Level.
	void CreatePopupQuitConfirmStandardLevel()
	{
		// Unlike the other lazy popups, this one is left active after instantiation.
		if(popupQuitConfirmStandardLevelGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupQuitConfirmStandardLevel", typeof(GameObject));
			if(prefab != null)
			{
				popupQuitConfirmStandardLevelGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupQuitConfirmStandardLevelGo.transform.parent = transform;
			}
		}
	}
	
	void DeletePopupQuitConfirmStandardLevel()
	{
		if(popupQuitConfirmStandardLevelGo != null)
		{	
			Destroy(popupQuitConfirmStandardLevelGo);
			popupQuitConfirmStandardLevelGo = null;
		}
	}

	// Restart Confirm.
	void CreatePopupRestartConfirm()
	{
		if(popupRestartConfirmGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupRestartConfirm", typeof(GameObject));
			if(prefab != null)
			{
				popupRestartConfirmGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupRestartConfirmGo.transform.parent = transform;
				popupRestartConfirmGo.SetActive(false);
			}
		}
	}
	void DeletePopupRestartConfirm()
	{
		if(popupRestartConfirmGo != null)
		{	
			Destroy(popupRestartConfirmGo);
			popupRestartConfirmGo = null;
		}
	}

	// QuitConfirm Bonus Level.
	void CreatePopupQuitConfirmBonusLevel()
	{
		if(popupQuitConfirmBonusLevelGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupQuitConfirmBonusLevel", typeof(GameObject));
			if(prefab != null)
			{
				popupQuitConfirmBonusLevelGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupQuitConfirmBonusLevelGo.transform.parent = transform;
				popupQuitConfirmBonusLevelGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupQuitConfirmBonusLevel()
	{
		if(popupQuitConfirmBonusLevelGo != null)
		{	
			Destroy(popupQuitConfirmBonusLevelGo);
			popupQuitConfirmBonusLevelGo = null;
		}
	}

	// Settings.
	void CreatePopupSettings()
	{
		if(popupSettingsGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupSettings", typeof(GameObject));
			if(prefab != null)
			{
				popupSettingsGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupSettingsGo.transform.parent = transform;
				popupSettingsGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupSettings()
	{
		if(popupSettingsGo != null)
		{	
			Destroy(popupSettingsGo);
			popupSettingsGo = null;
		}
	}

	// Purchase Confirm.
	void CreatePopupPurchaseConfirm()
	{
		if(popupPurchaseConfirmGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupPurchaseConfirm", typeof(GameObject));
			if(prefab != null)
			{
				// Placed at z 0.35 rather than 0, which changes its depth against the page behind
				// it; the single-item variant uses the same offset.
				popupPurchaseConfirmGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(0,0,0.35f), Quaternion.identity);
				popupPurchaseConfirmGo.transform.parent = transform;
				popupPurchaseConfirmGo.SetActive(false);
			}
		}
	}	
	
	void DeletePopupPurchaseConfirm()
	{
		if(popupPurchaseConfirmGo != null)
		{	
			Destroy(popupPurchaseConfirmGo);
			popupPurchaseConfirmGo = null;
		}
	}
	
	void CreatePopupPurchaseSingleItemConfirm()
	{
		if(popupPurchaseSingleItemConfirmGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupPurchaseItemConfirm", typeof(GameObject));
			if(prefab != null)
			{
				popupPurchaseSingleItemConfirmGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(0,0,0.35f), Quaternion.identity);
				popupPurchaseSingleItemConfirmGo.transform.parent = transform;
				popupPurchaseSingleItemConfirmGo.SetActive(false);
			}
		}
	}	
	
	void DeletePopupPurchaseSingleItemConfirm()
	{
		if(popupPurchaseSingleItemConfirmGo != null)
		{	
			Destroy(popupPurchaseSingleItemConfirmGo);
			popupPurchaseSingleItemConfirmGo = null;
		}
	}

	// No Lives Left.
	void CreatePopupNoLivesLeft()
	{
		if(popupNoLivesLeftGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupNoLivesLeft", typeof(GameObject));
			if(prefab != null)
			{
				popupNoLivesLeftGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupNoLivesLeftGo.transform.parent = transform;
				popupNoLivesLeftGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupNoLivesLeft()
	{
		if(popupNoLivesLeftGo != null)
		{	
			Destroy(popupNoLivesLeftGo);
			popupNoLivesLeftGo = null;
		}
	}
	
	// Not enough Coins.
	void CreatePopupNotEnoughCoins()
	{
		if(popupNotEnoughCoinsGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupNotEnoughCoins", typeof(GameObject));
			if(prefab != null)
			{
				popupNotEnoughCoinsGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupNotEnoughCoinsGo.transform.parent = transform;
				popupNotEnoughCoinsGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupNotEnoughCoins()
	{
		if(popupNotEnoughCoinsGo != null)
		{	
			Destroy(popupNotEnoughCoinsGo);
			popupNotEnoughCoinsGo = null;
		}
	}
	
	
	// Collection.
	void CreatePopupCollection()
	{
		if(popupCollectionGo == null)
		{
			// The collection popup uses the ShopCollectionFrame prefab and sits at z 0.1.
			GameObject prefab = (GameObject)Resources.Load("UI/ShopCollectionFrame", typeof(GameObject));
			if(prefab != null)
			{
				popupCollectionGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(0,0,0.1f), Quaternion.identity);
				popupCollectionGo.transform.parent = transform;
				popupCollectionGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupCollection()
	{
		if(popupCollectionGo != null)
		{	
			Destroy(popupCollectionGo);
			popupCollectionGo = null;
		}
	}
	
	

	// PurchasingFeedback 
	void CreatePopupPurchasingFeedback()
	{
		if(popupPurchasingFeedbackGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupPurchasingFeedback", typeof(GameObject));
			if(prefab != null)
			{
				popupPurchasingFeedbackGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupPurchasingFeedbackGo.transform.parent = transform;
				// Reset to unit scale so the aspect stretch comes only from the parent.
				popupPurchasingFeedbackGo.transform.localScale = Vector3.one;
				popupPurchasingFeedbackGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupPurchasingFeedback()
	{
		if(popupPurchasingFeedbackGo != null)
		{	
			Destroy(popupPurchasingFeedbackGo);
			popupPurchasingFeedbackGo = null;
		}
	}

	// Google Saved Games.
	void CreatePopupGoogleSavedGames()
	{
		if(popupGoogleSavedGamesGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupSaveGame", typeof(GameObject));
			if(prefab != null)
			{
				popupGoogleSavedGamesGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupGoogleSavedGamesGo.transform.parent = transform;
				popupGoogleSavedGamesGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupGoogleSavedGames()
	{
		if(popupGoogleSavedGamesGo != null)
		{	
			Destroy(popupGoogleSavedGamesGo);
			popupGoogleSavedGamesGo = null;
		}
	}

	// Minigame Confirm.
	void CreatePopupMinigameConfirm()
	{
		if(popupMinigameConfirmGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupMinigameConfirm", typeof(GameObject));
			if(prefab != null)
			{
				popupMinigameConfirmGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupMinigameConfirmGo.transform.parent = transform;
				popupMinigameConfirmGo.SetActive(false);
			}
		}
	}
	
	void DeletePopupMinigameConfirm()
	{
		if(popupMinigameConfirmGo != null)
		{	
			Destroy(popupMinigameConfirmGo);
			popupMinigameConfirmGo = null;
		}
	}
	
	
	/// <summary>
	/// Opens the pause popup only when nothing else already owns the screen. Flyers are hidden as
	/// soon as the game has started, even when a later check returns, and OnResume shows them
	/// again.
	/// </summary>
	void OnPause()
	{
		if(!GameManager.GameStarted)
			return;

		UIManager.Instance.HideFlyers();
		// An open tutorial or the minigame save-me popup blocks pausing entirely.
		if(tutorialPopupActive != null)
			return;

		if(minigameSaveMePopupGo != null)
			return;

		// If there is a popup open..		
		if(UIManager.Instance.FrontPopup != null)
		{
			// If popup is Google, save game..
			if(UIManager.Instance.FrontPopup == popupGoogleSavedGamesGo ||
			   (popupGooglePlayGamesGo != null && UIManager.Instance.FrontPopup == popupGooglePlayGamesGo) || 
			   UIManager.Instance.FrontPopup == popupPauseGo || UIManager.Instance.FrontPopup == popupQuitConfirmGo ||
			   UIManager.Instance.FrontPopup == popupQuitConfirmStandardLevelGo || UIManager.Instance.FrontPopup == popupRestartConfirmGo ||
			   UIManager.Instance.FrontPopup == popupQuitConfirmBonusLevelGo || UIManager.Instance.FrontPopup == popupSettingsGo ||
			   UIManager.Instance.FrontPopup == tutorialAvoidHitInnocentsGo || UIManager.Instance.FrontPopup == tutorialAvoidWeaponsHitGo)
			{
				// These front popups either are the pause flow itself or already pause the game,
				// so a second pause popup is not stacked on them.
				return;
			}
		}
		
		// Create PausePopup.
		CreatePopupPause();
		// The Create call is a no-op if the pause popup already exists, so repeated pauses reuse
		// it.
		UIManager.Instance.AddPopup(popupPauseGo);
		popupPauseGo.GetComponent<PopupPause>().PlayEnterAnim();
	}

	/// <summary>
	/// Tears down the pause popup and every confirm popup that can be opened from it, in one step.
	/// Flyers are always shown again; the rest runs only if a pause popup exists.
	/// </summary>
	void OnResume()
	{
		UIManager.Instance.ShowFlyers();
		if(popupPauseGo == null)
			return;
			
		// Delete all popups that be inside the PausePopup.
		UIManager.Instance.RemovePopup(popupPauseGo);
		DeletePopupPause();
		
		// RemovePopup is called even when a field is null, because any of these confirm popups may
		// not have been opened.
		UIManager.Instance.RemovePopup(popupQuitConfirmGo);
		DeletePopupQuitConfirm();

		UIManager.Instance.RemovePopup(popupQuitConfirmStandardLevelGo);
		DeletePopupQuitConfirmStandardLevel();

		UIManager.Instance.RemovePopup(popupRestartConfirmGo);
		DeletePopupRestartConfirm();
		
		UIManager.Instance.RemovePopup(popupQuitConfirmBonusLevelGo);
		DeletePopupQuitConfirmBonusLevel();

		// The resume sound uses the pause-safe player and is played only on the ingame page.
		if(State == IngamePage)
		{
			AudioManager.Instance.PlaySoundDuringPause("PopUp");
		}
	}
	
	// Google Plus.
	public void ShowGooglePlusConfirmPopup()
	{
		GameObject prefab = (GameObject)Resources.Load("UI/PopupGooglePlusConfirm", typeof(GameObject));
		if(prefab != null)
		{
			popupGooglePlusConfirmGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
			popupGooglePlusConfirmGo.transform.parent = transform;
			popupGooglePlusConfirmGo.SetActive(false);

			Scroller.ScrollersInputEnabled = false;

			PopupGooglePlusConfirm pgpc = popupGooglePlusConfirmGo.GetComponent<PopupGooglePlusConfirm>();
			
			UIManager.Instance.AddPopup(popupGooglePlusConfirmGo);
			pgpc.PlayEnterAnim();
		}
	}
	
	/// <summary>
	/// Requires ShowGooglePlusConfirmPopup to have run. The exit animation is started, then the
	/// popup is unregistered and destroyed in the same call.
	/// </summary>
	public void RemoveGooglePlusConfirmPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		
		PopupGooglePlusConfirm pgpc = popupGooglePlusConfirmGo.GetComponent<PopupGooglePlusConfirm>();
		
		pgpc.PlayExitAnim();
		UIManager.Instance.RemovePopup(popupGooglePlusConfirmGo);
		Destroy(popupGooglePlusConfirmGo);
	}
	
	// Quit Confirm.
	public void ShowQuitConfirmPopup()
	{
		CreatePopupQuitConfirm();
		UIManager.Instance.AddPopup(popupQuitConfirmGo);
		popupQuitConfirmGo.GetComponent<PopupQuitConfirm>().pausing = false;
		popupQuitConfirmGo.GetComponent<PopupQuitConfirm>().PlayEnterAnim();
	}

	/// <summary>
	/// Pausing variant: the true argument to AddPopup matches `pausing` = true on the popup, so
	/// both sides agree the game is paused behind it.
	/// </summary>
	public void ShowQuitConfirmPopupWithPause()
	{
		CreatePopupQuitConfirm();

		UIManager.Instance.AddPopup(popupQuitConfirmGo, true);
		popupQuitConfirmGo.GetComponent<PopupQuitConfirm>().pausing = true;
		popupQuitConfirmGo.GetComponent<PopupQuitConfirm>().PlayEnterAnim();
	}
	
	/// <summary>
	/// Closes the quit confirm and goes back to the pause popup by replaying its entry animation.
	/// CreatePopupPause recreates the pause popup if it was destroyed, but does not register it
	/// with UIManager again.
	/// </summary>
	public void RemoveQuitConfirmPopup()
	{
		UIManager.Instance.RemovePopup(popupQuitConfirmGo);
		DeletePopupQuitConfirm();
		
		CreatePopupPause();
		popupPauseGo.GetComponent<PopupPause>().PlayEnterAnim();
	}

	// Quit Confirm Standard Level.
	public void ShowQuitConfirmStandardLevelPopup()
	{
		CreatePopupQuitConfirmStandardLevel();
		UIManager.Instance.AddPopup(popupQuitConfirmStandardLevelGo);
		popupQuitConfirmStandardLevelGo.GetComponent<PopupQuitConfirm>().pausing = false;
		popupQuitConfirmStandardLevelGo.GetComponent<PopupQuitConfirm>().PlayEnterAnim();
	}
	
	/// <summary>
	/// Same return-to-pause pattern as RemoveQuitConfirmPopup, for the standard-level quit confirm.
	/// </summary>
	public void RemoveQuitConfirmStandardLevelPopup()
	{
		UIManager.Instance.RemovePopup(popupQuitConfirmStandardLevelGo);
		DeletePopupQuitConfirmStandardLevel();
		
		CreatePopupPause();
		popupPauseGo.GetComponent<PopupPause>().PlayEnterAnim();
	}

	// Restart Confirm.
	public void ShowRestartConfirmPopup()
	{
		CreatePopupRestartConfirm();
		UIManager.Instance.AddPopup(popupRestartConfirmGo);
		popupRestartConfirmGo.GetComponent<PopupRestartConfirm>().PlayEnterAnim();
	}
	
	/// <summary>
	/// Same return-to-pause pattern for the restart confirm.
	/// </summary>
	public void RemoveRestartConfirmPopup()
	{
		UIManager.Instance.RemovePopup(popupRestartConfirmGo);
		DeletePopupRestartConfirm();
	
		CreatePopupPause();
		popupPauseGo.GetComponent<PopupPause>().PlayEnterAnim();
	}

	// Quit Confirm Bonus Level.
	public void ShowQuitConfirmBonusLevelPopup()
	{
		CreatePopupQuitConfirmBonusLevel();
		UIManager.Instance.AddPopup(popupQuitConfirmBonusLevelGo);
		popupQuitConfirmBonusLevelGo.GetComponent<PopupQuitConfirm>().pausing = false;
		popupQuitConfirmBonusLevelGo.GetComponent<PopupQuitConfirm>().PlayEnterAnim();
	}
	
	/// <summary>
	/// Same return-to-pause pattern for the bonus-level quit confirm.
	/// </summary>
	public void RemoveQuitConfirmBonusLevelPopup()
	{
		UIManager.Instance.RemovePopup(popupQuitConfirmBonusLevelGo);
		DeletePopupQuitConfirmBonusLevel();
		
		CreatePopupPause();
		popupPauseGo.GetComponent<PopupPause>().PlayEnterAnim();
	}
	
	

	// Language Popup.

	public void ShowLanguagePopup()
	{
		// Creates a new instance on every call through CreatePopup and registers it.
		popupLanguageGo = CreatePopup("UI/PopupChooseLanguage", new Vector3(0,0,0));
		
		UIManager.Instance.AddPopup(popupLanguageGo);
	}

	/// <summary>
	/// Requires the start page to exist: after the popup closes, the start page's flag is refreshed
	/// to the newly chosen language.
	/// </summary>
	public void RemoveLanguagePopup()
	{
		UIManager.Instance.RemovePopup(popupLanguageGo);
		DeletePopup(popupLanguageGo);
		startPageGo.GetComponent<StartPageController>().UpdateLanguageFlag();
	}

	// Tutorial.
	public void ShowTutorialAvoidHitInnocentsPopup()
	{
		// Opening either tutorial popup pauses the game clock through TimeSource.Pause; these
		// Remove methods do not call Resume.
		tutorialAvoidHitInnocentsGo = CreatePopup("UI/TUTORIAL/TutorialAvoidHitInnocents", new Vector3(0,0,0));
		UIManager.Instance.AddPopup(tutorialAvoidHitInnocentsGo, false);
		TimeManager.Instance.TimeSource.Pause();
	}
	
	public void RemoveTutorialAvoidHitInnocentsPopup()
	{
		UIManager.Instance.RemovePopup(tutorialAvoidHitInnocentsGo);
		DeletePopup(tutorialAvoidHitInnocentsGo);
	}

	public void ShowTutorialAvoidWeaponsHitPopup()
	{
		tutorialAvoidWeaponsHitGo = CreatePopup("UI/TUTORIAL/TutorialAvoidWeaponsHit", new Vector3(0,0,0));
		UIManager.Instance.AddPopup(tutorialAvoidWeaponsHitGo, false);
		TimeManager.Instance.TimeSource.Pause();
	}
	
	public void RemoveTutorialAvoidWeaponsHitPopup()
	{
		UIManager.Instance.RemovePopup(tutorialAvoidWeaponsHitGo);
		DeletePopup(tutorialAvoidWeaponsHitGo);
	}
	
	// No Lives Left.
	public void ShowNoLivesLeftPopup()
	{
		// Scroller input is disabled for as long as the popup is open; RemoveNoLifesLeftPopup
		// turns it back on.
		Scroller.ScrollersInputEnabled = false;
		CreatePopupNoLivesLeft();
		
		UIManager.Instance.AddPopup(popupNoLivesLeftGo);
		popupNoLivesLeftGo.GetComponent<PopupNoLifesLeft>().PlayEnterAnim();
	}
	
	public void RemoveNoLifesLeftPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupNoLivesLeftGo);
		DeletePopupNoLivesLeft();
	}
	
	// Not enough Coins.
	public void ShowNotEnoughCoinsPopup()
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupNotEnoughCoins();
		
		UIManager.Instance.AddPopup(popupNotEnoughCoinsGo);
		popupNotEnoughCoinsGo.GetComponent<PopupNotEnoughCoins>().PlayEnterAnim();
	}
	
	public void RemoveNotEnoughCoinsPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupNotEnoughCoinsGo);
		DeletePopupNotEnoughCoins();
	}
	
	// Settings.
	public void ShowSettingsPopupWithPause()
	{
		// Pausing variant used when settings are reopened from the How To Play tutorial and from
		// the pause flow.
		Scroller.ScrollersInputEnabled = false;
		CreatePopupSettings();
		
		UIManager.Instance.AddPopup(popupSettingsGo, true);
		popupSettingsGo.GetComponent<PopupSettings>().pausing = true;
		popupSettingsGo.GetComponent<PopupSettings>().PlayEnterAnim();
	}

	public void ShowSettingsPopup()
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupSettings();
		
		UIManager.Instance.AddPopup(popupSettingsGo);
		popupSettingsGo.GetComponent<PopupSettings>().pausing = false;
		popupSettingsGo.GetComponent<PopupSettings>().PlayEnterAnim();
	}
	
	/// <summary>
	/// Closes settings and restores scroller input. The pause popup's entry animation replays only
	/// if the pause popup exists and is active, so settings opened outside the pause flow simply
	/// close.
	/// </summary>
	public void RemoveSettingsPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupSettingsGo);
		DeletePopupSettings();

		// If not coming from Credits popup, back to Pause popup.
		if(popupPauseGo != null && popupPauseGo.activeSelf)
		{
			popupPauseGo.GetComponent<PopupPause>().PlayEnterAnim();
		}
	}

	// Purchase.
	public void ShowPurchaseConfirmPopup(Inventory.ShurikenItem item)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupPurchaseConfirm();
		
		PopupPurchaseConfirm ppsi = popupPurchaseConfirmGo.GetComponent<PopupPurchaseConfirm>();
		ppsi.SetItem(item);
		UIManager.Instance.AddPopup(popupPurchaseConfirmGo);
		ppsi.PlayEnterAnim();
	}
	
	public void ShowPurchaseConfirmPopup(Inventory.ScrollItem item)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupPurchaseConfirm();
		
		PopupPurchaseConfirm ppsi = popupPurchaseConfirmGo.GetComponent<PopupPurchaseConfirm>();
		ppsi.SetItem(item);
		UIManager.Instance.AddPopup(popupPurchaseConfirmGo);
		ppsi.PlayEnterAnim();
	}

	public void ShowPurchaseConfirmPopup(Inventory.ElixirItem item)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupPurchaseConfirm();
		
		PopupPurchaseConfirm ppsi = popupPurchaseConfirmGo.GetComponent<PopupPurchaseConfirm>();
		ppsi.SetItem(item);
		UIManager.Instance.AddPopup(popupPurchaseConfirmGo);
		ppsi.PlayEnterAnim();
	}
	
	public void RemovePurchaseConfirmPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupPurchaseConfirmGo);
		DeletePopupPurchaseConfirm();
	}
	
	/// <summary>
	/// Uses a different prefab from ShowPurchaseConfirmPopup but the same PopupPurchaseConfirm
	/// component to show a single item.
	/// </summary>
	public void ShowPurchaseSingleItemConfirmPopup(Inventory.ElixirItem item)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupPurchaseSingleItemConfirm();
		
		PopupPurchaseConfirm ppsi = popupPurchaseSingleItemConfirmGo.GetComponent<PopupPurchaseConfirm>();
		ppsi.SetItem(item);
		UIManager.Instance.AddPopup(popupPurchaseSingleItemConfirmGo);
		ppsi.PlayEnterAnim();
	}
	
	public void ShowPurchaseSingleItemConfirmPopup(Inventory.ShurikenCollection item)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupPurchaseSingleItemConfirm();
		
		PopupPurchaseConfirm ppsi = popupPurchaseSingleItemConfirmGo.GetComponent<PopupPurchaseConfirm>();
		ppsi.SetItem(item);
		UIManager.Instance.AddPopup(popupPurchaseSingleItemConfirmGo);
		ppsi.PlayEnterAnim();
	}
	
	public void RemovePurchaseSingleItemConfirmPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupPurchaseSingleItemConfirmGo);
		DeletePopupPurchaseSingleItemConfirm();
	}
	
	// Collection.
	public void ShowCollectionPopup(Inventory.SHURIKEN_FAMILY shurikenFamily, Inventory.SHURIKEN_ID shurikenId, float delay)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupCollection();
		
		UIManager.Instance.AddPopup(popupCollectionGo);
		ShopCollectionPopup scp = popupCollectionGo.GetComponent<ShopCollectionPopup>();
		scp.SetupCollection(shurikenFamily, shurikenId);
		scp.PlayEnterAnim(delay);
	}

	/// <summary>
	/// Requires the shop page: after the collection popup closes, the shop scroller is refreshed.
	/// </summary>
	public void RemoveCollectionPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupCollectionGo);
		DeletePopupCollection();
		GetShopPageController().RefreshScroller();
	}
	
	// Credits.
	
	// Instantiate.
	public void InstantiateCreditsPopup()
	{
		// Created once, at unit scale and inactive; the Show and Remove methods depend on this
		// field.
		if(popupCreditsGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/Credits", typeof(GameObject));
			if(prefab != null)
			{
				popupCreditsGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupCreditsGo.transform.parent = transform;
				popupCreditsGo.transform.localScale = Vector3.one;
				popupCreditsGo.SetActive(false);
			}
		}
	}

	// Show.
	public void ShowCreditsPopup()
	{
		InstantiateCreditsPopup();

		UIManager.Instance.AddPopup(popupCreditsGo);
		popupCreditsGo.GetComponent<PopupCredits>().PlayEnterAnim();
	}

	// Remove.
	public void RemoveCreditsPopup()
	{
		popupCreditsGo.GetComponent<PopupCredits>().PlayExitAnim();
		UIManager.Instance.RemovePopup(popupCreditsGo);

		// If not coming from Pause popup, back to Settings popup.
		if(popupSettingsGo == null)
		{
			CreatePopupSettings();
		}
		
		popupSettingsGo.GetComponent<PopupSettings>().PlayEnterAnim();
		Destroy(popupCreditsGo);
		popupCreditsGo = null;
	}

	// PurchasingFeedback
	public void ShowPurchasingFeedbackPopup(Inventory.CoinPackItem item)
	{
		Scroller.ScrollersInputEnabled = false;
		CreatePopupPurchasingFeedback();
		
		UIManager.Instance.AddPopup(popupPurchasingFeedbackGo);
		popupPurchasingFeedbackGo.GetComponent<PopupPurchasingFeedback>().Setup(item);
		popupPurchasingFeedbackGo.GetComponent<PopupPurchasingFeedback>().PlayEnterAnim();
	}
	
	/// <summary>
	/// Success path: restores input, closes the feedback popup and passes the SKU to the shop page.
	/// The shop page must therefore be open.
	/// </summary>
	public void OnProductPurchaseCompleted(string SKU)
	{
		Scroller.ScrollersInputEnabled = true;
		RemovePurchasingFeedbackPopup();
		GetShopPageController().OnPurchasedItem(SKU);
	}
	
	/// <summary>
	/// Failure path: the popup stays open with the failure message. Its RemoveTimer is set five
	/// TimeManager units ahead; for example, a failure at GetTime 12.0 gives RemoveTimer 17.0.
	/// </summary>
	public void OnProductPurchaseFailed(string msg)
	{
		Scroller.ScrollersInputEnabled = true;
		popupPurchasingFeedbackGo.GetComponent<PopupPurchasingFeedback>().UpdateFeedback(msg);
		popupPurchasingFeedbackGo.GetComponent<PopupPurchasingFeedback>().RemoveTimer = TimeManager.GetTime + 5;
	}
	
	public void RemovePurchasingFeedbackPopup()
	{
		Scroller.ScrollersInputEnabled = true;
		UIManager.Instance.RemovePopup(popupPurchasingFeedbackGo);
		DeletePopupPurchasingFeedback();
	}
	
	// Google Play Games
	
	// Instantiate.
	private void InstantiateGooglePlayGamesPopup()
	{
		if(popupGooglePlayGamesGo == null)
		{
			GameObject prefab = (GameObject)Resources.Load("UI/PopupGooglePlayGames", typeof(GameObject));
			if(prefab != null)
			{
				popupGooglePlayGamesGo = (GameObject)GameObject.Instantiate(prefab, new Vector3(), Quaternion.identity);
				popupGooglePlayGamesGo.transform.parent = transform;
				popupGooglePlayGamesGo.SetActive(false);
			}
		}
	}

	// Show.
	public void ShowGooglePlayGamesPopup()
	{
		// Always shown as pausing, with the flag on both the popup and AddPopup.
		InstantiateGooglePlayGamesPopup();
		popupGooglePlayGamesGo.GetComponent<PopupGooglePlayGames>().pausing = true;
		UIManager.Instance.AddPopup(popupGooglePlayGamesGo, true);
		popupGooglePlayGamesGo.GetComponent<PopupGooglePlayGames>().PlayEnterAnim();
	}
	
	// Remove.
	public void RemoveGooglePlayGamesPopup()
	{
		popupGooglePlayGamesGo.GetComponent<PopupGooglePlayGames>().PlayExitAnim();
		UIManager.Instance.RemovePopup(popupGooglePlayGamesGo);

		Destroy(popupGooglePlayGamesGo);
		popupGooglePlayGamesGo = null;
	}

	// Google Saved Games
	public void ShowGoogleSavedGamesPopup(Dictionary<string, string> gameSavedData)
	{
		if(tutorialPopupActive != null)
		{
			RemoveTutorialPopup(tutorialPopupActive.GetComponent<TutorialPopup>().tutorialType, tutorialPopupActive);
		}

		UIManager.Instance.ClearsPopups();
		
		// Resume is called repeatedly until IsPaused turns false, so several stacked Pause calls
		// are all undone before the pausing popup is added.
		while(TimeManager.Instance.TimeSource.IsPaused) 
			TimeManager.Instance.TimeSource.Resume();
		
		CreatePopupGoogleSavedGames();
		popupGoogleSavedGamesGo.GetComponent<PopupGoogleSavedGames>().pausing = true;
		// localGame is this device's progress from PlayerData; cloudGame is the dictionary passed
		// in by the caller.
		popupGoogleSavedGamesGo.GetComponent<PopupGoogleSavedGames>().localGame = PlayerData.GetGameProgress();
		UIManager.Instance.AddPopup(popupGoogleSavedGamesGo, true);
		popupGoogleSavedGamesGo.GetComponent<PopupGoogleSavedGames>().cloudGame = gameSavedData;
		popupGoogleSavedGamesGo.GetComponent<PopupGoogleSavedGames>().PlayEnterAnim();
	}
	
	public void RemoveGoogleSavedGamesPopup()
	{
		popupGoogleSavedGamesGo.GetComponent<PopupGoogleSavedGames>().PlayExitAnim();
		UIManager.Instance.RemovePopup(popupGoogleSavedGamesGo);
		DeletePopupGoogleSavedGames();
	}
	
	//=============== Manage FLYERS
	public GameObject AddFlyer(string name, Vector3 pos, float duration)
	{
		GameObject prefab = (GameObject)Resources.Load(name, typeof(GameObject));
		// A missing resource leaves prefab null and Instantiate throws.
		GameObject fo = (GameObject) Instantiate(prefab,pos, Quaternion.identity);
		fo.transform.parent = this.transform;
		fo.transform.localScale = Vector3.one;
		fo.transform.localPosition = pos;
		
		if(fo.GetComponent<Animation>() != null)
		{
			fo.GetComponent<Animation>().Play();
		}
		
		Destroy(fo, duration);
		UIManager.Instance.AddFlyer(fo);
		
		return fo;
	}
	
	//=============== MANAGE TUTORIALS
	public bool IsTutorialActive()
	{
		return (tutorialPopupActive != null);
	}
	
	/// <summary>
	/// Opens the tutorial prefab for the given type, unless the saved-games popup is up. It then
	/// pauses the clock and disables scrollers until RemoveTutorialPopup. Types without a case fall
	/// back to "TutorialPhase1".
	/// </summary>
	public void ShowTutorial(GameManager.TutorialType _tutorialType)
	{
		if(popupGoogleSavedGamesGo != null)
			return;

		string tutorialName = "TutorialPhase1";
		bool removeSettingsAndResumeTime = false;
		
		// Search right Tutorial.
		switch(_tutorialType)
		{
			case GameManager.TutorialType.SWIPE :
				tutorialName = "TutorialPhase1";
				break;
			case GameManager.TutorialType.INVITE_TO_SHOP :
				tutorialName = "TutorialPreShop";
				break;
			case GameManager.TutorialType.FIRST_TIME_SHOP :
				tutorialName = "TutorialShop1";
				break;
			case GameManager.TutorialType.SHOP_CURRENCY :
				tutorialName = "TutorialShop5";
				break;
			case GameManager.TutorialType.SHOP_COLLECTIONS :
				tutorialName = "TutorialShop2";
				break;
			case GameManager.TutorialType.SHOP_SCROLLS :
				tutorialName = "TutorialShop3";
				break;
			case GameManager.TutorialType.SHOP_ELIXIRS :
				tutorialName = "TutorialShop4";
				break;
			case GameManager.TutorialType.FIRST_TIME_INVENTORY :
				tutorialName = "TutorialInventory1";
				break;
			case GameManager.TutorialType.INVENTORY_COLLECTIONS :
				tutorialName = "TutorialInventory4";
				break;
			case GameManager.TutorialType.INVENTORY_SCROLLS :
				tutorialName = "TutorialInventory3";
				break;
			case GameManager.TutorialType.INVENTORY_SHURIKENS :
				tutorialName = "TutorialInventory2";
				break;
			case GameManager.TutorialType.FIRST_TIME_WINDOWS :
				tutorialName = "TutorialBonus2";
				break;
			case GameManager.TutorialType.FIRST_TIME_BREACKABLES :
				tutorialName = "TutorialBonus1";
				break;
			case GameManager.TutorialType.FIRST_TIME_REWARD :
				tutorialName = "TutorialRewardStars";
				break;
			case GameManager.TutorialType.WELCOME :
				tutorialName = "TutorialArrival";
				break;
			case GameManager.TutorialType.BOUGHT_COINPACK1 :
				tutorialName = "TutorialCoinPack1";
				break;
			case GameManager.TutorialType.BOUGHT_COINPACK2 :
				tutorialName = "TutorialCoinPack2";
				break;
			case GameManager.TutorialType.BOUGHT_COINPACK3 :
				tutorialName = "TutorialCoinPack3";
				break;
			case GameManager.TutorialType.BOUGHT_COINPACK4 :
				tutorialName = "TutorialCoinPack4";
				break;
			// How To Play is opened from the pausing settings popup: the clock is resumed and
			// settings closed here, then paused again below, and RemoveTutorialPopup reopens
			// settings afterwards.
			case GameManager.TutorialType.HOW_TO_PLAY :
				tutorialName = "TutorialHowToPlay";
				TimeManager.Instance.TimeSource.Resume();
				
				RemoveSettingsPopup();
				removeSettingsAndResumeTime = true;
				break;
			case GameManager.TutorialType.INVITE_TO_MINIGAME :
				tutorialName = "TutorialMinigamePropose";
				break;
		}
		
		// Create.
		Vector3 pos = new Vector3(0,0,0);
		GameObject prefab = (GameObject)Resources.Load("UI/TUTORIAL/"+tutorialName, typeof(GameObject));
		// The `prefab` variable is reused to hold the instance from here on.
		prefab = (GameObject)GameObject.Instantiate(prefab, pos, Quaternion.identity);
		prefab.transform.parent = transform;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = pos;
		
		// Set as current tutorialActive.
		tutorialPopupActive = prefab;

		// Pause the game.
		Scroller.ScrollersInputEnabled = false;
		TimeManager.Instance.TimeSource.Pause();
		
		// Plays sound.
		if(!removeSettingsAndResumeTime)
		{
			AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		}
			
		if(_tutorialType == GameManager.TutorialType.HOW_TO_PLAY)
		{
			AudioManager.Instance.PlaySoundDuringPause("Click");
		}
	}

	/// <summary>
	/// Closes a tutorial and records it in PlayerData. The meaning of each flag differs: SWIPE,
	/// INVITE_TO_SHOP and WELCOME are set true once shown, while the others start true and are set
	/// false once shown. The clock is always resumed at the end.
	/// </summary>
	public void RemoveTutorialPopup(GameManager.TutorialType _tutorialType, GameObject _popupGo)
	{
		// Set as current tutorialActive.
		tutorialPopupActive = null;
		
		// Delete it.
		GameObject.Destroy(_popupGo);
		
		// Broadcast to Mission, in case it must enable/disable something.
		LevelRoot.Instance.BroadcastMessage("OnTutorialPopupRemoved", _tutorialType, SendMessageOptions.DontRequireReceiver);
		
		// Counter the Scroller disabled.
		Scroller.ScrollersInputEnabled = true;
		
		// All Tutorials informations stored in player prefs.
		switch(_tutorialType)
		{
			case GameManager.TutorialType.SWIPE :
				PlayerData.TutorialSwipeShown = true;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.INVITE_TO_SHOP :
				PlayerData.TutorialInviteToShop = true;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.FIRST_TIME_SHOP :
				PlayerData.TutorialFirstTimeShop = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				// With FirstTimeShop now false, the check runs again and can open the category
				// tutorial for the shop page that is currently open. Both first-time cases need
				// the shop page to exist.
				CheckShopInventoryTutorialCondition(GetShopPageController().pageCategory, GetShopPageController().pageType);
				break;
			case GameManager.TutorialType.SHOP_COLLECTIONS :
				PlayerData.TutorialFirstTimeShopCollections = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.SHOP_CURRENCY :
				PlayerData.TutorialFirstTimeShopCoinpack = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.SHOP_ELIXIRS :
				PlayerData.TutorialFirstTimeShopElixirs = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.SHOP_SCROLLS :
				PlayerData.TutorialFirstTimeShopScrolls = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.FIRST_TIME_INVENTORY :
				PlayerData.TutorialFirstTimeInventory = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				CheckShopInventoryTutorialCondition(GetShopPageController().pageCategory, GetShopPageController().pageType);
				break;
			case GameManager.TutorialType.INVENTORY_COLLECTIONS :
				PlayerData.TutorialFirstTimeInventoryCollections = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.INVENTORY_SCROLLS :
				PlayerData.TutorialFirstTimeInventoryScrolls = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.INVENTORY_SHURIKENS :
				PlayerData.TutorialFirstTimeInventoryShurikens = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.FIRST_TIME_WINDOWS :
				PlayerData.TutorialFirstTimeWindows = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.FIRST_TIME_BREACKABLES :
				PlayerData.TutorialFirstTimeBreackables = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.FIRST_TIME_REWARD :
				PlayerData.TutorialFirstTimeReward = false;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.WELCOME :
				PlayerData.TutorialWelcome = true;
				PlayerData.Save(LoginManager.instance.PlayerId);
				break;
			case GameManager.TutorialType.BOUGHT_COINPACK1 :
			case GameManager.TutorialType.BOUGHT_COINPACK2 :
			case GameManager.TutorialType.BOUGHT_COINPACK3 :
			case GameManager.TutorialType.BOUGHT_COINPACK4 :
				// do nothing
				break;
			// How To Play closes back into the pausing settings popup it was opened from.
			case GameManager.TutorialType.HOW_TO_PLAY :
				ShowSettingsPopupWithPause();
				break;
		}
		
		// Resume the game.
		TimeManager.Instance.TimeSource.Resume();
	}
	
	/// <summary>
	/// Opens at most one tutorial per call, chosen by priority. The general first-visit tutorial
	/// for the shop or inventory comes before any category tutorial, and a category tutorial only
	/// shows while its flag is still true and that category is open. Example: a first shop visit on
	/// CURRENCY shows FIRST_TIME_SHOP, and the call after it is closed shows SHOP_CURRENCY.
	/// </summary>
	public void CheckShopInventoryTutorialCondition(ShopPageController.PageCategory _pageCategory, ShopPageController.PageType _pageType)
	{
		if(_pageType == ShopPageController.PageType.SHOP)
		{
			if(PlayerData.TutorialFirstTimeShop)
			{
				ShowTutorial(GameManager.TutorialType.FIRST_TIME_SHOP);
			}
			else if(PlayerData.TutorialFirstTimeShopCoinpack && _pageCategory == ShopPageController.PageCategory.CURRENCY) 
			{
				ShowTutorial(GameManager.TutorialType.SHOP_CURRENCY);
			}
			else if(PlayerData.TutorialFirstTimeShopElixirs && _pageCategory == ShopPageController.PageCategory.ELIXIRS) 
			{
				ShowTutorial(GameManager.TutorialType.SHOP_ELIXIRS);
			}
			else if(PlayerData.TutorialFirstTimeShopCollections && _pageCategory == ShopPageController.PageCategory.SHURIKENS_COLLECTIONS) 
			{
				ShowTutorial(GameManager.TutorialType.SHOP_COLLECTIONS);
			}
			else if(PlayerData.TutorialFirstTimeShopScrolls && _pageCategory == ShopPageController.PageCategory.SCROLLS) 
			{
				ShowTutorial(GameManager.TutorialType.SHOP_SCROLLS);
			}
		}
		else if(_pageType == ShopPageController.PageType.INVENTORY)
		{
			if(PlayerData.TutorialFirstTimeInventory)
			{
				ShowTutorial(GameManager.TutorialType.FIRST_TIME_INVENTORY);
			}
			else if(PlayerData.TutorialFirstTimeInventoryShurikens && _pageCategory == ShopPageController.PageCategory.SHURIKENS) 
			{
				ShowTutorial(GameManager.TutorialType.INVENTORY_SHURIKENS);
			}
			else if(PlayerData.TutorialFirstTimeInventoryScrolls && _pageCategory == ShopPageController.PageCategory.SCROLLS) 
			{
				ShowTutorial(GameManager.TutorialType.INVENTORY_SCROLLS);
			}
			else if(PlayerData.TutorialFirstTimeInventoryCollections && _pageCategory == ShopPageController.PageCategory.SHURIKENS_COLLECTIONS) 
			{
				ShowTutorial(GameManager.TutorialType.INVENTORY_COLLECTIONS);
			}
		}
	}
	
	//=============== REACT TO MESSAGES
	void OnLevelEnded(GameManager.GameOverTypes gameOverType)
	{
		if(gameOverType == GameManager.GameOverTypes.Energy)
		{
			if(deathEffectGo == null)
			{
				deathEffectGo = (GameObject)Resources.Load("UI/DeathEffect", typeof(GameObject));
				deathEffectGo = (GameObject)GameObject.Instantiate(deathEffectGo, new Vector3(), Quaternion.identity);
	            deathEffectGo.transform.parent = transform;
				deathEffectGo.transform.localPosition = new Vector3(0,0, 10.0f);
                deathEffectGo.GetComponent<Animation>().Play();
				deathEffectGo.transform.localScale = Vector3.one;
				
				// Set fader size
				float widthMultiplier = 240.0f;
				float heightMultiplier = 160.0f;
				
				// The WhiteFade child is stretched by the same 240x160 factors as the fader.
				deathEffectGo.transform.FindChild("WhiteFade").transform.localScale = new Vector3(widthMultiplier, heightMultiplier, 1.0f);
            }
		}
	}
	
	//=============== GAMEPLAY - from restart to loading a level and back to the same page, world or finish level
	public void RestartMission()
	{
		// Runs as a coroutine because the restart waits on scene loading over several frames.
		StartCoroutine(RestartMissionCoroutine());
	}
	
	/// <summary>
	/// Restart sequence: clear flyers, reset the HUD, disable the camera's weapons, fade out music
	/// and screen, then load "empty_scene" and wait for it. After that it starts the same mission
	/// again through StartMission. Requires the HUD page and game camera to exist.
	/// </summary>
	IEnumerator RestartMissionCoroutine()
	{
		// Clear flyers.
		UIManager.Instance.ClearFlyers();
			
		// Hide HUD.
		hudPageGo.GetComponent<HudPageController>().OnRestart();
		gameCamera.DisableAllWeapons();
		
		AudioManager.Instance.FadeOutMusic(0.5f);
		
		// Fade.
		fadeController.StartFadeOut(0.5f, 0.25f);
		
		// Measured in real time so the wait below is unaffected by the game clock.
		float time = Time.realtimeSinceStartup;
		while(!Application.CanStreamedLevelBeLoaded("empty_scene"))
        {
            yield return new WaitForEndOfFrame();
        }
		
		// If the scene was ready early, wait the amount of time missing..
		if(Time.realtimeSinceStartup - time < 0.55f)
		{
			yield return new WaitForSeconds(0.55f - (Time.realtimeSinceStartup - time));
		}
		
		// Leave this mission.
		LevelRoot.Instance.BroadcastMessage("OnLoadNewLevel");
		// Reset just before LoadLevel so only the load started here can set it back to true
		// through OnLevelWasLoaded.
		loaded=false;	
		Application.LoadLevel("empty_scene");
		while(!loaded) {
            yield return new WaitForEndOfFrame();
        }
		
		// One more frame after the load so the new scene's objects have started before
		// StartMission runs.
		yield return new WaitForEndOfFrame();
		
		StartMission();
	}
	
	/// <summary>
	/// Loads the scene named by the current mission in WorldConfiguration, fading the music out
	/// first.
	/// </summary>
	public void StartMission()
	{
		AudioManager.Instance.FadeOutMusic(0.5f);
		string sceneName = WorldConfiguration.CurrentMission.sceneName;
		StartCoroutine(LoadLevel(sceneName));
	}
	
	/// <summary>
	/// Handshake between the load coroutines and OnLevelWasLoaded; each coroutine clears it before
	/// LoadLevel and polls until it becomes true.
	/// </summary>
	protected bool loaded=false;
	
	void OnLevelWasLoaded()
	{
		loaded = true;
	}
	
	/// <summary>
	/// Loads a mission scene. It fades out, shows the loading overlay and waits for the fade, then
	/// switches to the Loading state and loads the scene. Once loaded it notifies the managers,
	/// enters the ingame page, fades in and removes the overlay.
	/// </summary>
	IEnumerator LoadLevel(string name) 
	{
		fadeController.StartFadeOut(0.5f, -1.0f);
		
		CreateLoading();
		// Stop, rewind to normalizedTime 0, Sample and Play restart the "LoadingAnim" clip from
		// its first frame, even if the overlay was already playing.
		Animation anim = LoadingGo.transform.FindChild("root").gameObject.GetComponent<Animation>();
		anim.Stop();
		anim["LoadingAnim"].normalizedTime = 0.0f;
		anim.Sample();
		anim.Play();
		
		// Wait the fade to cover entire screen
		yield return new WaitForSeconds(1.2f);
		
		while(!Application.CanStreamedLevelBeLoaded(name)) 
		{ 
            yield return new WaitForEndOfFrame(); 
        }

		// Entering Loading runs the Exit handler of the previous page (for example OnIngameExit on
		// a restart) before the old scene is left.
		State = Loading;
		
		// Leave this mission
		LevelRoot.Instance.BroadcastMessage("OnLoadNewLevel");
		loaded=false;	
		Application.LoadLevel(name);
		
		while(!loaded) { 
            yield return new WaitForEndOfFrame(); 
        }
		
		AudioManager.Instance.FreeMemoryLight();

        yield return new WaitForEndOfFrame();

		// The managers are told the level started before the state switches to IngamePage, so
		// OnIngameEnter sees the new mission's state.
		GameObject.FindGameObjectWithTag("gameManagers").SendMessage("OnLevelStarted_Managers");
		
		State = IngamePage;

		fadeController.StartFadeIn(1.0f, 1.0f);
		
		// The overlay is destroyed at the end of the load, so CreateLoading builds a fresh one
		// next time.
		Destroy(LoadingGo);

		Shader.WarmupAllShaders();
	}
	
	void OnLoadingEnter(float time)
	{
	}
	
	void OnLoadingExec(float time)
	{
	}
	
	void OnLoadingExit(float time)
	{
	}
	
	//=============== METHODS
	GameObject introGo;
	
	/// <summary>
	/// Spawns the intro under the UI root and writes GameManager.version into its "version"
	/// TextMesh child.
	/// </summary>
	void OnIntroEnter(float time)
	{
		introGo = (GameObject) Instantiate(introPrefab);
		introGo.transform.parent = transform;
		introGo.transform.localScale = Vector3.one;
		
		// Adjust version text.
		introGo.transform.FindChild("version").GetComponent<TextMesh>().text = GameManager.version;
	}
	
	/// <summary>
	/// Moves on to Preload only when the intro's default clip still reports playing with
	/// normalizedTime at 1 or beyond.
	/// </summary>
	void OnIntroExec(float time)
	{
		Animation anim = introGo.GetComponent<Animation>();
		if(anim.isPlaying && anim[anim.clip.name].normalizedTime >= 1.0f)
		{
			State = Preload;
		}
	}
	
	/// <summary>
	/// Drops the prefab reference as well as the instance.
	/// </summary>
	void OnIntroExit(float time)
	{
		Destroy(introGo);
		introPrefab = null;
		introGo = null;
	}
	
	GameObject preloaderGo;
	
	void OnPreloadEnter(float time)
	{
		preloaderGo = (GameObject) Instantiate(preloaderPrefab);
		preloaderGo.transform.parent = transform;
		preloaderGo.transform.localScale = Vector3.one;
	
		enterAnimPlayed = false;
	}
	
	/// <summary>
	/// Sends the preloader's entry animation on the first exec tick only; the receiver is optional.
	/// </summary>
	void OnPreloadExec(float time)
	{
		if(!enterAnimPlayed)
		{
			preloaderGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			enterAnimPlayed = true;
		}
	}
	
	void OnPreloadExit(float time)
	{
		Destroy(preloaderGo);
		preloaderPrefab = null;
		preloaderGo = null;
	}
	
	#endregion
	

	#region ====================================== PAGES =========================================
	
	#region ======================================== START PAGE =================================================
	
	/// <summary>
	/// Ensures the fader exists, since this can be the first page shown. The start page is created
	/// once at local z 2, and the bottom banner is shown if AdsManager allows it.
	/// </summary>
	void StartPageEnter(float time)
	{
		InstantiateInterfaceResources();
		
		if(startPageGo == null)
		{
			startPageGo = (GameObject)Resources.Load("UI/StartPage", typeof(GameObject));
			startPageGo = (GameObject)GameObject.Instantiate(startPageGo, new Vector3(0,0,2.0f), Quaternion.identity); 
			startPageGo.transform.parent = transform;
			startPageGo.transform.localScale = Vector3.one;
			enterAnimPlayed = false;
		}
		
		if(AdsManager.Instance.CanShowBottomCenterBanner())
			AdsManager.Instance.ShowBannerBottomCenter();
	}

	void StartPageExec(float time)
	{
		if(!enterAnimPlayed)
		{
			startPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			enterAnimPlayed = true;
		}
	}

	/// <summary>
	/// Starts the start page's exit animation, clears all banners, then destroys the page in the
	/// same call.
	/// </summary>
	void StartPageExit(float time)
	{
		startPageGo.GetComponent<StartPageController>().PlayExitAnim();
		
   		AdsManager.Instance.ClearAllBanners();

		Destroy(startPageGo);
		startPageGo = null;
	}
	
	#endregion

	#region ======================================== WORLDS PAGE =================================================
	/// <summary>
	/// Leaves a mission for the worlds page. It fades out instantly and switches to Void so the
	/// ingame exit runs and no page executes during the load. Then it loads "empty_scene", frees
	/// audio memory, unloads unused assets, and enters the worlds page with a 0.35 s fade-in.
	/// </summary>
	IEnumerator ReturnToWorldPage()
	{
		fadeController.StartFadeOut(0.0f, 1.0f);
		
		State = Void;
		
		// Leave this mission
		LevelRoot.Instance.BroadcastMessage("OnLoadNewLevel");
		loaded=false;	
		Application.LoadLevel("empty_scene");
		while(!loaded) {
            yield return new WaitForEndOfFrame();
        }

		AudioManager.Instance.FreeMemoryLight();

		yield return new WaitForEndOfFrame();

		Resources.UnloadUnusedAssets();

		State = WorldsPage;

		fadeController.StartFadeIn(0.35f, 1.0f);
	}

	/// <summary>
	/// When the current scene is already "startup" or "empty_scene", there is nothing to leave, so
	/// the state switches directly; otherwise the coroutine unloads the mission first.
	/// </summary>
	public void GoToWorldsPage()
	{
		if(Application.loadedLevelName.Equals("startup") || Application.loadedLevelName.Equals("empty_scene"))
		{
			State = WorldsPage;
		}
		else
		{
			StartCoroutine(ReturnToWorldPage());
		}
	}


    /// <summary>
    /// Same sequence as ReturnToWorldPage, but it ends on the start page.
    /// </summary>
    IEnumerator ReturnToStartPage()
    {
		fadeController.StartFadeOut(0.0f, 1.0f);
		
		State = Void;
		
		// Leave this mission
		LevelRoot.Instance.BroadcastMessage("OnLoadNewLevel");
		loaded=false;	
		Application.LoadLevel("empty_scene");
		while(!loaded) {
            yield return new WaitForEndOfFrame();
        }

		AudioManager.Instance.FreeMemoryLight();
        yield return new WaitForEndOfFrame();
		
		Resources.UnloadUnusedAssets();
		
		State = StartPage;

		fadeController.StartFadeIn(0.35f, 1.0f);
    }

	/// <summary>
	/// Same direct-or-coroutine choice as GoToWorldsPage, targeting the start page.
	/// </summary>
	public void ReturnToStartPageFromIngame()
	{
		if(Application.loadedLevelName.Equals("startup") || Application.loadedLevelName.Equals("empty_scene"))
		{
			State = StartPage;
		}
		else
		{
			StartCoroutine(ReturnToStartPage());
		}

	}
	
	/// <summary>
	/// Set in WorldsPageEnter and read in WorldsPageExec to choose the entry animation.
	/// </summary>
	bool newWorldUnlocked;
	
	/// <summary>
	/// Plays the off-game music and decides, in order, whether to propose a minigame and whether to
	/// show an ad. It creates the worlds page if needed and fades in.
	/// </summary>
	void WorldsPageEnter(float time)
	{
		// Play music.
		AudioManager.Instance.PlayMusic("Music_OffGame", 1.0f);
		
		// Check for Minigame proposition
		newWorldUnlocked = (WorldConfiguration.Instance.FindWorldUnlockedToShow() >=0);
		gameManager.HaveToProposeMinigame = false;
		// A minigame is proposed only when no new world is being shown and the player did not
		// arrive from the reward page.
		if(!newWorldUnlocked && PrevState != RewardPage)
		{
			gameManager.HaveToProposeMinigame = gameManager.CheckProposeMinigameWorld();
		}
		
		// If we are in the first ever session,
		if(PlayerData.TutorialWelcome && !newWorldUnlocked && !gameManager.HaveToProposeMinigame)
		{
			// and we are in secondary passages, ingame,
			if(PlayerData.Coins <= gameManager.InviteToShopCoinThreshold || PlayerData.TutorialInviteToShop || PlayerData.BoughtCoinPack)
			{
				// and we need to show some intersitials, 
				if(AdsManager.Instance.CanShowIntersitials())
				{
					// Randomly play a skippable default video instead of showing the intersitial
					bool showUnityVideo = Random.Range(0,100) > AdsManager.Instance.SkipableVideoProbability;
					showUnityVideo = showUnityVideo && AdsManager.Instance.IsUnityAdsDefaultVideoReady();
					
					if(showUnityVideo)
					{
						AdsManager.Instance.ShowUnityAdsDefaultVideo();
					}
					else
					{
						AdsManager.Instance.ShowIntersitials();
					}
				}
			}
		}
		
		if(worldsPageGo == null)
		{
			worldsPageGo = (GameObject)Resources.Load("UI/WorldsPage", typeof(GameObject));
			worldsPageGo = (GameObject) GameObject.Instantiate(worldsPageGo, new Vector3(0,0,2.0f), Quaternion.identity); 
			worldsPageGo.transform.parent = transform;
			worldsPageGo.transform.localScale = Vector3.one;
			enterAnimPlayed = false;
		}
		
		fadeController.StartFadeIn(0.35f, 1.0f);
	}
	
	void WorldsPageExec(float time)
	{
		// Arriving from the reward page or after a minigame, with no new world, sends DoorsOpened;
		// every other arrival plays the normal entry animation.
		if(!enterAnimPlayed)
		{
			if(PrevState == RewardPage || gameManager.PlayedMinigame)
			{
				if(!newWorldUnlocked)
				{
					worldsPageGo.SendMessage("DoorsOpened", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					worldsPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				worldsPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			}
			
			enterAnimPlayed = true;
			gameManager.PlayedMinigame = false;

			// Check for first ever WorldPage.
			if(PlayerData.Coins > gameManager.InviteToShopCoinThreshold && !PlayerData.TutorialInviteToShop && !PlayerData.BoughtCoinPack)
			{
				ShowTutorial(GameManager.TutorialType.INVITE_TO_SHOP);
			}
		}
	}
	
	void WorldsPageExit(float time)
	{
		Destroy(worldsPageGo);
		worldsPageGo = null;
	}
	#endregion

	#region ======================================== REWARD / NEG REWARD PAGES =================================================
	
	public void GoToReward()
	{
		StartCoroutine(GoingToReward());
	}
	
	/// <summary>
	/// Leaves the mission for the reward pages. The outcome is read before the scene unloads;
	/// finishing the mission or playing either bonus mission type counts as positive.
	/// </summary>
	IEnumerator GoingToReward()
	{
		bool finishGood = false;
		if(gameManager.GameOverType == GameManager.GameOverTypes.Finished
		   	|| WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BREAKABLES
		   		|| WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_WINDOWS)
		{
			finishGood=true;
		}
		
		State = Void;
		
		// Leave this mission
		LevelRoot.Instance.BroadcastMessage("OnLoadNewLevel");
		loaded=false;	
		Application.LoadLevel("empty_scene");
		while(!loaded) {
            yield return new WaitForEndOfFrame();
        }

		AudioManager.Instance.FreeMemoryLight();
        yield return new WaitForEndOfFrame();
		
		// The state is switched before assets are unloaded, so the reward page's Enter runs first.
		State = finishGood?RewardPage:NegRewardPage;
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Plays the positive jingle once and records the mission as played. It then chooses the page
	/// prefab by mission type: DEFAULT uses RewardPage, BONUS_BOSS uses RewardBossPage, and any
	/// other type uses RewardBonusPage.
	/// </summary>
	void RewardPageEnter(float time)
	{
		AudioManager.Instance.PlayMusicNoLoop("Music_RewardPositive", 1.0f);
		
		WorldConfiguration.Instance.NotifyMissionPlayed(WorldConfiguration.CurrentWorldId, WorldConfiguration.CurrentMissionId);
		
		if(rewardPageGo == null)
		{
			string resource = WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT ?
				"RewardPage" :
				WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS ?
					"RewardBossPage" :
					"RewardBonusPage";
			
			rewardPageGo = (GameObject)Resources.Load("UI/"+resource, typeof(GameObject));
			rewardPageGo = (GameObject) GameObject.Instantiate(rewardPageGo, new Vector3(0,0,2.0f), Quaternion.identity); 
			rewardPageGo.transform.parent = transform;
			rewardPageGo.transform.localScale = Vector3.one;
			enterAnimPlayed = false;
		}
		
		fadeController.StartFadeIn(0.35f, 1.0f);
	}
	
	void RewardPageExec(float time)
	{
		if(!enterAnimPlayed)
		{
			rewardPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			enterAnimPlayed = true;
		}
	}
	
	void RewardPageExit(float time)
	{
		// Flyers spawned by the reward page are cleared before it is destroyed.
		UIManager.Instance.ClearFlyers();
		
		Destroy(rewardPageGo);
		rewardPageGo = null;
	}
	
	
	void RewardNegativePageEnter(float time)
	{
		AudioManager.Instance.PlayMusicNoLoop("Music_RewardNegative", 1.0f);
		
		if(rewardNegPageGo == null)
		{
			rewardNegPageGo = (GameObject)Resources.Load("UI/RewardNegPage", typeof(GameObject));
			rewardNegPageGo = (GameObject) GameObject.Instantiate(rewardNegPageGo, new Vector3(0,0,2.0f), Quaternion.identity); 
			rewardNegPageGo.transform.parent = transform;
			rewardNegPageGo.transform.localScale = Vector3.one;
			enterAnimPlayed = false;
		}
		
		fadeController.StartFadeIn(0.35f, 1.0f);
	}

	void RewardNegativePageExec(float time)
	{
		if(!enterAnimPlayed)
		{
			rewardNegPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			enterAnimPlayed = true;
		}
	}

	void RewardNegativePageExit(float time)
	{
		Destroy(rewardNegPageGo);
		rewardNegPageGo = null;
	}

	#endregion


	#region ======================================== SHOP PAGE =================================================

	/// <summary>
	/// Set by GoToShop right before the state change and read by ShopPageEnter; it is only applied
	/// when a new shop page is created.
	/// </summary>
	ShopPageController.PageType shopPageType;
	
	public void GoToShop(ShopPageController.PageType pageType)
	{
		shopPageType = pageType;
		State = ShopPage;
	}
	
	/// <summary>
	/// Requires the shop page to exist; it is null outside the ShopPage state.
	/// </summary>
	public ShopPageController GetShopPageController()
	{
		return shopPageGo.GetComponent<ShopPageController>();
	}
	
	/// <summary>
	/// Creates the shop page once and restores the category last saved for this player and page
	/// type. A missing key gives 1. A stored value with no match keeps SCROLLS, and so does a page
	/// type other than SHOP or INVENTORY.
	/// </summary>
	void ShopPageEnter(float time)
	{
		// Play music.
		AudioManager.Instance.PlayMusic("Music_OffGame", 1.0f);
		
		if(shopPageGo == null)
		{
			shopPageGo = (GameObject)Resources.Load("UI/ShopPage", typeof(GameObject));
			shopPageGo = (GameObject)GameObject.Instantiate(shopPageGo, new Vector3(0,0,2.5f), Quaternion.identity); 
			shopPageGo.transform.parent = transform;
			shopPageGo.transform.localScale = Vector3.one;
			enterAnimPlayed = false;
	
			ShopPageController.PageCategory pageCategory = ShopPageController.PageCategory.SCROLLS;
			shopPageGo.GetComponent<ShopPageController>().pageType = shopPageType;
			
			// Recover saved shop's category.
			if(shopPageType == ShopPageController.PageType.SHOP)
			{
				// Shop mapping: 0 SCROLLS, 1 SHURIKENS_COLLECTIONS, 2 ELIXIRS, 3 CURRENCY. Keys
				// are prefixed with the player id, so each player keeps their own choice.
				int _category = PlayerPrefs.GetInt(LoginManager.instance.PlayerId + "shopCat", 1);
				if(_category == 0)
				{
					pageCategory = ShopPageController.PageCategory.SCROLLS;
				}
				else if(_category == 1)
				{
					pageCategory = ShopPageController.PageCategory.SHURIKENS_COLLECTIONS;
				}
				else if(_category == 2)
				{
					pageCategory = ShopPageController.PageCategory.ELIXIRS;
				}
				else if(_category == 3)
				{
					pageCategory = ShopPageController.PageCategory.CURRENCY;
				}
			}
			else if(shopPageType == ShopPageController.PageType.INVENTORY)
			{
				// Inventory mapping: 0 SCROLLS, 1 SHURIKENS, 2 SHURIKENS_COLLECTIONS. The same
				// number means a different category than in the shop.
				int _category = PlayerPrefs.GetInt(LoginManager.instance.PlayerId + "inventoryCat", 1);
				if(_category == 0)
				{
					pageCategory = ShopPageController.PageCategory.SCROLLS;
				}
				else if(_category == 1)
				{
					pageCategory = ShopPageController.PageCategory.SHURIKENS;
				}
				else if(_category == 2)
				{
					pageCategory = ShopPageController.PageCategory.SHURIKENS_COLLECTIONS;
				}
			}
			
			shopPageGo.GetComponent<ShopPageController>().pageCategory = pageCategory;
		}
		
		fadeController.StartFadeIn(0.35f, 1.0f);
	}
	
	void ShopPageExec(float time)
	{
		if(!enterAnimPlayed)
		{
			shopPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			enterAnimPlayed = true;
		}
	}

	void ShopPageExit(float time)
	{
		Destroy(shopPageGo);
		shopPageGo = null;
	}
	
	/// <summary>
	/// Inverse of the mapping in ShopPageEnter, and it must stay in step with it. Categories not
	/// valid for the page type are saved as 0 (SCROLLS).
	/// </summary>
	public void SaveShopPagePlayerPrefs(ShopPageController.PageType _pageType, ShopPageController.PageCategory _pageCat)
	{
		if(_pageType == ShopPageController.PageType.SHOP)
		{
			int _category = 0;
			if(_pageCat == ShopPageController.PageCategory.SCROLLS)
			{
				_category = 0;
			}
			else if(_pageCat == ShopPageController.PageCategory.SHURIKENS_COLLECTIONS)
			{
				_category = 1;
			}
			else if(_pageCat == ShopPageController.PageCategory.ELIXIRS)
			{
				_category = 2;
			}
			else if(_pageCat == ShopPageController.PageCategory.CURRENCY)
			{
				_category = 3;
			}
			PlayerPrefs.SetInt(LoginManager.instance.PlayerId + "shopCat", _category);
		}
		else if(_pageType == ShopPageController.PageType.INVENTORY)
		{
			int _category = 0;
			if(_pageCat == ShopPageController.PageCategory.SCROLLS)
			{
				_category = 0;
			}
			else if(_pageCat == ShopPageController.PageCategory.SHURIKENS)
			{
				_category = 1;
			}
			else if(_pageCat == ShopPageController.PageCategory.SHURIKENS_COLLECTIONS)
			{
				_category = 2;
			}
			PlayerPrefs.SetInt(LoginManager.instance.PlayerId + "inventoryCat", _category);
		}
	}
	#endregion
	
	#region ======================================== INGAME PAGE =================================================
	
	/// <summary>
	/// Shows the upper banner only on DEFAULT missions and creates the HUD once, handing its
	/// controller to GameManager. It always starts a fresh finger map for swipe feedback.
	/// </summary>
	void OnIngameEnter(float time)
	{
		if(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.DEFAULT
			&& AdsManager.Instance.CanShowUpperCenterBanner())
       		AdsManager.Instance.ShowBannerUpperCenter();
		
		if(hudPageGo == null)
		{
			hudPageGo = (GameObject)Resources.Load("UI/HudPage", typeof(GameObject));
			hudPageGo = (GameObject) GameObject.Instantiate(hudPageGo, new Vector3(0,0,2.0f), Quaternion.identity); 
			hudPageGo.transform.parent = transform;
			hudPageGo.transform.localScale = Vector3.one;
			gameManager.hudPageController = hudPageGo.GetComponent<HudPageController>();
			enterAnimPlayed = false;
		}
		
		fingers = new Dictionary<string, SwipeFeedback>();
	}
	
	void OnIngameExec(float time)
	{
		if(!enterAnimPlayed)
		{
			// Boss missions open with cinema bars, passing false, instead of the regular HUD entry
			// animation.
			if(WorldConfiguration.CurrentMission.missionType == WorldConfiguration.Mission.MissionType.BONUS_BOSS)
			{
				hudPageGo.SendMessage("PlayCinemaBarsEnterAnim", false,SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				hudPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
			}
			enterAnimPlayed = true;
		}
	}
	
	/// <summary>
	/// Clears everything tied to the level (flyers, popups, swipe markers, HUD, death effect and
	/// banners) so the next page starts clean.
	/// </summary>
	void OnIngameExit(float time)
	{
		UIManager.Instance.ClearFlyers();
		UIManager.Instance.ClearsPopups();
		ClearAllDrags();
		
		Destroy(hudPageGo);
		hudPageGo = null;
		
		if(deathEffectGo != null)
		{
			Destroy(deathEffectGo);
		}
		deathEffectGo = null;
		
		AdsManager.Instance.ClearAllBanners();

	}
	
	public void ShowCinemaBars()
	{
		// Passes true, unlike the boss-mission entry in OnIngameExec, which passes false.
		hudPageGo.SendMessage("PlayCinemaBarsEnterAnim", true,SendMessageOptions.DontRequireReceiver);
	}
	
	public void RemoveCinemaBars()
	{
		hudPageGo.SendMessage("PlayCinemaBarsExitAnim", true, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// These HUD helpers all require the ingame page to exist and forward directly to
	/// HudPageController.
	/// </summary>
	public void ShowMinigameError(int errorId)
	{
		hudPageGo.GetComponent<HudPageController>().ShowMinigameError(errorId);
	}
	
	public void RemoveMinigameError(int errorId)
	{
		hudPageGo.GetComponent<HudPageController>().RemoveMinigameError(errorId);
	}
	
	public void UpdateMinigameLaunchBar(float value)
	{
		hudPageGo.GetComponent<HudPageController>().UpdateMinigameLaunchBar(value);
	}
	
	public void ShowMinigamePrizeReached(int idx)
	{
		hudPageGo.GetComponent<HudPageController>().ShowMinigamePrizeReached(idx);
	}
	
	public void StartMinigameLaunchRallenty(float duration)
	{
		hudPageGo.GetComponent<HudPageController>().StartSlowTimeCounter(duration);
	}
	
	/// <summary>
	/// Created once at local z 1. While it exists, OnPause does nothing.
	/// </summary>
	public void ShowMinigameSaveMePopup()
	{
		if(minigameSaveMePopupGo == null)
		{
			minigameSaveMePopupGo = (GameObject)Resources.Load("UI/MinigameSaveMe", typeof(GameObject));
			minigameSaveMePopupGo = (GameObject) GameObject.Instantiate(minigameSaveMePopupGo, new Vector3(0,0,1.0f), Quaternion.identity); 
			minigameSaveMePopupGo.transform.parent = transform;
			minigameSaveMePopupGo.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Requires the worlds page; the confirmation is forwarded to its controller.
	/// </summary>
	public void OnMinigameConfirmed()
	{
		worldsPageGo.GetComponent<WorldsPageController>().OnMinigameConfirmed();
	}
	
	public void ShowMinigameConfirmPopup(int worldId, int missionId)
	{
		CreatePopupMinigameConfirm();
		
		UIManager.Instance.AddPopup(popupMinigameConfirmGo);
		PopupMinigameConfirm pmc = popupMinigameConfirmGo.GetComponent<PopupMinigameConfirm>();
		pmc.Setup(worldId, missionId);
		
		pmc.PlayEnterAnim();
	}
	
	public void RemoveMinigameConfirmPopup()
	{
		UIManager.Instance.RemovePopup(popupMinigameConfirmGo);
		DeletePopupMinigameConfirm();
		
	}
	/// <summary>
	/// The "minigame_played" counter increases on every call, but the reward object is created and
	/// animated only when none is open.
	/// </summary>
	public void ShowMinigameReward()
	{
		Debug.Log("ShowMinigameReward");
		PlayerPrefs.SetInt("minigame_played", PlayerPrefs.GetInt("minigame_played", 0) + 1);
		if(minigameRewardGo == null)
		{
			minigameRewardGo = (GameObject)Resources.Load("UI/MinigameLaunchReward", typeof(GameObject));
			minigameRewardGo = (GameObject) GameObject.Instantiate(minigameRewardGo, new Vector3(0,0,0.02f), Quaternion.identity); 
			minigameRewardGo.transform.parent = transform;
			minigameRewardGo.transform.localScale = Vector3.one;
			
			minigameRewardGo.GetComponent<MinigameLaunchRewardController>().PlayEnterAnim();
		}
	}
	
	public void OnRefuseMinigameSaveMe()
	{
		Destroy(minigameSaveMePopupGo);
		minigameSaveMePopupGo = null;
	}

	/// <summary>
	/// Accepting the save-me offer closes the popup and replays the HUD entry animation.
	/// </summary>
	public void OnMinigameSaveMe()
	{
		Destroy(minigameSaveMePopupGo);
		minigameSaveMePopupGo = null;
		
		hudPageGo.SendMessage("PlayEnterAnim", SendMessageOptions.DontRequireReceiver);
	}
	
	public void RemoveMinigameReward()
	{
		Debug.Log("RemoveMinigameReward");
		Destroy(minigameRewardGo);
		minigameRewardGo = null;
	}
	
	/// <summary>
	/// Created once at local z 0.1 and animated in; RemoveDailyPrizePopup destroys it and clears
	/// the field.
	/// </summary>
	public void ShowDailyRewardPrizePopup()
	{
		if(dailyRewardPrizePopupGo == null)
		{
			dailyRewardPrizePopupGo = (GameObject)Resources.Load("UI/DailyRewardPopup", typeof(GameObject));
			dailyRewardPrizePopupGo = (GameObject) GameObject.Instantiate(dailyRewardPrizePopupGo, new Vector3(0,0,0.1f), Quaternion.identity); 
			dailyRewardPrizePopupGo.transform.parent = transform;
			dailyRewardPrizePopupGo.transform.localScale = Vector3.one;
			
			dailyRewardPrizePopupGo.GetComponent<DailyRewardPopup>().PlayEnterAnim();
		}
	}
	
	public void RemoveDailyPrizePopup()
	{
		Destroy(dailyRewardPrizePopupGo);
		dailyRewardPrizePopupGo = null;
	}
	
	#endregion
	#endregion
	#endregion
	
	#region MISC CALLS
	/// <summary>
	/// Refreshes the launcher references from the main camera of the newly started level.
	/// </summary>
	void OnLevelStarted()
	{
		GameObject cameraGo = GameObject.FindGameObjectWithTag("MainCamera");
		
		bombLauncher = cameraGo.GetComponent<BombLauncher>();
		kunaiLauncher = cameraGo.GetComponent<KunaiLauncher>();
	}
	
	/// <summary>
	/// Spawns a new 2D hit flash on every call, with the sword flag set on its HitFx2d. It is
	/// parented to the UI root and placed at local z 0.3.
	/// </summary>
	public void StartHitFx2dEffect(bool sword)
    {
        GameObject hitFxGo = (GameObject)Instantiate(hitFx2dPrefab, new Vector3(), Quaternion.identity);
        hitFxGo.GetComponent<HitFx2d>().sword = sword;
		
		// Set scaling
		float widthMultiplier = 3.75f;
		float heightMultiplier = 2.5f;
		
		hitFxGo.transform.FindChild("flash").transform.localScale = new Vector3(widthMultiplier, heightMultiplier, 1.0f);
		hitFxGo.transform.parent = transform;
		hitFxGo.transform.localPosition = new Vector3(0, 0, 0.3f);
		hitFxGo.transform.localRotation = Quaternion.identity;
        hitFxGo.transform.localScale = Vector3.one;
    }
	#endregion
}
