using UnityEngine;

public class MenuEventManager : MonoBehaviour {
	
	public delegate void MenuHandler( string eName );
	public static event MenuHandler onEvent;
	
	public static void setEvent( string eventName )
	{
		// This calls the onEvent to go ahead and send the string back with the onEvent.
		onEvent(eventName);
	}

}
