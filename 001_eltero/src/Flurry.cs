using System.Collections.Generic;

public class Flurry
{
    public Flurry() {}
    
    ///
    /// Flurry
    ///
    public static void startSession(string apiKey)
    {
        // Sets the continue-session window to ten minutes (600000 ms) and must precede
        // onStartSession for the start to use it.
        FlurryAndroid.setContinueSessionMillis(600000);
        FlurryAndroid.onStartSession(apiKey);
    }
    
    public static void endSession()
    {
        FlurryAndroid.onEndSession();
    }

    /// <summary>
    /// Logs Flurry event without any parameters
    /// </summary>
    public static void logEvent(string eventName, bool isTimed)
    {
        // isTimed begins a timed event that endTimedEvent later closes by the same name.
        FlurryAndroid.logEvent(eventName, isTimed);
    }

    /// <summary>
    /// Logs Flurry event with parameters
    /// </summary>
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        FlurryAndroid.logEvent(eventName, parameters, isTimed);
    }

    /// <summary>
    /// Ends Flurry timed event.  No parameters available.
    /// </summary>
    public static void endTimedEvent(string eventName)
    {
        FlurryAndroid.endTimedEvent(eventName);
    }
}
