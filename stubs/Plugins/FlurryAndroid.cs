// Stand-in for the Flurry analytics plugin for Android: sessions and events (with their parameters, timed events
// and their ends) are kept for the host to read. A session started again within the continue-session window
// after its end carries on instead of counting as a new one.
using System.Collections.Generic;
using UnityEngine;

public class FlurryEvent
{
	public string Name;
	public Dictionary<string, string> Parameters;
	public bool Timed, Ended;
}

public static class FlurryAndroid
{
	public static long ContinueSessionMillis = 10000;
	public static readonly List<string> Sessions = new List<string>();
	public static bool InSession;
	public static readonly List<FlurryEvent> Events = new List<FlurryEvent>();
	static float endedAt = float.NegativeInfinity;

	public static void setContinueSessionMillis(long milliseconds) { ContinueSessionMillis = milliseconds; }

	public static void onStartSession(string apiKey)
	{
		if (!InSession && (Time.realtimeSinceStartup - endedAt) * 1000f > ContinueSessionMillis)
			Sessions.Add(apiKey);
		InSession = true;
	}

	public static void onEndSession()
	{
		InSession = false;
		endedAt = Time.realtimeSinceStartup;
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		logEvent(eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Dictionary<string, string> copy = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
		Events.Add(new FlurryEvent { Name = eventName, Parameters = copy, Timed = isTimed });
	}

	public static void endTimedEvent(string eventName)
	{
		FlurryEvent open = Events.FindLast(e => e.Name == eventName && e.Timed && !e.Ended);
		if (open != null)
			open.Ended = true;
	}

	internal static void Reset()
	{
		ContinueSessionMillis = 10000;
		Sessions.Clear();
		Events.Clear();
		InSession = false;
		endedAt = float.NegativeInfinity;
	}
}
