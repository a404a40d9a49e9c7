/*
 * Amazon store backend with no logic of its own; every call behaves as in StoreMgr_Null.
 */
namespace eltero
{
public class StoreMgr_AmazonIAP : StoreMgr_Null
{	
	public StoreMgr_AmazonIAP()
	{

	}
}
} // end eltero namespace
