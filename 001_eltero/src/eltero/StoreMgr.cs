/*
 * Static facade over one in-app store backend, held in a Unity singleton so it can run coroutines.
 * On singleton init it picks the backend from the platform's "store" config value, or else from
 * the runtime platform. It then wires the backend's result callbacks to private handlers, builds
 * the item table from config and loads saved purchase counts. Login, RestoreTransaction and
 * Purchase each set mCurInteraction before calling the backend, and the matching callback clears
 * it, so only one store request is in flight at a time. Purchase counts reach UserData only when
 * FlushState is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace eltero
{
public class StoreMgr : MonoSingleton<StoreMgr> 
{
	public StoreMgr()
	{
	}

	/// <summary>
	/// numPurchased is positive on success, 0 when nothing was bought (for example a cancel) and -1
	/// on an error or a refused request.
	/// </summary>
	public delegate void ItemPurchasedDelegate(string name, int numPurchased);

    public static event ItemPurchasedDelegate OnItemPurchased;
    public static event ItemPurchasedDelegate OnItemRestored;
	
	/// <summary>
	/// Save has no other caller, so purchase counts and flags persist only after this call.
	/// </summary>
	public static void FlushState()
	{
		Save();
	}
	
	/// <summary>
	/// Zeroes every item count and marks the store unsynced in memory only; the saved state keeps
	/// the old values until the next FlushState. It is refused while a request is pending, because
	/// that request's callback would still update the counts afterwards.
	/// </summary>
	public static void ResetState()
	{
		if (IsBusy)
		{
			Debug.LogError("StoreMgr: tried to reset when busy -- we don't handle this case at the moment!");
			return; 
		}
		
		foreach (Item item in mItems.Values)
		{
			item.numPurchased = 0;
		}
		mIsSynced = false;
	}
	
	public static bool HasStoreAccount
	{
		get { return mImplementation.HasStoreAccount; }
	}
	
	/// <summary>
	/// True from the moment a request is handed to the backend until its matching callback sets the
	/// state back to None.
	/// </summary>
	public static bool IsBusy
	{
		get { return mCurInteraction != Interaction.None; }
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
	/// Does nothing when already logged in, busy or offline, and then no callback runs either.
	/// </summary>
	public static void Login()
	{
		if (!IsLoggedIn && !IsBusy && Application.internetReachability != NetworkReachability.NotReachable)
		{
			mCurInteraction = Interaction.LoggingIn;
			mImplementation.Login();
		}
	}

	/// <summary>
	/// Requires a prior login; mIsSynced is updated by OnSynced when the backend answers.
	/// </summary>
	public static void RestoreTransaction()
	{
		if (IsLoggedIn && !IsBusy && Application.internetReachability != NetworkReachability.NotReachable)
		{
			mCurInteraction = Interaction.Restoring;
			mImplementation.RestoreTransactions();
		}
	}

	public static void LoginAndRestoreTransaction()
	{
		MonoSingleton<StoreMgr>.Instance.StartCoroutine(MonoSingleton<StoreMgr>.Instance.InternalLoginAndRestoreProcess());
	}
		
	public static bool IsPurchasableItem(string itemName)
	{
		return CheckItemExists(itemName, false);
	}
	
	public static Item GetItem(string itemName)
	{
		if (!CheckItemExists(itemName, true))
		{
			return null;
		}
		return mItems[itemName];
	}

	/// <summary>
	/// With the unlock flag set, an unpurchased item reports 1 so it behaves as owned; real counts
	/// above 1 are returned unchanged.
	/// </summary>
	public static int NumPurchasesOfItem(string itemName)
	{
		if (!CheckItemExists(itemName, true))
		{
			return 0;
		}
		int itemPurchased = mItems[itemName].numPurchased;
		if (mDebugUnlock && itemPurchased < 1)
		{
			return 1;
		}
		return itemPurchased;
	}
	
	public static bool IsPurchased(string itemName)
	{
		if (!CheckItemExists(itemName, true))
		{
			return false;
		}
		return mItems[itemName].numPurchased > 0 || mDebugUnlock;
	}
	
	public static void Purchase(string itemName)
	{
		Purchase(itemName, 1);
	}
	
	/// <summary>
	/// The existence check only logs a warning; an unknown name is still passed to the backend.
	/// </summary>
	public static void Purchase(string itemName, int numItems)
	{
		CheckItemExists(itemName, true);
		if (IsLoggedIn && !IsBusy)
		{
			mCurInteraction = Interaction.Purchasing;
			mImplementation.Purchase(itemName, numItems);
			
		}
		else
		{
			if (IsBusy)
			{
				Debug.LogWarning("StoreMgr: cannot purchase " + itemName + ", currently purchasing something else!");
			}
			else
			{
				Debug.LogWarning("StoreMgr: tried to purchase item " + itemName + " when not logged in!  Check for login state first!");
			}
			// we pass -1 as an error code so the client doesn't even have to check for an IsLoggedIn / IsBusy state manually
			if (OnItemPurchased != null)
			{
				OnItemPurchased(itemName, -1);
			}
		}
	}

	public static int LastPurchaseResult
	{
		get { return mLastPurchaseResult; }
	}
	
	public static string StoreName
	{
		get { return mImplementation.StoreName; }
	}

	
	/// <summary>
	/// Runs once when the singleton initialises. Items must be added before Load, because Load only
	/// reads keys for items already in the table. The unlock flag is read last.
	/// </summary>
	protected override void OnInitSingleton()
	{
		Config rootConfig = Config.GetRootConfig("storemgr");
		
		// An empty value means no override; an unknown name logs an error and falls back to the
		// Null backend. The Amazon backend is reachable only through this override.
		string forceStore = rootConfig.GetPlatform().GetString("store");
		
		if (forceStore != string.Empty)
		{
			switch(forceStore)
			{
			case "storekit" :
				mImplementation = new StoreMgr_StoreKit();
				break;
			case "googleiab" :
				mImplementation = new StoreMgr_GoogleIAB();
				break;
			case "amazoniap" :
				mImplementation = new StoreMgr_AmazonIAP();
				break;				
			case "null" :
				mImplementation = new StoreMgr_Null();
				break;
			default :
				Debug.LogError("StoreMgr: bad forceStore name: " + forceStore);
				mImplementation = new StoreMgr_Null();
				break;
			}
		}
		else
		{
			// Without an override, only iOS and Android get a store backend; every other platform,
			// the editor included, uses StoreMgr_Null.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				mImplementation = new StoreMgr_StoreKit();
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				mImplementation = new StoreMgr_GoogleIAB();
			}
			else
			{
				mImplementation = new StoreMgr_Null();
			}
		}


		mImplementation.OnLoginResult               = OnLogin;
		mImplementation.OnRestoreTransactionsDone   = OnSynced;
		mImplementation.OnPurchaseDone              = OnItemPurchasedInternal;
		mImplementation.OnRestorePurchaseDone       = OnItemRestoredInternal;
		mImplementation.OnRestoreTransactionsDone   = OnSynced;

		Config configChildrenPositions = rootConfig.GetSubConfig("items");
		foreach (Config itemConfig in configChildrenPositions.GetSubConfigs("item"))
		{
			Item item = new Item();
			item.descName = itemConfig.GetString("descName");
			item.description = itemConfig.GetString("description");
			item.persistent = itemConfig.GetBoolean("persistent");
			item.numPurchased = 0;
			// Keyed by the config node name, which is also the name the public methods and the
			// backends use; a duplicate name throws from Dictionary.Add.
			mItems.Add(itemConfig.Name, item);
		}

		mImplementation.Init(rootConfig);

		Load();

		mDebugUnlock = rootConfig.GetBoolean("unlock");
	}
	
	/// <summary>
	/// noisy only controls the warning; the result is the same either way.
	/// </summary>
	private static bool CheckItemExists(string itemName, bool noisy)
	{
		bool success = true;
		if (!mItems.ContainsKey(itemName))
		{
			if (noisy)
			{
				Debug.LogWarning("StoreMgr: store item " + itemName + " does not exist!");
			}
			success = false;
		}
		return success;
	}
	
	/// <summary>
	/// success is ignored, because callers read IsLoggedIn from the backend. Only a LoggingIn state
	/// is cleared, so a late callback cannot end a different pending request.
	/// </summary>
	private static void OnLogin(bool success)
	{
		// we hope nothing else changed our interaction state while we were logging in
		if (mCurInteraction == Interaction.LoggingIn)
		{
			mCurInteraction = Interaction.None;
		}
	}

	/// <summary>
	/// A failed restore clears mIsSynced even if it was true before.
	/// </summary>
	private static void OnSynced(bool success)
	{
		mIsSynced = success;
		if (mCurInteraction == Interaction.Restoring)
		{
			mCurInteraction = Interaction.None;
		}
	}
	
	/// <summary>
	/// Persistent items cap at 1, while others add up: a consumable at 2 bought with 3 becomes 5.
	/// Zero changes nothing and is not logged, but it is still recorded and passed on. itemName
	/// must be a configured name, because mItems is indexed directly.
	/// </summary>
	private static void OnItemPurchasedInternal(string itemName, int numPurchased)
	{
		if (numPurchased > 0)
		{
			if (mItems[itemName].persistent)
			{
				mItems[itemName].numPurchased = 1;
			}
			else
			{
				mItems[itemName].numPurchased += numPurchased;
			}
		}
		else if (numPurchased < 0)
		{
			Debug.LogWarning("StoreMgr: couldn't purchase an item: " + itemName);
		}
		
		mLastPurchaseResult = numPurchased;
		
		// we hope nothing else changed our interaction state while we were purchasing
		if (mCurInteraction == Interaction.Purchasing)
		{
			mCurInteraction = Interaction.None;
		}
		
		// protected against this being null:
		if (OnItemPurchased != null)
		{
			OnItemPurchased(itemName, numPurchased);
		}
	}
	
	/// <summary>
	/// Only persistent items take the restored state (1 if owned, else 0). Consumable counts stay
	/// as they are, though listeners are still told. Unknown product names are skipped without a
	/// message.
	/// </summary>
	private static void OnItemRestoredInternal(string itemName, int numPurchased)
	{
		if (numPurchased >= 0)
		{
			if (mItems.ContainsKey(itemName))
			{
				if (mItems[itemName].persistent)
				{
					mItems[itemName].numPurchased = numPurchased > 0 ? 1 : 0;
				}
				
				if (OnItemRestored != null)
				{
					OnItemRestored(itemName, numPurchased);
				}
			}

		}
		else
		{
			Debug.LogWarning("StoreMgr: couldn't restore an item: " + itemName);
		}
	}
	
	/// <summary>
	/// Counts come back by item name. Synced is restored only if the saved state also had a
	/// purchase in flight: for example, Synced=1 and WasPurchasing=0 loads as unsynced. With no
	/// saved string, counts stay 0 and the store stays unsynced.
	/// </summary>
	private static void Load()
	{
		string stateString = UserData.GetString("StoreMgr");
		if (stateString != string.Empty)
		{
			SerializeUtil serializer = new SerializeUtil(stateString);
			foreach (KeyValuePair<string, Item> itemPair in mItems)
			{
				itemPair.Value.numPurchased = serializer.GetInt(itemPair.Key);
			}
			mIsSynced = (serializer.GetInt("StoreMgrSynced") != 0) && (serializer.GetInt("StoreMgrWasPurchasing") != 0);
		}
	}
	
	/// <summary>
	/// Writes one int per item, plus the synced flag and whether a purchase was pending at save
	/// time.
	/// </summary>
	private static void Save()
	{
		SerializeUtil serializer = new SerializeUtil();
		foreach (KeyValuePair<string, Item> itemPair in mItems)
		{
			serializer.SetInt(itemPair.Key, itemPair.Value.numPurchased);
		}
		serializer.SetInt("StoreMgrSynced", mIsSynced ? 1 : 0);
		serializer.SetInt("StoreMgrWasPurchasing", mCurInteraction == Interaction.Purchasing ? 1 : 0);
		UserData.SetString("StoreMgr", serializer.SerializedState);
	}
	
	/// <summary>
	/// Does nothing for backends that cannot log in without prompting. Each step waits one frame at
	/// a time until IsBusy clears. If Login or RestoreTransaction refuses to start, IsBusy is
	/// already false and the wait ends at once.
	/// </summary>
	private IEnumerator InternalLoginAndRestoreProcess()
	{
		if (mImplementation.CanDoQuietLoginAndRestore)
		{
			Debug.Log("StoreMgr: started LoginAndRestore");
			// we wait for other things to complete if we're busy
			while(IsBusy)
			{
				yield return null;
			}

			bool wasLoggedOut = !IsLoggedIn;
			// Log in first if we aren't
			if (!IsLoggedIn)
			{
				Login();
				while (IsBusy) 
				{ 
					yield return null; 
				}
			}

			// Restore (don't restore IF wasLoggedOut and also implementation LoginALSOrestores)
			bool doRestore = IsLoggedIn && !(wasLoggedOut && mImplementation.LoginAlsoRestores);
			if(doRestore)
			{
				RestoreTransaction();
				while (IsBusy) 
				{ 
					yield return null; 
				}
			}

			// If we are synced at this point, we succeeded
			if (IsSynced) { Debug.Log("StoreMgr: finished LoginAndRestore"); }
			else { Debug.Log("StoreMgr: LoginAndRestore failed"); }
		}
	}
	
	
	/// <summary>
	/// Which backend request is pending; None means idle.
	/// </summary>
	private enum Interaction
	{
		None,
		LoggingIn,
		Restoring,
		Purchasing
	}
	
	
	/// <summary>
	/// Persistent items are counted as 0 or 1, while the others accumulate.
	/// </summary>
	public class Item
	{
		public bool persistent;
		public int numPurchased;
		
		public string descName = string.Empty;
		public string description = string.Empty;
	}
	
	
	/// <summary>
	/// Contract each store backend fulfils. StoreMgr starts every request, and the backend answers
	/// through the four callback fields, which StoreMgr assigns before calling Init.
	/// </summary>
	public abstract class IPlatformImplementation
	{
		// callbacks the implementation calls
		public ComResult OnLoginResult = null;
		public ComResult OnRestoreTransactionsDone = null;
		public PurchaseResult OnPurchaseDone = null;
		public PurchaseResult OnRestorePurchaseDone = null;

		public delegate void ComResult(bool success);
		public delegate void PurchaseResult(string itemName, int numPurchased);
		
		public abstract void Init(Config config);
		public abstract bool IsLoggedIn{ get; }
		public abstract bool HasStoreAccount{ get; }
		public abstract void Login();
		public abstract void RestoreTransactions();
		public abstract void Purchase(string itemName, int numItems);
		public abstract bool HasOwnStoreProgressPopup{ get; }
		public abstract bool HasOwnStoreComfirmedPopup{ get; }
		public abstract bool CanDoQuietLoginAndRestore{ get; }
		public abstract bool LoginAlsoRestores{ get; }
		public abstract string StoreName{ get; }

	}

	/// <summary>
	/// Filled once from config on init and keyed by item name; all of this static state is shared
	/// across the app.
	/// </summary>
	static Dictionary<string, Item> mItems = new Dictionary<string, Item>();

    static private IPlatformImplementation mImplementation;
    static private bool mIsSynced;
    static private Interaction mCurInteraction;
    static private int mLastPurchaseResult;

    /// <summary>
    /// Read from the "unlock" config flag; when set, every known item reports as purchased.
    /// </summary>
    static private bool mDebugUnlock = false;

}
} // end eltero namespace
