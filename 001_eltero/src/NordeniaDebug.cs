/*
 * Wraps Unity's Debug logging behind the debug config. The output switch is read once, on the
 * first log call, and cached. A non-empty filter is checked against the output sub-config on every
 * call. Each public overload only picks the filter and the log level.
 */
using UnityEngine;

public class NordeniaDebug
{
    private enum Type
    {
        Log,
        Warning,
        Error
    }

    private static bool mInitialized = false;
    private static bool mIsEnabled = false;

    public static void Log(string filter, string msg)
    {
        LogInternal(filter, msg, Type.Log);
    }

    public static void Log(string msg)
    {
        LogInternal(string.Empty, msg, Type.Log);
    }

    public static void LogWarning(string filter, string msg)
    {
        LogInternal(filter, msg, Type.Warning);
    }

    public static void LogWarning(string msg)
    {
        LogInternal(string.Empty, msg, Type.Warning);
    }

    public static void LogError(string filter, string msg)
    {
        LogInternal(filter, msg, Type.Error);
    }

    public static void LogError(string msg)
    {
        LogInternal(string.Empty, msg, Type.Error);
    }

    private static void LogInternal(string filter, string msg, Type type)
    {
        // initial check
        if(!mInitialized)
        {
            // Read only once, so later changes to the config's output switch have no effect here.
            mIsEnabled = ConfigData.GetRootConfig("debug").IsEnabled("output");
            mInitialized = true;
        }

        // only output if we're in debug mode
        if(mIsEnabled)
        {
            // filter as it
            if(filter.Length == 0 || ConfigData.GetRootConfig("debug").GetSubConfig("output").IsEnabled(filter))
            {
                switch(type)
                {
                case Type.Log:
                    UnityEngine.Debug.Log(msg);
                    break;

                case Type.Warning:
                    UnityEngine.Debug.LogWarning(msg);
                    break;

                case Type.Error:
                    UnityEngine.Debug.LogError(msg);
                    break;
                }
            }
        }
    }
}
