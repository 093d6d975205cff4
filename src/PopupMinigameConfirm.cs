/*
 * Yes/no popup shown before a minigame mission. Setup stores the world and mission ids that
 * OnYesRelease later passes to the game manager, so Setup must run before the player confirms;
 * otherwise both ids stay 0. No plays a click and removes the popup through gameInterface. Yes
 * resumes time if it is paused, hides the popup content and clears the backdrop, then confirms the
 * mission.
 */
using UnityEngine;

public class PopupMinigameConfirm : MonoBehaviour 
{
	private GameInterface gameInterface;
	private GameManager gameManager;
	private AnimationUnpausable animationUnpausable;
	private int worldId;
	private int missionId;
	[System.NonSerialized]
	public bool pausing = false;
	
	//Localize the all the texts
	private void LocalizeTexts()
	{		
		((UITextField)(transform.FindChild("animationRoot/titleTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("minigame_confirm_title");
		((UITextField)(transform.FindChild("animationRoot/yesBtn/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("yes");
		((UITextField)(transform.FindChild("animationRoot/noBtn/Txt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("no");
		((UITextField)(transform.FindChild("animationRoot/confirmTxt").gameObject.GetComponent(typeof(UITextField)))).text = Translator.Instance.GetText("minigame_confirm_descr");
	}
	
	private void Awake()
	{
		animationUnpausable = (transform.FindChild("animationRoot").gameObject.GetComponent(typeof(AnimationUnpausable)) as AnimationUnpausable);
	}
	
	// Use this for initialization
	private void Start () 
	{
		gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent(typeof(GameInterface)) as GameInterface;
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent(typeof(GameManager)) as GameManager;
		
		LocalizeTexts();
	}
	
	private void OnYesRelease(UIButton button)
	{
		// Resume is called only once here, unlike a loop that runs until the source is no longer
		// paused.
		if(TimeManager.Instance.TimeSource.IsPaused)
		{
			TimeManager.Instance.TimeSource.Resume();
		}
		
		// Yes hides the content and sets the black backdrop's alpha to 0 instead of asking
		// gameInterface to remove the popup, so this object stays in place while the mission is
		// confirmed.
		transform.FindChild("animationRoot").gameObject.SetActive(false);
		transform.FindChild("bgBlack").gameObject.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
		
		gameManager.ConfirmMinigameMission(worldId, missionId);
	}
	
	private void OnNoRelease(UIButton button)
	{
		AudioManager.Instance.PlaySoundDuringPause("Click");
		gameInterface.RemoveMinigameConfirmPopup();
	}
	
	public void Setup(int _worldId, int _missionId)
	{
		worldId = _worldId;
		missionId = _missionId;
	}

	public void PlayEnterAnim()
	{
		animationUnpausable.PlayAnim("popupAnim");
		
		AudioManager.Instance.PlaySoundDuringPause("Whoosh4");
		AudioManager.Instance.PlaySoundDuringPause("PopUp");
	}
}
