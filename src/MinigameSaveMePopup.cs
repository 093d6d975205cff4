/*
 * Popup offering to continue the minigame. It localizes its label and button texts in Start, and
 * each button release plays a sound, then notifies the interface and then the game manager.
 */
using UnityEngine;

public class MinigameSaveMePopup : MonoBehaviour
{
	public UITextField label = null;
	public UIButton yesBtn = null;
	public UIButton noBtn = null;

	private GameManager gameManager = null;
	private GameInterface interfaces = null;

	private void LocalizeTexts()
	{
		this.label.text = Translator.Instance.GetText( "minigame_save_me" );
		this.yesBtn.transform.FindChild( "Txt" ).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText( "yes" );
		this.noBtn.transform.FindChild( "Txt" ).gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText( "no" );
	}
	
	/// <summary>
	/// Both references come from tagged scene objects, so objects tagged interface and gameManagers
	/// with those components must exist before the buttons are used.
	/// </summary>
	void Awake()
	{
		this.interfaces = GameObject.FindGameObjectWithTag( "interface" ).GetComponent<GameInterface>();
		this.gameManager = GameObject.FindGameObjectWithTag( "gameManagers" ).GetComponent<GameManager>();
	}
	
	// Use this for initialization
	void Start () 
	{
		this.LocalizeTexts();
	}

	void OnYesRelease( UIButton button )
	{
		AudioManager.Instance.PlaySound( "Bonus" );
		this.interfaces.OnMinigameSaveMe();
		this.gameManager.OnMinigameSaveMe();
	}

	void OnNoRelease( UIButton button )
	{
		AudioManager.Instance.PlaySound( "Click" );
		this.interfaces.OnRefuseMinigameSaveMe();
		this.gameManager.OnRefuseMinigameSaveMe();
	}

	void PlayEnterAnim()
	{

	}
}
