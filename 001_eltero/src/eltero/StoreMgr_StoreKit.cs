/*
 * iOS store backend with no logic of its own; it behaves exactly as StoreMgr_Null.
 */
namespace eltero
{
public class StoreMgr_StoreKit : StoreMgr_Null
{	
	public StoreMgr_StoreKit()
	{
	}
}
} // end eltero namespace
