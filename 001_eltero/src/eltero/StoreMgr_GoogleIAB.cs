/*
 * Google Play billing backend for StoreMgr. Init builds two-way maps between local item names and
 * Play product ids and subscribes to the GoogleIABManager events. Login starts billing with the
 * configured public key, and the billing-supported events answer it. A purchase remembers the
 * pending product id, so the success or failure event can be reported under the local name. A
 * restore queries all known ids, reports each product as owned or not, then signals completion.
 */
using System.Collections.Generic;
using UnityEngine;

namespace eltero
{
public class StoreMgr_GoogleIAB : StoreMgr.IPlatformImplementation
{	
	
	public StoreMgr_GoogleIAB()
	{
		
	}

	/// <summary>
	/// A duplicate name or id throws from Dictionary.Add. Handlers are added on every call, so a
	/// second Init would deliver each event twice.
	/// </summary>
	public override void Init(Config config)
	{
		Config itemsConfig = config.GetSubConfig("items");
		foreach (Config itemConfig in itemsConfig.GetSubConfigs("item"))
		{
			string itemName = itemConfig.Name;
			
			string itemId = itemConfig.GetSubConfig("googleiab").GetString("id");
			
			mNameToId.Add(itemName, itemId);
			mIdToName.Add(itemId, itemName);
		}

		mPublicKey = config.GetSubConfig("service").GetSubConfig("googleiab").GetString("publickey");


		GoogleIABManager.billingSupportedEvent += billingSupported;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailed;
	}
	
	public override bool IsLoggedIn
	{
		// in this flow, Login is stateless, so we just return whether billing is supported
		get { return mIsBillingSupported; }
	}

	public override bool HasStoreAccount
	{ 
		get { return true; }	// always true for GooglePlay
	}

	public override void Login()
	{
		GoogleIAB.init(mPublicKey);
	}

	public override void RestoreTransactions()
	{
		// Queries every configured id; returned purchases whose id is not in the map are skipped
		// later.
		string[] skus = new string[mIdToName.Keys.Count];
		mIdToName.Keys.CopyTo(skus, 0);
		GoogleIAB.queryInventory(skus);
	}

	public override void Purchase(string itemName, int numItems)
	{
		// Only single purchases are supported; a larger count is answered at once with -1 without
		// contacting the store.
		if (numItems > 1) { Debug.LogWarning("StoreMgr_GoogleIAB: warning, store manager does not support purchasing more than one item!"); OnPurchaseDone(itemName, -1); return; }
		// Only one purchase can be pending, because the id is kept in this single field;
		// StoreMgr's busy check prevents overlap.
		mCurPurchaseId = mNameToId[itemName];
		GoogleIAB.purchaseProduct(mCurPurchaseId);
	}

	public override bool HasOwnStoreProgressPopup
	{
		get { return true; }	// googleIAB presents its own dialog
	}

	public override bool HasOwnStoreComfirmedPopup
	{
		get { return false; }
	}

	public override bool CanDoQuietLoginAndRestore
	{
		get { return true; }	// google play doesn't prompt for credentials
	}

	public override bool LoginAlsoRestores
	{
		get { return false; }
	}

	public override string StoreName
	{
		get { return "Google Play Store"; }
	}

	private void billingSupported ()
	{
		mIsBillingSupported = true;
		OnLoginResult(true);
	}
	
	private void billingNotSupported (string reason)
	{
		mIsBillingSupported = false;
		OnLoginResult(false);
	}

	private void purchaseSucceeded(GooglePurchase googlePurchase)
	{
		OnPurchaseDone(mIdToName[mCurPurchaseId], 1);
		mCurPurchaseId = string.Empty;
	}
	
	/// <summary>
	/// A cancel maps to 0, which StoreMgr treats as nothing bought without a warning. For example,
	/// a reason containing "Cancel" gives 0, while "item unavailable" gives -1.
	/// </summary>
	private void purchaseFailed(string reason)
	{
		// best guess: anything other than a user cancel will result in an error message
		int numPurchased = (reason.Contains("cancel") || reason.Contains("Cancel")) ? 0 : -1;
		OnPurchaseDone(mIdToName[mCurPurchaseId], numPurchased);
		mCurPurchaseId = string.Empty;
	}

	void queryInventorySucceeded (List<GooglePurchase> googlePurchases, List<GoogleSkuInfo> googleSkuInfos)
	{
		foreach(GooglePurchase purchase in googlePurchases)
		{
			if (mIdToName.ContainsKey(purchase.productId))
			{
				// if purchasestate is Purchased, send '1', if something else send 0
				int numPurchased = (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) ? 1 : 0;
				OnRestorePurchaseDone(mIdToName[purchase.productId], numPurchased);	// restore each item
			}
		}
		OnRestoreTransactionsDone(true);	// once all done, finish restore
	}
	
	void queryInventoryFailed (string reason)
	{
		OnRestoreTransactionsDone(false);	// restored transactions finished
	}
	
	Dictionary<string, string> mNameToId = new Dictionary<string, string>();	// mapping from local names to google ids
	/// <summary>
	/// Reverse of mNameToId; turns Play product ids from events back into local item names.
	/// </summary>
	Dictionary<string, string> mIdToName = new Dictionary<string, string>();
	
	private string mCurPurchaseId = string.Empty;

	private bool mIsBillingSupported;
	private string mPublicKey;

	
}
} // end eltero namespace
