// Part of the stand-in for Unity 4's UnityEngine: Application, Screen, SystemInfo (a phone build on this machine).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        static string pendingLevel;
        static AsyncOperation pendingOp;
        static int requestFrame;

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isWebPlayer => false;
        public static string unityVersion => "4.3.4f1";
        public static NetworkReachability internetReachability => Host.Reachability;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static string loadedLevelName { get; private set; } = "";

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Host.PersistentDataPath); return Host.PersistentDataPath; }
        }

        // The level loads at the end of this frame: every root object not kept with DontDestroyOnLoad is
        // destroyed; scenes are not written, so the new level starts empty.
        public static void LoadLevel(string name)
        {
            pendingLevel = name;
            pendingOp = null;
        }

        // Loads at the end of the next frame.
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            pendingLevel = levelName;
            requestFrame = Time.frameCount;
            return pendingOp = new AsyncOperation();
        }

        internal static void LoadPending()
        {
            if (pendingLevel == null || (pendingOp != null && Time.frameCount <= requestFrame)) return;
            AsyncOperation op = pendingOp;
            string level = pendingLevel;
            pendingLevel = null;
            pendingOp = null;
            // The old level's objects are destroyed while it is still the loaded level, as in Unity.
            foreach (GameObject g in GameObject.scene.ToArray())
                if (g.transform.parentT == null && !g.keepOnLoad) Object.DestroyNow(g);
            loadedLevelName = level;
            if (op != null) op.isDone = true;
        }

        // No web page hosts this player: the call is recorded for the host and answers nothing.
        public static void ExternalCall(string functionName, params object[] args) =>
            Host.ExternalCalls.Add(functionName + "(" + string.Join(",", args ?? new object[0]) + ")");

        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);

        internal static void Reset()
        {
            loadedLevelName = "";
            pendingLevel = null;
            pendingOp = null;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 800;
        public static int height { get; internal set; } = 480;
    }

    public static class SystemInfo
    {
        // Made once per install and kept under the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(f).Trim();
            }
        }

        public static string deviceModel => "Stand-in Device";
        public static string operatingSystem => "Android OS (stand-in on " + RuntimeInformation.OSDescription + ")";
        public static string graphicsDeviceVersion => "Stand-in renderer (draws nothing)";
    }
}
