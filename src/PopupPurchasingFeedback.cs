/*
 * A "processing purchase" popup that shows the money sack picture matching the coin pack being
 * bought. The animation root is hidden in Awake and shown by PlayEnterAnim, which also clears
 * RemoveTimer. Once RemoveTimer is set to a positive time, Update closes the popup through
 * GameInterface after TimeManager's time passes that value.
 */
using UnityEngine;

public class PopupPurchasingFeedback : MonoBehaviour
{
    public UITextField feedbackTextfield;

    private GameInterface gameInterface;

    [System.NonSerialized]
    public float RemoveTimer = -1f;

    private void LocalizeTexts()
    {
        feedbackTextfield.text = Translator.Instance.GetText("processing_purchase");
    }

    private void Awake()
    {
        transform.FindChild("animationRoot").gameObject.SetActive(false);
    }

    private void Start()
    {
        this.gameInterface = GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
        LocalizeTexts();
    }

    private void Update()
    {
        if (RemoveTimer > 0f && TimeManager.GetTime > RemoveTimer)
        {
            gameInterface.RemovePurchasingFeedbackPopup();     
        }
    }

    public void Setup(Inventory.CoinPackItem item)
    {
        // Each sack is active only when the id matches its pack. Any other id hides all four.
        transform.FindChild("animationRoot/UI_ShopMoneySack1").gameObject.SetActive(item.id.Equals("coinpack_1"));
        transform.FindChild("animationRoot/UI_ShopMoneySack2").gameObject.SetActive(item.id.Equals("coinpack_2"));
        transform.FindChild("animationRoot/UI_ShopMoneySack3").gameObject.SetActive(item.id.Equals("coinpack_3"));
        transform.FindChild("animationRoot/UI_ShopMoneySack4").gameObject.SetActive(item.id.Equals("coinpack_4"));
    }

    public void PlayEnterAnim()
    {
        this.RemoveTimer = -1f;
        transform.FindChild("animationRoot").gameObject.SetActive(true);
        // This fixed string replaces the localized text set in Start. UpdateFeedback can overwrite
        // it later.
        this.feedbackTextfield.text = "PURCHASING ...";
    }
	
	public void PlayExitAnim()
	{
        transform.FindChild("animationRoot").gameObject.SetActive(false);
    }

    public void UpdateFeedback(string str)
    {
        this.feedbackTextfield.text = str;
    }

}
