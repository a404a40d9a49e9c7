// Part of the stand-in for Unity 4's UnityEngine: Time (advanced by the host's fixed step) and Debug (the log).
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, real;

        public static float time => (float)now;
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Advances by the unscaled step each frame, not by the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)real;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;

        internal static void BeginFrame(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            now += deltaTime;
            real += step;
        }

        internal static void Reset()
        {
            now = real = 0;
            deltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => Host.Log("Log: " + (message ?? "Null"));
        public static void LogWarning(object message) => Host.Log("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Host.Log("Error: " + (message ?? "Null"));
        internal static void LogException(Exception e) => LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        /// <summary>
        /// Empty here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
