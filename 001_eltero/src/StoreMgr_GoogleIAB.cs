/*
 * Implements the store back end on Android with the IABAndroid plugin, translating config item
 * names to Google product ids and back. Init reads the item list and public key from config and
 * hooks the plugin events. The first Login initialises the plugin with the key, and later logins
 * only re-probe billing. The billingSupported event both sets IsLoggedIn and answers the login.
 * Purchase and restore results come back as plugin events and are passed to StoreMgr's delegates,
 * with counts of 1, 0 or -1 for purchases.
 */
using System.Collections.Generic;

using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// Store Mgr Google IAB Impls, based on Prime31 Code
////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Google in app billing IMPL. Testing notes:
/// 
/// To test, set up an app in Unity without AndroidManifest.xml set up right. Instead,
/// make sure that com.android.vending.BILLING is set as a <user-permission>. Then,
/// in your root Activity class (ie, whatever is launched in Unity in your AndroidManifest.xml)
/// set onActivityResult to the following:
/// 
///    protected void onActivityResult (int requestCode, int responseCode, Intent intent)
///    {
///        if (IABAndroid.instance ().onActivityResult (requestCode, responseCode, intent))
///            return;
///            
///        super.onActivityResult (requestCode, responseCode, intent);
///    }
/// </summary>
public class StoreMgr_GoogleIAB : StoreMgr.IPlatformImplementation
{
    /// <summary>
    /// Ensures IABAndroid.init runs only once, on the first Login.
    /// </summary>
    private bool mInitCalled = false;
    private bool mIsBillingSupported = false;
    private string mPublicKey;
    private Dictionary<string, string> mNameToId = new Dictionary<string, string>();
    /// <summary>
    /// Filled together from the same config entries: names map to ids for outgoing purchases, and
    /// ids map back to names for incoming events. Two items sharing one product id make Add throw.
    /// </summary>
    private Dictionary<string, string> mIdToName = new Dictionary<string, string>();
	

    public override void Init(ConfigData config)
    {
		// gather up the items so we can map the products
        ConfigData itemConfigs = config.GetSubConfig("items");
        foreach (ConfigData data in itemConfigs.GetSubConfigs("item"))
        {
        	string nm = data.Name;
			// Each item must carry a googleiab sub-config with an id.
			string id = data.GetSubConfig("googleiab").GetString("id");
			
        	mNameToId.Add(nm, id);
			mIdToName.Add(id, nm);
        }
		
		// read in the public key from service section
		mPublicKey = config.GetSubConfig("service").GetSubConfig("googleiab").GetString("publickey");
		
		// hook up event handlers		
		IABAndroidManager.billingSupportedEvent += billingSupported;
		IABAndroidManager.purchaseSucceededEvent += purchaseSucceeded;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelled;
		IABAndroidManager.purchaseFailedEvent += purchaseFailed;
		
		IABAndroidManager.transactionsRestoredEvent += transactionsRestoreSucceeded;
		IABAndroidManager.transactionRestoreFailedEvent += transactionsRestoreError;
    }
    
    public override bool IsLoggedIn
    {
        // Logged in here means only that the last billingSupported event reported support.
        get { return mIsBillingSupported; }
    }
   
   	// GIAB doesn't have "requiring" accounts
    public override bool HasStoreAccount
	{
		get { return true; }
	}
    
    public override void Login()
    {
        // test for support
		// need to call once with key, but after the first time, this just performs probe for billing
        if (mInitCalled)
			IABAndroid.startCheckBillingAvailableRequest();
        else
        {
            IABAndroid.init(mPublicKey);
            mInitCalled = true;
        }
   }
   
   public override void RestoreTransactions()
   {
		// this is a rather slow operation since it actually queries the google market for the state
		// of all products. Much quicker if you know exactly which products to check for.
		IABAndroid.restoreTransactions();
   }

   public override void Purchase(string itemName, int numItems)
   {
		// Only single-item purchases go through; asking for 2 fails at once with -1,
		// synchronously, before the plugin is touched.
		if (numItems > 1)
		{
       		Debug.LogWarning("StoreMgr_GoogleIAB: warning, store manager does not support purchasing more than one item!");
			OnPurchaseDone(itemName, -1);
			return;
		}
		
        // An item name missing from the config throws here instead of reporting a failure.
        IABAndroid.purchaseProduct(mNameToId[itemName]);
   }
   
   public override bool HasOwnStoreProgressPopup
   {
   		get { return true; }
   }
   
   public override bool HasOwnStoreComfirmedPopup
   {
   		get { return false; }
   }
   
   public override string StoreName
   {
   		get { return "Android Market"; }
   }

   private void billingSupported(bool isSupported)
   {
       mIsBillingSupported = isSupported;
       // Answers StoreMgr's pending login with the same flag, which clears its login-busy state.
       OnLoginResult(isSupported);
   }
	
	private void purchaseSucceeded(string productId)
	{
		// Each plugin success counts as exactly one item.
		OnPurchaseDone(mIdToName[productId], 1);
	}
	
	private void purchaseFailed(string productId)
	{
		// A failure is reported as -1, which StoreMgr logs without changing the count.
		OnPurchaseDone(mIdToName[productId], -1);
	}
	
	private void purchaseCancelled(string productId)
	{
		// A cancel is reported as 0, which StoreMgr treats as no change.
		OnPurchaseDone(mIdToName[productId], 0);
	}
	
	private void transactionsRestoreSucceeded()
	{
		OnRestoreTransactionsDone(true);
	}
	
	private void transactionsRestoreError(string error)
	{
		// The error text is dropped, and StoreMgr discards any restored counts it gathered.
		OnRestoreTransactionsDone(false);
	}
}
