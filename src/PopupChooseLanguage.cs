/*
 * Language picker popup. Start sets each flag's sprite for its code, and a button press maps the
 * button's name to a code, switches the translator and asks the interface to remove the popup.
 */
using UnityEngine;

public class PopupChooseLanguage : MonoBehaviour
{
	private GameInterface gameInterface = null;
	private GameManager gameManager = null;

	// Use this for initialization
	void Start ()
	{
		this.gameInterface = GameObject.FindGameObjectWithTag( "interface" ).GetComponent<GameInterface>();
		this.gameManager = GameObject.FindGameObjectWithTag( "gameManagers" ).GetComponent<GameManager>();

		this.transform.FindChild( "bg/flag_en" ).GetComponent<LanguageFlag>().Setup( "en" );
		this.transform.FindChild( "bg/flag_it" ).GetComponent<LanguageFlag>().Setup( "it" );

	}

	void ChangeLanguage( UIButton button )
	{
		AudioManager.Instance.PlaySound( "Click" );
		// Any button not named flag_it falls back to English.
		string lang = "en";
		if ( button.name.Equals( "flag_it" ) )
		{
			lang = "it";
		}

		Translator.Instance.ChangeLanguage( lang );

		this.gameInterface.RemoveLanguagePopup();
	}
}
