/// <summary>
/// Adds nothing to StoreMgr_Null; its constructor has an empty body.
/// </summary>
public class StoreMgr_StoreKit : StoreMgr_Null
{	
	public StoreMgr_StoreKit()
	{
	}
}
