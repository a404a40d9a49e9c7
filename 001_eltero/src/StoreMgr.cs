/*
 * Tracks how many of each configured in-app item the user owns, and routes login, restore and
 * purchase requests to a store back end chosen by platform at Init. A request sets mIsLoggingIn or
 * mIsPurchasing and returns straight away. The back end later calls the delegates bound in Init,
 * which clear those flags, update counts and raise OnItemPurchased or OnItemRestored. Restored
 * counts wait in mRestoreTmp until the whole restore finishes. Load fills the counts and the sync
 * flag from UserData at Init, and FlushState writes them back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store manager. Wraps Google IAB and iOS StoreKits.
///
/// Notes on usage:
///
/// - most of these events are async. If you call "login" then you'll want to listen in for the
///   OnLoginResult event to see when the user has logged in or failed.
///
/// - you may want to restore purchases -- we don't currently do this automatically (not a good idea) but
///   We could potentially add a flag in the future to do that work.
/// 
/// - don't forget the billing support event!  This is important to see if purchases are supported
///   or not.
/// </summary>
public class StoreMgr : MonoSingleton<StoreMgr> {
	
	public class Item
	{
		/// <summary>
		/// Updated by purchases and restores and by Load; reset to 0 by ResetState.
		/// </summary>
		public int numPurchased = 0; // number of items purchased
		public string descName = string.Empty; // shortname for debugging
		public string description = string.Empty; // description shown in store
	}
		
	public abstract class IPlatformImplementation
	{
		public delegate void ComResult(bool success);
		/// <summary>
		/// The count is read by sign: above 0 is the number bought, 0 is a cancel, and below 0 is a
		/// failure.
		/// </summary>
		public delegate void PurchaseResult(string itemName, int numPurchased);
			
		public ComResult OnLoginResult;
		public ComResult OnRestoreTransactionsDone;
		public PurchaseResult OnPurchaseDone;
		/// <summary>
		/// Restored items are reported one by one, then OnRestoreTransactionsDone closes the batch.
		/// </summary>
		public PurchaseResult OnRestorePurchaseDone;
			
		public abstract void Init(ConfigData config);
		public abstract bool IsLoggedIn
		{
			get;
		}
		public abstract bool HasStoreAccount
		{
			get;
		}
		public abstract void Login();
		public abstract void RestoreTransactions();
		public abstract void Purchase(string itemName, int numItems);
		public abstract bool HasOwnStoreProgressPopup
		{
			get;
		}
		public abstract bool HasOwnStoreComfirmedPopup
		{
			get;
		}
		public abstract string StoreName
		{
			get;
		}
	}
	
	public delegate void ItemPurchasedDelegate(string name, int numPurchased);
	
	// items available to purchase
	private static Dictionary<string, Item> mItems = new Dictionary<string, Item>();
	
	/// <summary>
	/// Chosen once in Init; every property below reads it, so none of them may be used before Init.
	/// </summary>
	private static IPlatformImplementation mImplementation;
	
    public static event ItemPurchasedDelegate OnItemPurchased;
	/// <summary>
	/// Fired once per restored item only after a successful restore completes.
	/// </summary>
	public static event ItemPurchasedDelegate OnItemRestored;

	/// <summary>
	/// True once a restore has finished successfully. Load keeps the saved value only if the save
	/// was not taken mid-purchase.
	/// </summary>
	private static bool mIsSynced = false;
	
	/// <summary>
	/// Also set by RestoreTransaction, so it covers any login or restore in flight.
	/// </summary>
	private static bool mIsLoggingIn = false;
	private static bool mIsPurchasing = false;
	
	// restore dictionary; makes sure we play all of our events out after completely sync'ing
	private static Dictionary<string, int> mRestoreTmp = new Dictionary<string, int>();
	
	public static void Init()
    {
		if (MonoSingleton<StoreMgr>.SingletonNotCreated)
		{
			ConfigData root = ConfigData.GetRootConfig("storemgr");
			bool forceNull = root.GetBoolean("forcenull");
			
			// iOS and Android get their store back ends unless forcenull is set; every other
			// platform, such as the editor, gets StoreMgr_Null.
			if ((Application.platform == RuntimePlatform.IPhonePlayer) && !forceNull)
			{
				mImplementation = new StoreMgr_StoreKit();
			}
			else if ((Application.platform == RuntimePlatform.Android) && !forceNull)
			{
				mImplementation = new StoreMgr_GoogleIAB();
			}
			else
			{
				mImplementation = new StoreMgr_Null();
			}
			
			// bind events
			mImplementation.OnLoginResult = OnLogin;
			// Delegates are bound before the back end's Init so any callback it raises already has
			// a target.
			mImplementation.OnRestoreTransactionsDone = OnSynced;
			mImplementation.OnPurchaseDone = OnItemPurchasedInternal;
			mImplementation.OnRestorePurchaseDone = OnItemRestoredInternal;

			mImplementation.OnRestoreTransactionsDone = OnSynced;			
			
			// now copy over available items
			ConfigData itemsRoot = root.GetSubConfig("items");
			foreach (ConfigData data in itemsRoot.GetSubConfigs("item"))
			{
				Item i = new Item();
				
				i.descName = data.GetString("descName");
				i.description = data.GetString("description");
				
				i.numPurchased = 0;
				
				// Keyed by the config entry name, which is the itemName every other method takes;
				// a repeated name makes Add throw.
				mItems.Add(data.Name, i);
			}
			
			// give the architectures the configurator chance to do their thing
			mImplementation.Init(root);

			// Load must follow the item loop, since it only fills counts for names already in
			// mItems.
			Load();
			
			InitSingleton();
		}
		else
		{
			Debug.LogWarning("StoreMgr already initialized!");
		}				
	}
	
	/// <summary>
	/// Forces a flush of the items bought to the user file.
	/// </summary>
	public static void FlushState()
	{
		Save();
	}

	/// <summary>
	/// Resets to the state where items are depurchased. This should only be called during debug,
	/// it really has no other good use.
	/// </summary>
	public static void ResetState()
	{
		// Refuses while a login, restore or purchase is in flight, since that callback would then
		// rewrite counts or flags.
		if (IsBusy)
		{
			Debug.LogError("StoreMgr: tried to reset when busy -- we don't handle this case at the moment!");
			return;
		}
		
		foreach (Item v in mItems.Values)
		{
			v.numPurchased = 0;
		}
		
		// Only memory is reset; the saved copy changes on the next Save.
		mIsSynced = false;
	}

	// external world interface
	public static bool HasStoreAccount
	{
		get { return mImplementation.HasStoreAccount; }
	}
	
	public static bool IsBusy
	{
		get { return mIsLoggingIn || mIsPurchasing; }
	}
	
	public static bool IsLoggedIn
	{
		get { return mImplementation.IsLoggedIn; }
	}
	
	public static bool IsSynced
	{
		get { return mIsSynced; }
	}
	
	/// <summary>
	/// Login. Requires that the store is in a state where it can initiate logins!
	/// </summary>	
	public static void Login()
	{
		// Already logged in, logging in, or offline makes this return silently with no event, so
		// callers check IsLoggedIn themselves.
		if (IsLoggedIn || mIsLoggingIn || Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		mIsLoggingIn = true;
		mImplementation.Login();		
	}
	
	/// <summary>
	/// Explicitly attempts to restore all purchased transactions. This is an async operation.
	/// You should really only need to call this if you do your own remote sync of
	/// items -- in general this is app specific
	/// </summary>
	public static void RestoreTransaction()
	{
		// Needs a finished login, and shares mIsLoggingIn with Login so a login and a restore
		// never run together.
		if (!IsLoggedIn || mIsLoggingIn || Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		mIsLoggingIn = true;
		mImplementation.RestoreTransactions();
	}
	
	/// <summary>
	/// Handle to get the state of items. Only valid after login process complete, so don't get
	/// too excited.
	/// </summary>
	public static Item GetItem(string itemName)
	{
		// An unknown name throws KeyNotFoundException, as it does in the two lookups below.
		return mItems[itemName];
	}
	
	/// <summary>
    /// Gets the number of purchased items of this type.
    /// </summary>
	public static int NumPurchasesOfItem(string itemName)
	{
		Item item = mItems[itemName];
		return (item.numPurchased);
	}
	
	/// <summary>
    /// Determines if item has been purchased.
    /// </summary>
	public static bool IsPurchased(string itemName)
	{
		return (mItems[itemName].numPurchased > 0);
	}
	
	
	// purchasing
	
    public static void Purchase(string itemName)
    {
		Purchase(itemName, 1);
    }
	
	/// <summary>
	/// Purchase the specified item. Beware, this is an async operation! You should set up your
	/// OnItemPurchased event correctly and not rely on code execution afterwards.
	/// </summary>	
    public static void Purchase(string itemName, int numItems)
    {
		Debug.Log("PURCHASING");
		// One purchase at a time; mIsPurchasing is cleared only in OnItemPurchasedInternal.
		if (IsLoggedIn && !mIsPurchasing)
		{
			mIsPurchasing = true;
			mImplementation.Purchase(itemName, numItems);
			return;
		}
		
		// no can do
		if (mIsPurchasing)
			Debug.LogWarning("StoreMgr: cannot purchase " + itemName + ", currently purchasing something else!");
		else
			Debug.LogWarning("StoreMgr: tried to purchase item " + itemName + " when not logged in!  Check for login state first!");
		// A refused request still raises OnItemPurchased with -1, synchronously, so listeners
		// handle it like a failed purchase.
		if (OnItemPurchased != null)
			OnItemPurchased(itemName, -1);
    }
	
	public static string StoreName
	{
		get { return mImplementation.StoreName; }
	}
	
	// internal

    /// <summary>
    /// On login -- this is pretty much a NOOP
    /// </summary>
    private static void OnLogin(bool success)
    {
		// The result is not stored here; IsLoggedIn reads the back end live.
		mIsLoggingIn = false;
    }

	/// <summary>
	/// Host syncing of items. This is run when we've done a restore transactions -- those results
	/// are accrued when we get the OnRestorePurchaseDone events, but we hold the state in temp
	/// and don't fire any of our events yet -- we want to wait until we are completely synced.
	/// </summary>
	private static void OnSynced(bool success)
	{
		// On failure the gathered counts are discarded and IsSynced becomes false.
		if (success)
		{
			foreach (KeyValuePair<string, int> kv in mRestoreTmp)
			{
				if (mItems.ContainsKey(kv.Key))
				{
					// Restored counts replace the local count rather than adding to it: a local 3
					// and a restored 1 leave 1.
					mItems[kv.Key].numPurchased = kv.Value;
					if (OnItemRestored != null)
						OnItemRestored(kv.Key, kv.Value);
				}
				else
				{
					Debug.LogWarning("StoreMgr: tried to restore non-existant item: " + kv.Key);
				}
			}
		}
		
		mRestoreTmp.Clear();
		mIsSynced = success;
		mIsLoggingIn = false;
	}
	
	private static void OnItemPurchasedInternal(string itemName, int numPurchased)
	{
		if (numPurchased > 0)
		{
			// Adds to the count, so owning 2 and buying 1 gives 3. A cancel (0) changes nothing
			// but still ends the purchase and fires the event.
			mItems[itemName].numPurchased += numPurchased;
		}
		else if (numPurchased < 0)
		{
			Debug.LogWarning("StoreMgr: couldn't purchase an item: " + itemName);
		}
		
		mIsPurchasing = false;
		
		if (OnItemPurchased != null)
			OnItemPurchased(itemName, numPurchased);
	}

    /// <summary>
    /// On item restored. Not much to do here -- we will need to make sure that we resync the item
	/// list though. We cache it in the temp array so we can fire off an event on it after we
	/// finish syncing.
    /// </summary>
    private static void OnItemRestoredInternal(string itemName, int numPurchased)
    {
		if (numPurchased > 0)
		{
			// If the same item is restored twice before OnSynced clears the dictionary, Add
			// throws.
			mRestoreTmp.Add(itemName, numPurchased);
		}
		else if (numPurchased < 0)
		{
			Debug.LogWarning("StoreMgr: couldn't restore an item: " + itemName);
		}
			
    }
	
	private static void Load()
	{
		string savedData = UserData.GetString("StoreMgr");
		// With nothing saved, all counts stay 0 and IsSynced stays false.
		if (savedData != string.Empty)
		{
			SerializeUtil util = new SerializeUtil(savedData);
			
			foreach (KeyValuePair<string, Item> kv in mItems)
			{
				kv.Value.numPurchased = util.GetInt(kv.Key);
			}
			
			// A save made during a purchase forces a re-sync, because that purchase's outcome
			// never reached the saved counts.
			mIsSynced = ((util.GetInt("StoreMgrSynced") != 0) && (util.GetInt("StoreMgrWasPurchasing") == 0));
		}
	}
	
	private static void Save()
	{
		SerializeUtil util = new SerializeUtil();
		foreach (KeyValuePair<string, Item> kv in mItems)
		{
			util.SetInt(kv.Key, kv.Value.numPurchased);
		}
		
		util.SetInt("StoreMgrSynced", mIsSynced ? 1 : 0);
		// Saved so the next Load can tell whether a purchase was pending at save time.
		util.SetInt("StoreMgrWasPurchasing", mIsPurchasing ? 1 : 0);
		
		// save
		UserData.SetString("StoreMgr", util.SerializedState);
	}
}
