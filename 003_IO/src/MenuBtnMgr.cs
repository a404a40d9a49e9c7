using UnityEngine;

public class MenuBtnMgr : MonoBehaviour {

	public delegate void buttonHandler(string objName);
	public static event buttonHandler onPress;

	public static void SetName( string newName)
	{
		// This throws a NullReferenceException when no handler is subscribed.
		onPress(newName);		// Send the string back with the onPress.
	}

}
