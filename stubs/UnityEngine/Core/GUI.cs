// Part of the stand-in for Unity 4's UnityEngine: immediate-mode GUI (recorded controls, host clicks) and the GUI elements.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // One control drawn in OnGUI, in GUI coordinates (origin top-left).
    public sealed class GuiControl
    {
        internal GuiControl(string kind, string text, Rect rect) { Kind = kind; Text = text; Rect = rect; }
        public string Kind { get; }
        public string Text { get; }
        public Rect Rect { get; }
        public override string ToString() => Kind + " \"" + Text + "\" " + Rect;
    }

    public class GUI
    {
        internal static List<GuiControl> drawn = new List<GuiControl>(), shown = new List<GuiControl>();
        internal static Vector2? click, pendingClick;

        internal static void BeginFrame()
        {
            click = pendingClick;
            pendingClick = null;
            drawn = new List<GuiControl>();
        }

        internal static void EndFrame()
        {
            shown = drawn;
            click = null;
        }

        internal static void Reset()
        {
            drawn = new List<GuiControl>();
            shown = new List<GuiControl>();
            click = pendingClick = null;
        }

        // Records the control; the first button holding the host's click in this frame returns true.
        internal static bool Draw(string kind, string text, Rect r)
        {
            drawn.Add(new GuiControl(kind, text ?? "", r));
            if (kind != "Button" || click == null || !r.Contains(click.Value)) return false;
            click = null;
            return true;
        }

        public static bool Button(Rect position, string text) => Draw("Button", text, position);
        public static bool Button(Rect position, Texture image) => Draw("Button", image ? image.name : "", position);
        public static void Label(Rect position, string text) => Draw("Label", text, position);
    }

    public sealed class GUILayoutOption { }

    // Automatic layout: controls stack down the screen (or across inside a horizontal group) from the top-left.
    public class GUILayout
    {
        const float Spacing = 4, CharWidth = 7, LineHeight = 21;

        class Group { internal float x, y, w, h; internal bool horizontal; }

        static readonly Stack<Group> groups = new Stack<Group>();

        internal static void Begin()
        {
            groups.Clear();
            groups.Push(new Group());
        }

        static Group Top { get { if (groups.Count == 0) Begin(); return groups.Peek(); } }

        static Vector2 Cursor(Group g) => g.horizontal ? new Vector2(g.x + g.w, g.y) : new Vector2(g.x, g.y + g.h);

        static void Grow(Group g, float w, float h)
        {
            if (g.horizontal) { g.w += w + Spacing; g.h = Math.Max(g.h, h); }
            else { g.h += h + Spacing; g.w = Math.Max(g.w, w); }
        }

        static Rect Place(float w, float h)
        {
            Group g = Top;
            Vector2 c = Cursor(g);
            Grow(g, w, h);
            return new Rect(c.x, c.y, w, h);
        }

        static void Open(bool horizontal)
        {
            Vector2 c = Cursor(Top);
            groups.Push(new Group { x = c.x, y = c.y, horizontal = horizontal });
        }

        static void Close()
        {
            if (groups.Count < 2) return;
            Group g = groups.Pop();
            Grow(groups.Peek(), g.w, g.h);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) => Open(true);
        public static void EndHorizontal() => Close();
        public static void BeginVertical(params GUILayoutOption[] options) => Open(false);
        public static void EndVertical() => Close();

        public static bool Button(string text, params GUILayoutOption[] options) =>
            GUI.Draw("Button", text, Place((text ?? "").Length * CharWidth + 12, LineHeight));
        public static void Label(string text, params GUILayoutOption[] options) =>
            GUI.Draw("Label", text, Place((text ?? "").Length * CharWidth + 6, LineHeight));
        public static void Label(Texture image, params GUILayoutOption[] options) =>
            GUI.Draw("Label", image ? image.name : "", Place(image ? image.width : 0, image ? image.height : 0));
    }

    public class GUIElement : Behaviour
    {
        // screenPosition in pixels, origin bottom-left (as Input gives).
        public bool HitTest(Vector3 screenPosition) => ScreenRect().Contains(screenPosition);
        internal virtual Rect ScreenRect() => new Rect(0, 0, 0, 0);
    }

    // Nothing measures glyphs here, so a GUIText covers no pixels.
    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
    }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }

        // Unity 4: the transform's x,y place the element and its scale x,y size it, both as fractions of the
        // screen; pixelInset adds pixels to that rect.
        internal override Rect ScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = Screen.width, h = Screen.height;
            Rect i = pixelInset;
            return new Rect(p.x * w - s.x * w / 2 + i.x, p.y * h - s.y * h / 2 + i.y, s.x * w + i.width, s.y * h + i.height);
        }
    }
}
