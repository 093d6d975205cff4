/*
 * Localizes and runs a tutorial popup whose layout is picked by tutorialType. Start fills the
 * texts of the child objects that type's prefab is expected to have, plays the default clip
 * through AnimationUnpausable when present or the plain Animation otherwise, and broadcasts
 * OnTutorialPopupShown under LevelRoot. The clip drives the steps: StopTutorialAnimEvent freezes
 * it at a step, OnNextRelease lets it run on only from a frozen state, and RemoveMeEvent hands the
 * popup to GameInterface for removal. Each method that touches the clip handles both animation
 * paths, so a prefab may carry either component.
 */
using UnityEngine;

public class TutorialPopup : MonoBehaviour {

	/// <summary>
	/// Set per prefab; it chooses the switch branch in Start and is passed on in the broadcast and
	/// to RemoveTutorialPopup.
	/// </summary>
	public GameManager.TutorialType tutorialType;

	/// <summary>
	/// Found by the interface tag in Awake, so it is set before Start or any handler uses it.
	/// </summary>
	private GameInterface interfaces;

	/// <summary>
	/// Used only when there is no AnimationUnpausable; its default clip is the one played, frozen
	/// and resumed.
	/// </summary>
	private Animation anim;
	/// <summary>
	/// When this is null the code falls back to anim, which must then exist; with neither
	/// component, Start throws.
	/// </summary>
	private AnimationUnpausable animUnpausable;

	/// <summary>
	/// Both components are read from this object itself, not from its children.
	/// </summary>
	private void Awake () 
	{
		interfaces = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
		anim = GetComponent<Animation>();
		animUnpausable = GetComponent<AnimationUnpausable>();
	}
	
