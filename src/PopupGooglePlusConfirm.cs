/*
 * Confirmation popup hosting a native plus button that is created on the first show and reused by
 * later shows. Update keeps that button positioned over googlePlusPlaceHolder each frame by
 * converting the placeholder's world position to pixels. Cancel and a plus click both remove the
 * popup through gameInterface, but only a plus click is remembered. PlayExitAnim then hides the
 * button and, if it was clicked, calls the shop page's handler.
 */
using UnityEngine;

public class PopupGooglePlusConfirm : MonoBehaviour 
{
	public GameObject googlePlusPlaceHolder;
	
	private GameInterface gameInterface;
	private GameManager gameManager;
	private Animation anim;
	
	AN_PlusButton	plusButton;
	
	private bool plusButtonClicked;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((TextMesh)(transform.FindChild("holder/titleTxt").gameObject.GetComponent(typeof(TextMesh)))).text = Translator.Instance.GetText("googleplus_confirm_title");
		((TextMesh)(transform.FindChild("holder/confirmTxt").gameObject.GetComponent(typeof(TextMesh)))).text = Translator.Instance.GetText("googleplus_confirm");
		((TextMesh)(transform.FindChild("holder/cancelBtn/Txt").gameObject.GetComponent(typeof(TextMesh)))).text = Translator.Instance.GetText("cancel");
	}
	
	private void Awake()
	{
		transform.FindChild("holder").transform.localPosition = new Vector3(0, 10, 0);
		anim = (transform.FindChild("holder").gameObject.GetComponent(typeof(Animation)) as Animation);
	}
	
	// Use this for initialization
	private void Start () 
	{
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent(typeof(GameInterface)) as GameInterface;
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent(typeof(GameManager)) as GameManager;
		
		LocalizeTexts();
	}
	
	private void Update()
	{
		if(plusButton != null)
		{
			// Converts world units to pixels, with y flipped. A placeholder at (0, 0) with both
			// screen scales at 1 gives (480, 320).
			plusButton.SetPosition((int)((googlePlusPlaceHolder.transform.position.x + 4.8f)*100*GameInterface.screenScaleX), (int)((3.2f - googlePlusPlaceHolder.transform.position.y)*100*GameInterface.screenScaleY));
		}
	}
	
	private void OnCancelRelease(UIButton button)
	{
		AudioManager.Instance.PlaySound("Click");
		gameInterface.RemoveGooglePlusConfirmPopup();
	}
	
	private void OnPlusButtonClicked()
	{
		plusButtonClicked = true;
		AudioManager.Instance.PlaySound("Click");
		gameInterface.RemoveGooglePlusConfirmPopup();
	}

	public void PlayEnterAnim()
	{
		// Cleared on each show, so only a click during this showing triggers the shop call on
		// exit.
		plusButtonClicked = false;
		
		anim.Play("popupAnim");
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");

		// The button is built once and only shown or hidden afterwards, so its click handler is
		// subscribed only once.
		if ( plusButton != null )
		{
			plusButton.Show();
		}
		else
		{
			plusButton = new AN_PlusButton("https://social.example/b/studio-page/posts", AN_PlusBtnSize.SIZE_STANDARD, AN_PlusBtnAnnotation.ANNOTATION_NONE);
			plusButton.ButtonClicked += OnPlusButtonClicked;
		}
	}
	
	public void PlayExitAnim()
	{
		transform.FindChild("holder").position = new Vector3(0, 10, 0);
		((UINineSlice)transform.FindChild("holder/bg").GetComponent(typeof(UINineSlice))).enabled = false;

		if ( plusButton != null )
		{
			plusButton.Hide();
		}
		// The click is acted on here at exit, after hiding the button, not in OnPlusButtonClicked.
		if(plusButtonClicked)
		{
			gameInterface.GetShopPageController().OnGetGooglePlusShurikenClicked();
		}
	}
}
