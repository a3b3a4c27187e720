// Stand-in for the Unity engine: Input and KeyCode (keyboard the host feeds; down edges per frame).
// Host entry: Input.SetKeyStandIn(KeyCode, bool down); EngineLoop calls Input.NextFrameStandIn() at frame start.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Requested = new HashSet<KeyCode>();   // held by the host now
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>(); // went down since the last frame start
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static bool s_Driven;     // NextFrameStandIn is called by the loop
        static int s_LazyFrame = -1;

        static Input() { EngineLoop.Resetting += Reset; }

        static void Reset()
        {
            s_Requested.Clear(); s_PendingDown.Clear();
            s_Held = new HashSet<KeyCode>(); s_Down = new HashSet<KeyCode>();
            s_Driven = false; s_LazyFrame = -1;
        }

        // ---- stand-in entries ----
        public static void SetKeyStandIn(KeyCode key, bool down)
        {
            if (down) { if (s_Requested.Add(key)) s_PendingDown.Add(key); }
            else s_Requested.Remove(key);
        }

        // Called at the start of each frame: the keys set since the last frame become this frame's state and edges.
        public static void NextFrameStandIn()
        {
            s_Driven = true;
            Advance();
        }

        static void Advance()
        {
            // a key pressed and released between two frame starts is held for one frame
            var held = new HashSet<KeyCode>(s_Requested);
            held.UnionWith(s_PendingDown);
            var down = new HashSet<KeyCode>(s_PendingDown);
            foreach (KeyCode k in held) if (!s_Held.Contains(k)) down.Add(k);
            s_PendingDown.Clear();
            s_Held = held; s_Down = down;
        }

        static void Sync()
        {
            if (s_Driven) return;
            int f = Time.frameCount;
            if (f != s_LazyFrame) { s_LazyFrame = f; Advance(); }
        }

        // ---- keys ----
        public static bool GetKey(KeyCode key) { Sync(); return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { Sync(); return s_Down.Contains(key); }
        /// <summary>
        /// Only keys set through SetKeyStandIn count here; Unity's anyKey and anyKeyDown also count
        /// mouse buttons.
        /// </summary>
        public static bool anyKey { get { Sync(); return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { Sync(); return s_Down.Count > 0; } }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        A = 97,
        D = 100,
        E = 101,
        Q = 113,
        R = 114,
        S = 115,
        W = 119,
        Y = 121,
        Z = 122,
        RightShift = 303,
        LeftShift = 304,
        JoystickButton0 = 330
    }
}
