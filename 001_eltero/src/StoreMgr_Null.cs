/// <summary>
/// The store where there is no store to pay: logs in, restores nothing, and a purchase is
/// answered unpaid.
/// </summary>
public class StoreMgr_Null : StoreMgr.IPlatformImplementation
{	
	public StoreMgr_Null()
	{
	}

	public override void Init(ConfigData config)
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

	public override void Purchase(string itemName, int numItems)
	{
		OnPurchaseDone(itemName, 0);
	}

	public override bool HasOwnStoreProgressPopup
	{
		get { return false; }
	}

	public override bool HasOwnStoreComfirmedPopup
	{
		get { return false; }
	}

	public override string StoreName
	{
		get { return "Null Store"; }
	}	
	
	private bool mIsLoggedIn = false;
}
