/*
 * Backend that needs no store: login, restore and purchase all succeed synchronously, so each
 * StoreMgr callback runs before the request method returns.
 */
namespace eltero
{
public class StoreMgr_Null : StoreMgr.IPlatformImplementation
{	
	public StoreMgr_Null()
	{
	}

	public override void Init(Config config)
	{
	}

	public override bool IsLoggedIn
	{
		get { return mIsLoggedIn; }
	}

	public override bool HasStoreAccount
	{
		get { return true; }
	}

	public override void Login()
	{
		mIsLoggedIn = true;
		OnLoginResult(true);
	}

	public override void RestoreTransactions()
	{
		OnRestoreTransactionsDone(true);
	}

	/// <summary>
	/// Reports exactly numItems as bought, so any count succeeds.
	/// </summary>
	public override void Purchase(string itemName, int numItems)
	{
		OnPurchaseDone(itemName, numItems);
	}

	public override bool HasOwnStoreProgressPopup
	{
		get { return false; }
	}

	public override bool HasOwnStoreComfirmedPopup
	{
		get { return false; }
	}

	public override bool CanDoQuietLoginAndRestore
	{
		get { return true; }
	}

	public override bool LoginAlsoRestores
	{
		get { return false; }
	}

	public override string StoreName
	{
		get { return "Null Store"; }
	}	
	
	private bool mIsLoggedIn = false;
}
} // end eltero namespace
