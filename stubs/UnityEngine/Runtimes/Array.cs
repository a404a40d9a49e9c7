// Stand-in for Unity's UnityScript runtime (UnityScript.Lang): the script language's growable Array.
namespace UnityScript.Lang
{
	public class Array : System.Collections.ArrayList
	{
		public int length
		{
			get { return Count; }
		}
	}
}
