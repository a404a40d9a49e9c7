// Part of the stand-in for Unity 4's UnityEngine: the host side (frame loop, clock, input, folders, records) for the start program and tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<Task> tasks = new List<Task>();

        public static float Step { get; set; } = 0.02f;
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");
        public static string StreamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn", "StreamingAssets");
        public static string ResourcesPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static IList<string> ExternalCalls { get; } = new List<string>();
        public static IList<string> OpenedUrls { get; } = new List<string>();
        public static IList<string> Logs { get; } = new List<string>();
        public static bool Echo { get; set; }
        public static IList<GuiControl> Controls => GUI.shown;

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        // One frame in Unity's order.
        public static void Frame()
        {
            Stopwatch clock = Stopwatch.StartNew();
            Time.BeginFrame(Step);
            Input.BeginFrame();
            GUI.BeginFrame();
            RunStarts();
            Physics.Simulate(Time.deltaTime);
            Send("Update");
            Coroutines.Resume();
            Coroutines.RunInvokes();
            Send("LateUpdate");
            foreach (MonoBehaviour b in Behaviours())
                if (b.GetComponent<Camera>() is Camera cam && cam.enabled) Messages.Call(b, "OnPreRender");
            // OnGUI runs once per behaviour per frame here, whereas Unity calls it several times a
            // frame: at least once for layout and once for repaint, plus once per input event.
            foreach (MonoBehaviour b in Behaviours())
            {
                GUILayout.Begin();
                Messages.Call(b, "OnGUI");
            }
            GUI.EndFrame();
            Object.DestroyPending();
            Application.LoadPending();
            Object.DestroyPending();
            Input.EndFrame();
            bool busy;
            lock (tasks) { tasks.RemoveAll(t => t.IsCompleted); busy = tasks.Count > 0; }
            TimeSpan left = TimeSpan.FromSeconds(Step) - clock.Elapsed;
            if (busy && left > TimeSpan.Zero) Thread.Sleep(left);
        }

        // Started, enabled behaviours of active objects.
        static IEnumerable<MonoBehaviour> Behaviours() =>
            MonoBehaviour.all.ToArray().Where(b => b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy);

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours()) Messages.Call(b, message);
        }

        // Start before a behaviour's first Update; behaviours made by a Start start in the same frame.
        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour b in MonoBehaviour.all.ToArray())
                    if (b.awoken && !b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy)
                    {
                        b.started = again = true;
                        Messages.Call(b, "Start");
                    }
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void RunSeconds(float gameSeconds) => Frames((int)Math.Ceiling(gameSeconds / Step - 1e-4));

        public static bool RunUntil(Func<bool> done, float maxGameSeconds)
        {
            for (float t = 0; !done(); t += Step)
            {
                if (t >= maxGameSeconds) return false;
                Frame();
            }
            return true;
        }

        // Background I/O: while a tracked task runs, a frame lasts at least Step of real time.
        public static void Track(Task task)
        {
            lock (tasks) tasks.Add(task);
        }

        public static void Reset()
        {
            foreach (GameObject g in GameObject.scene.Where(g => g.transform.parentT == null).ToArray()) Object.DestroyNow(g);
            foreach (GameObject g in Resources.prefabs.Values.OfType<GameObject>()) Object.DestroyNow(g);
            GameObject.scene.Clear();
            MonoBehaviour.all.Clear();
            Object.pendingDestroy.Clear();
            Coroutines.running.Clear();
            Coroutines.invokes.Clear();
            Resources.prefabs.Clear();
            Resources.cache.Clear();
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            ExternalCalls.Clear();
            OpenedUrls.Clear();
            lock (tasks) tasks.Clear();
            lock (Logs) Logs.Clear();
        }

        public static void SetTouches(params Touch[] touches) => Input.pendingTouches = touches;

        public static Touch MakeTouch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default) =>
            new Touch { id = fingerId, pos = position, ph = phase, delta = deltaPosition, taps = 1 };

        public static void SetMousePosition(Vector3 p) => Input.mouse = p;
        public static void PressMouse(int button) { Input.mouseHeld.Add(button); Input.mouseDownNext.Add(button); }
        public static void ReleaseMouse(int button) { Input.mouseHeld.Remove(button); Input.mouseUpNext.Add(button); }
        public static void PressKey(KeyCode k) { Input.keyHeld.Add(k); Input.keyDownNext.Add(k); }
        public static void ReleaseKey(KeyCode k) { Input.keyHeld.Remove(k); Input.keyUpNext.Add(k); }
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetAcceleration(Vector3 a) => Input.accel = a;

        public static void Click(Vector2 guiPoint) => GUI.pendingClick = guiPoint;

        // A prefab: Resources.Load(path) returns it. A registered game object leaves the scene and becomes an
        // asset (active, no messages, no frames); build it inactive if its scripts must not wake before that.
        public static void RegisterPrefab(string path, Object prefab)
        {
            (prefab as GameObject)?.MakeAsset();
            Resources.prefabs[path] = prefab;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Awake()) Messages.Call(b, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Awake()) Messages.Call(b, "OnApplicationQuit");
        }

        static MonoBehaviour[] Awake() => MonoBehaviour.all.Where(b => b.awoken && !b.destroyed && b.go.activeInHierarchy).ToArray();

        internal static void Log(string line)
        {
            lock (Logs) Logs.Add(line);
            if (Echo) Console.WriteLine(line);
        }
    }
}
