/*
 * Swaps which of two menu groups is on screen: the shown group goes to the levels group's starting
 * height and the other drops to y = -10. Awake subscribes to MenuEventManager and records that
 * height, Start then raises "World" so the world group shows first, and Run raises the event
 * picked in the inspector.
 */
using UnityEngine;

public class ButtonEvents : MonoBehaviour
{
	public enum Btn { world, level, play }
	public Btn dropdown;					// Drop down list callOptions in the inspector.
	public Transform world;
	public Transform levels;
	float yPos_up;
	float yPos_down = -10;

	void Awake () {
		MenuEventManager.onEvent += onEvent;
		// Read before any event moves levels, so this is the on-screen height for both groups.
		yPos_up = levels.transform.position.y;
	}

	void OnDestroy () {
		MenuEventManager.onEvent -= onEvent;
	}

	void Start()
	{
		World();
	}
	
	void Run()
	{
		switch (dropdown){
		case Btn.world:
			World();
			break;
			
		case Btn.level:
			Level ();
			break;
			
		case Btn.play:
			Play ();
			break;
		}
	}
	
	void World()
	{
		print ("World Button pressed");
		MenuEventManager.setEvent("World");
	}
	void Level()
	{
		print ("Level Button pressed");
		MenuEventManager.setEvent("Level");
	}
	void Play()
	{
		// Raises no event, so neither group moves.
		print ("Play Button pressed");
	}
	
	// 'onEvent' is only active when the Event Manager has fired it. The eventName is sent with it.
	void onEvent( string eName )
	{
		// Each event name sets both groups, so the last event alone decides the layout.
		if (eName == "World"){
			Vector3 tempPos = world.position;
			tempPos.y = yPos_up;
			world.position = tempPos;
			
			tempPos = levels.position;
			tempPos.y = yPos_down;
			levels.position = tempPos;
		}
		
		if (eName == "Level"){
			Vector3 tempPos = world.position;
			tempPos.y = yPos_down;
			world.position = tempPos;
			
			tempPos = levels.position;
			tempPos.y = yPos_up;
			levels.position = tempPos;
		}
	}
}
