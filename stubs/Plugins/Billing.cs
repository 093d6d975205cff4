// Stands in for the Android billing (in-app purchase) plugin: no payment can be made here, so every
// purchase ends unpaid, answered on the next frame with a failure message. Only a test's own call to
// SetPaidForTest marks a product paid, for one purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Billing : SA_Singleton<Billing>
{
	private static readonly HashSet<string> paidForTest = new HashSet<string>();

	public static void SetPaidForTest(string sku)
	{
		paidForTest.Add(sku);
	}

	public bool IsConnected { get; private set; }

	private readonly List<Action> answers = new List<Action>();

	public void Connect()
	{
		IsConnected = true;
	}

	public void Purchase(string sku, Action<string> onPaid, Action<string> onFailed)
	{
		if (IsConnected && paidForTest.Remove(sku))
			answers.Add(() => onPaid(sku));
		else
			answers.Add(() => onFailed(IsConnected ? "Purchase of " + sku + " not paid: no payment can be made here" : "Billing service not connected"));
	}

	void Update()
	{
		List<Action> due = new List<Action>(answers);
		answers.Clear();
		foreach (Action answer in due)
			answer();
	}
}