	private void Start () 
	{
		// Each case looks up fixed child paths. FindChild yields null for a missing child, so a
		// prefab whose hierarchy or component types (TextMesh versus UITextField) do not match its
		// type throws here. Types with no case keep their texts as authored.
		switch (tutorialType)
		{
		// Nine lessons, Lesson0 to Lesson8, each a TextMesh with a NEXT label, except Lesson8,
		// whose button is EXIT with the close text.
		case GameManager.TutorialType.HOW_TO_PLAY:
            // Each lesson body takes its how_to_play_lessonN key, and its NEXT label takes the
            // shared next key.
            transform.FindChild("Lesson0").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson0");
            transform.FindChild("Lesson0/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Lesson1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson1");
            transform.FindChild("Lesson1/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Lesson2").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson2"); 
            transform.FindChild("Lesson2/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson3").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson3"); 
            transform.FindChild("Lesson3/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");            
            transform.FindChild("Lesson4").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson4"); 
            transform.FindChild("Lesson4/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson5").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson5"); 
            transform.FindChild("Lesson5/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson6").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson6"); 
            // Lesson6 carries three extra UITextField captions, TEXT2 to TEXT4, beside its
            // TextMesh.
            transform.FindChild("Lesson6/TEXT2").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play_lesson6_coins");              
            transform.FindChild("Lesson6/TEXT3").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play_lesson6_50coins");
            transform.FindChild("Lesson6/TEXT4").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play_lesson6_health"); 
            transform.FindChild("Lesson6/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");            
            transform.FindChild("Lesson7").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson7"); 
            transform.FindChild("Lesson7/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson8").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson8"); 
            transform.FindChild("Lesson8/EXIT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;

        // One step: Step1 and its CLOSE label, both TextMesh.
        case GameManager.TutorialType.FIRST_TIME_SHOP:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_first_time_shop");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;

		// Two steps whose body texts are UITextField, while the NEXT and CLOSE labels are
		// TextMesh.
		case GameManager.TutorialType.WELCOME:
            // Step1 is read as UITextField here but as TextMesh in FIRST_TIME_SHOP, so each type's
            // prefab must carry the matching component.
            transform.FindChild("Step1").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_welcome1");
            transform.FindChild("Step1/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Step2").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_welcome2");
            transform.FindChild("Step2/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
		// One lesson under LessonBonus1, whose button reads start instead of close.
		case GameManager.TutorialType.FIRST_TIME_BREACKABLES: 
            transform.FindChild("LessonBonus1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_brekables");
            transform.FindChild("LessonBonus1/START").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("start");
			break;
		// Two lessons: LessonBonus2 moves on with NEXT, and LessonBonus3 ends with START.
		case GameManager.TutorialType.FIRST_TIME_WINDOWS:
            transform.FindChild("LessonBonus2").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_windows1");
            transform.FindChild("LessonBonus2/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("LessonBonus3").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_windows2");
            transform.FindChild("LessonBonus3/START").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("start");  
			break;

        // The four coin pack cases share one layout, a UITextField Step1 with a TextMesh CLOSE,
        // and differ only in the text key.
        case GameManager.TutorialType.BOUGHT_COINPACK1:
            transform.FindChild("Step1").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_bought_coinpack1");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;

        case GameManager.TutorialType.BOUGHT_COINPACK2:
            transform.FindChild("Step1").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_bought_coinpack2");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;

        case GameManager.TutorialType.BOUGHT_COINPACK3:
            transform.FindChild("Step1").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_bought_coinpack3");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;

        case GameManager.TutorialType.BOUGHT_COINPACK4:
            transform.FindChild("Step1").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("tutorial_bought_coinpack4");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;

        // Uses the LessonPreShop layout, shared with INVITE_TO_SHOP and INVITE_TO_MINIGAME.
        case GameManager.TutorialType.FIRST_TIME_INVENTORY:
            transform.FindChild("LessonPreShop").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_first_time_inventory");
            transform.FindChild("LessonPreShop/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;
			
        // The three inventory cases use a TextMesh Step1 with CLOSE and differ only in the key.
        case GameManager.TutorialType.INVENTORY_COLLECTIONS:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_inv_collections");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		case GameManager.TutorialType.INVENTORY_SHURIKENS:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_inv_shurikens");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		case GameManager.TutorialType.INVENTORY_SCROLLS:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_inv_scrolls");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		// Fills exactly the same children with the same keys as HOW_TO_PLAY, so both types can
		// share one lesson layout.
		case GameManager.TutorialType.SWIPE:
            transform.FindChild("Lesson0").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson0");
            transform.FindChild("Lesson0/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Lesson1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson1");
            transform.FindChild("Lesson1/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Lesson2").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson2"); 
            transform.FindChild("Lesson2/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson3").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson3"); 
            transform.FindChild("Lesson3/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");            
            transform.FindChild("Lesson4").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson4"); 
            transform.FindChild("Lesson4/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson5").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson5"); 
            transform.FindChild("Lesson5/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson6").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson6"); 
            transform.FindChild("Lesson6/TEXT2").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play_lesson6_coins");              
            transform.FindChild("Lesson6/TEXT3").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play_lesson6_50coins");
            transform.FindChild("Lesson6/TEXT4").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("how_to_play_lesson6_health"); 
            transform.FindChild("Lesson6/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");            
            transform.FindChild("Lesson7").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson7"); 
            transform.FindChild("Lesson7/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");                        
            transform.FindChild("Lesson8").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("how_to_play_lesson8"); 
            transform.FindChild("Lesson8/EXIT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		// Same LessonPreShop layout as FIRST_TIME_INVENTORY, with its own key.
		case GameManager.TutorialType.INVITE_TO_SHOP:
            transform.FindChild("LessonPreShop").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_invite_to_shop");
            transform.FindChild("LessonPreShop/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		
		// Three steps, all TextMesh: Step1 and Step2 with NEXT, and Step3 with CLOSE.
		case GameManager.TutorialType.FIRST_TIME_REWARD:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_reward1");
            transform.FindChild("Step1/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Step2").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_reward2");
            transform.FindChild("Step2/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Step3").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_reward3");
            transform.FindChild("Step3/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		// Two steps: Step1 with NEXT and Step2 with CLOSE.
		case GameManager.TutorialType.SHOP_COLLECTIONS:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_shop_coll1");
            transform.FindChild("Step1/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Step2").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_shop_coll2");
            transform.FindChild("Step2/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
			
		// One TextMesh step with CLOSE, as in SHOP_CURRENCY.
		case GameManager.TutorialType.SHOP_SCROLLS:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_shop_scroll");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;

        // Two steps with the same Step1 NEXT and Step2 CLOSE layout as SHOP_COLLECTIONS.
        case GameManager.TutorialType.SHOP_ELIXIRS:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_shop_elixir1");
            transform.FindChild("Step1/NEXT").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("next");
            transform.FindChild("Step2").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_shop_elixir2");
            transform.FindChild("Step2/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
            break;
			
		case GameManager.TutorialType.SHOP_CURRENCY:
            transform.FindChild("Step1").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_shop_currency");
            transform.FindChild("Step1/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;

		// The LessonPreShop layout again, with the minigame invitation key.
		case GameManager.TutorialType.INVITE_TO_MINIGAME:
            transform.FindChild("LessonPreShop").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("tutorial_invite_to_minigame");
            transform.FindChild("LessonPreShop/CLOSE").gameObject.GetComponent<TextMesh>().text = Translator.Instance.GetText("close");
			break;
		}
		
		// Plays the default clip on whichever animation component exists, preferring
		// AnimationUnpausable so that its PauseAnim, ResumeAnim and IsPaused are the ones used in
		// later steps.
		if(animUnpausable != null)
		{
			animUnpausable.PlayAnim(animUnpausable.anim.clip.name);
		}
		else
		{
			anim.Play(anim.clip.name);
		}

        // Sent after the texts are set and the clip has started. It reaches components under the
        // LevelRoot object with tutorialType as the argument, and DontRequireReceiver lets it pass
        // when nothing listens.
        LevelRoot.Instance.BroadcastMessage("OnTutorialPopupShown", tutorialType, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Hands removal to GameInterface with both the type and this GameObject; this class does not
	/// destroy the popup itself.
	/// </summary>
	void RemoveMeEvent()
	{
        interfaces.RemoveTutorialPopup(tutorialType, gameObject);
	}
	
	/// <summary>
	/// Freezes the current step: PauseAnim on the unpausable path, speed 0 on the plain one.
	/// OnNextRelease tests for exactly these states, so the two must change together.
	/// </summary>
	void StopTutorialAnimEvent()
	{
		if(animUnpausable != null)
		{
			animUnpausable.PauseAnim();
		}
		else
		{
			// Speed 0 holds the clip at its current frame without stopping it, so setting speed
			// back to 1 continues from that same frame.
			anim[anim.clip.name].speed = 0;
		}
	}
	
	void OnSkipRelease ()
	{
	}
	
	/// <summary>
	/// Advances only from a frozen step: a paused AnimationUnpausable is resumed, or a plain clip
	/// with speed 0 or less gets speed 1. A tap while the clip runs does nothing, not even the
	/// click.
	/// </summary>
	void OnNextRelease(UIButton button)
	{
		if(animUnpausable != null)
		{
			if(animUnpausable.IsPaused)
			{
                AudioManager.Instance.PlaySoundDuringPause("Click");
				animUnpausable.ResumeAnim();
			}
		}
		else if (anim[anim.clip.name].speed <= 0)
		{
            AudioManager.Instance.PlaySoundDuringPause("Click");
			// Restoring speed 1 continues the clip from the frame where it was held.
			anim[anim.clip.name].speed = 1;
		}
	}
}
