/*
 * Init connects to Billing. Purchase passes the sku with two callbacks, and whichever one the
 * service calls is forwarded to the GameInterface found by tag at that moment.
 */
using UnityEngine;

// Buys coin packs through the billing service; its answer reaches GameInterface.
public static class InAppPurchaseManager
{
	public static void Init()
	{
		Billing.instance.Connect();
	}

	public static void Purchase(string sku)
	{
		Billing.instance.Purchase(sku, OnPurchaseCompleted, OnPurchaseFailed);
	}

	private static void OnPurchaseCompleted(string sku)
	{
		GetGameInterface().OnProductPurchaseCompleted(sku);
	}

	private static void OnPurchaseFailed(string message)
	{
		GetGameInterface().OnProductPurchaseFailed(message);
	}

	private static GameInterface GetGameInterface()
	{
		return GameObject.FindGameObjectWithTag("interface").GetComponent<GameInterface>();
	}
}
