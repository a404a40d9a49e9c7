/*
 * Times how long a menu scene stays loaded. Start opens a timed Flurry event named after the
 * level, and OnDestroy closes it and posts the elapsed realtimeSinceStartup seconds to JujuBase on
 * the Spam queue. Real time is used so that Time.timeScale does not affect the duration.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuAnalytics : MonoBehaviour
{
	private float mStartTime = 0.0f;
	
	//---------------------------------------------------------------------------------
	void Start()
	{
		mStartTime = Time.realtimeSinceStartup;
		
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams["menuname"] = Application.loadedLevelName;
		Flurry.logEvent( "menunamed_" + Application.loadedLevelName, eventParams, true );
	}
	
	//---------------------------------------------------------------------------------
	void OnDestroy()
	{
		float totalTime = Time.realtimeSinceStartup - mStartTime;
		// The event text uses bare keys and values, for example {menuname:Main, duration:12.5}.
		string eventData = "{menuname:" + Application.loadedLevelName + ", duration:" + totalTime + "}";
		JujuBase.PostEvent( "menu", string.Empty, eventData, JujuBase.EventQueue.Spam );

		Flurry.endTimedEvent( "menunamed_" + Application.loadedLevelName );

	}
}
