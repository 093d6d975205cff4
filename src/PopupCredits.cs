/*
 * Credits popup whose animated content stays hidden until PlayEnterAnim activates it, plays its
 * clip through an AnimationUnpausable and writes the version text. PlayExitAnim hides the content
 * again, and the back button asks the interface to remove the popup.
 */
using UnityEngine;

public class PopupCredits : MonoBehaviour
{
	private GameInterface gameInterface = null;
	private AnimationUnpausable animationUnpausable = null;

	private void LocalizeTexts()
	{
		this.transform.FindChild( "animationRoot/Developed" ).gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText( "credits_developed" );
		this.transform.FindChild( "animationRoot/Courtesy" ).gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText( "credits_sounds" );
	}

	void Awake()
	{
		// Cached before the root is deactivated so PlayEnterAnim can reuse it; the root stays
		// inactive until that call.
		this.animationUnpausable = this.transform.FindChild( "animationRoot" ).gameObject.GetComponent<AnimationUnpausable>();
		this.transform.FindChild( "animationRoot" ).gameObject.SetActive( false );
	}

	// Use this for initialization
	void Start ()
	{
		this.gameInterface = GameObject.FindGameObjectWithTag( "interface" ).GetComponent<GameInterface>();

		this.LocalizeTexts();
	}

	void OnBackRelease( UIButton button )
	{
		// The click goes through PlaySoundDuringPause rather than PlaySound.
		AudioManager.Instance.PlaySoundDuringPause( "Click" );
		this.gameInterface.RemoveCreditsPopup();
	}

	public void PlayEnterAnim()
	{
		this.transform.FindChild( "animationRoot" ).gameObject.SetActive( true );
		this.animationUnpausable.PlayAnim( this.animationUnpausable.anim.clip.name );
		// The version text is written on every entry, after the root is active.
		this.transform.FindChild( "animationRoot/version" ).GetComponent<TextMesh>().text = GameManager.version;
	}

	public void PlayExitAnim()
	{
		this.transform.FindChild( "animationRoot" ).gameObject.SetActive( false );
	}
}
