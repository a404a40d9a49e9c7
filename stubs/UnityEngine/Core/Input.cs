// Part of the stand-in for Unity 4's UnityEngine: Input (what the host sets for each frame), Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Touch[] touches = new Touch[0], pendingTouches;
        internal static Vector3 mouse, accel;
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDownNext = new HashSet<int>(), mouseUpNext = new HashSet<int>();
        internal static readonly HashSet<KeyCode> keyHeld = new HashSet<KeyCode>(), keyDownNext = new HashSet<KeyCode>(), keyUpNext = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
        static readonly HashSet<KeyCode> keyDown = new HashSet<KeyCode>(), keyUp = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition => mouse;
        public static Vector3 acceleration => accel;
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);
        public static bool GetKey(KeyCode key) => keyHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keyDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keyUp.Contains(key);
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which raises an
        /// ArgumentException for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        // Presses and releases since the last frame show in this frame only. As on a phone, the first touch
        // also drives the mouse (position and button 0).
        internal static void BeginFrame()
        {
            touches = pendingTouches ?? new Touch[0];
            pendingTouches = null;
            Move(mouseDownNext, mouseDown);
            Move(mouseUpNext, mouseUp);
            Move(keyDownNext, keyDown);
            Move(keyUpNext, keyUp);
            if (touches.Length == 0) return;
            Touch t = touches[0];
            mouse = t.position;
            if (t.phase == TouchPhase.Began) { mouseHeld.Add(0); mouseDown.Add(0); }
            else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { mouseHeld.Remove(0); mouseUp.Add(0); }
        }

        static void Move<T>(HashSet<T> from, HashSet<T> to)
        {
            to.Clear();
            to.UnionWith(from);
            from.Clear();
        }

        internal static void EndFrame()
        {
            mouseDown.Clear(); mouseUp.Clear(); keyDown.Clear(); keyUp.Clear();
            touches = new Touch[0];
        }

        internal static void Reset()
        {
            EndFrame();
            pendingTouches = null;
            mouse = accel = Vector3.zero;
            axes.Clear();
            foreach (var s in new[] { mouseHeld, mouseDownNext, mouseUpNext }) s.Clear();
            foreach (var s in new[] { keyHeld, keyDownNext, keyUpNext }) s.Clear();
        }
    }

    public struct Touch
    {
        internal int id, taps;
        internal Vector2 pos, delta;
        internal TouchPhase ph;

        public int fingerId => id;
        public Vector2 position => pos;
        public Vector2 deltaPosition => delta;
        public TouchPhase phase => ph;
        public int tapCount => taps;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    // The key codes this code uses, with Unity's values.
    public enum KeyCode
    {
        None = 0, Space = 32, C = 99, Z = 122, UpArrow = 273, DownArrow = 274, PageUp = 280, PageDown = 281, Joystick1Button1 = 351
    }
}
