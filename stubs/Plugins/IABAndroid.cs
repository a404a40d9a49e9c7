// Stand-in for the Google in-app billing plugin for Android and its event manager. Billing is supported, but nobody
// pays here: a purchase ends with the checkout left unpaid, which the store reports as cancelled. Only a test's
// own MarkPaidForTest call makes a product's purchase succeed; restoring finds nothing paid.
using System;
using System.Collections.Generic;

public static class IABAndroid
{
	static readonly HashSet<string> paid = new HashSet<string>();

	// For tests only: the store now takes payment for productId. Nothing in the game, start or player calls this.
	public static void MarkPaidForTest(string productId)
	{
		paid.Add(productId);
	}

	// Binding to the store also checks billing, as the store does on first use.
	public static void init(string publicKey)
	{
		startCheckBillingAvailableRequest();
	}

	public static void startCheckBillingAvailableRequest()
	{
		PluginHost.Later(() => IABAndroidManager.BillingChecked(true));
	}

	public static void purchaseProduct(string productId)
	{
		PluginHost.Later(() => IABAndroidManager.Purchase(productId, paid.Contains(productId)));
	}

	public static void restoreTransactions()
	{
		PluginHost.Later(IABAndroidManager.Restored);
	}

	internal static void Reset()
	{
		paid.Clear();
		IABAndroidManager.Reset();
	}
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent, purchaseCancelledEvent, purchaseFailedEvent, transactionRestoreFailedEvent;
	public static event Action transactionsRestoredEvent;

	internal static void BillingChecked(bool supported) { billingSupportedEvent?.Invoke(supported); }
	internal static void Restored() { transactionsRestoredEvent?.Invoke(); }

	internal static void Purchase(string productId, bool paid)
	{
		if (paid) purchaseSucceededEvent?.Invoke(productId);
		else purchaseCancelledEvent?.Invoke(productId);
	}

	internal static void Reset()
	{
		billingSupportedEvent = null;
		purchaseSucceededEvent = purchaseCancelledEvent = purchaseFailedEvent = transactionRestoreFailedEvent = null;
		transactionsRestoredEvent = null;
	}
}
