// Stand-in for the Unity engine: Input and KeyCode (keyboard and mouse the host feeds; down/up edges per frame).
// Host entry: Input.SetKeyStandIn(KeyCode, bool down) (and SetMousePositionStandIn); EngineLoop calls Input.NextFrameStandIn() at frame start.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Requested = new HashSet<KeyCode>();   // held by the host now
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>(); // went down since the last frame start
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static Vector3 s_MousePosition;
        static Vector2 s_Scroll, s_PendingScroll;
        static bool s_Driven;     // NextFrameStandIn is called by the loop
        static int s_LazyFrame = -1;

        static Input() { EngineLoop.Resetting += Reset; }

        static void Reset()
        {
            s_Requested.Clear(); s_PendingDown.Clear();
            s_Held = new HashSet<KeyCode>(); s_Down = new HashSet<KeyCode>(); s_Up = new HashSet<KeyCode>();
            s_MousePosition = Vector3.zero; s_Scroll = s_PendingScroll = Vector2.zero;
            s_Driven = false; s_LazyFrame = -1;
        }

        // ---- stand-in entries ----
        public static void SetKeyStandIn(KeyCode key, bool down)
        {
            if (down) { if (s_Requested.Add(key)) s_PendingDown.Add(key); }
            else s_Requested.Remove(key);
        }
        public static void ReleaseAllKeysStandIn() { foreach (KeyCode k in new List<KeyCode>(s_Requested)) SetKeyStandIn(k, false); }
        public static void SetMousePositionStandIn(Vector3 position) => s_MousePosition = position;
        public static void SetMouseScrollStandIn(Vector2 delta) => s_PendingScroll += delta;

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
            var up = new HashSet<KeyCode>();
            foreach (KeyCode k in s_Held) if (!held.Contains(k)) up.Add(k);
            s_PendingDown.Clear();
            s_Held = held; s_Down = down; s_Up = up;
            s_Scroll = s_PendingScroll; s_PendingScroll = Vector2.zero;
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
        public static bool GetKeyUp(KeyCode key) { Sync(); return s_Up.Contains(key); }
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool anyKey { get { Sync(); return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { Sync(); return s_Down.Count > 0; } }
        public static string inputString
        {
            get
            {
                Sync();
                var sb = new System.Text.StringBuilder();
                foreach (KeyCode k in s_Down)
                {
                    if (k >= KeyCode.A && k <= KeyCode.Z) sb.Append((char)k);
                    else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) sb.Append((char)('0' + (k - KeyCode.Alpha0)));
                    else if (k == KeyCode.Space) sb.Append(' ');
                    else if (k == KeyCode.Return || k == KeyCode.KeypadEnter) sb.Append('\n');
                    else if (k == KeyCode.Backspace) sb.Append('\b');
                }
                return sb.ToString();
            }
        }

        // ---- mouse ----
        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta { get { Sync(); return s_Scroll; } }
        public static bool mousePresent => true;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // ---- virtual axes and buttons (Unity's default input manager) ----
        static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
        {
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
            { "Jump", new[] { KeyCode.Space, KeyCode.JoystickButton3 } },
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 } },
        };
        static readonly Dictionary<string, KeyCode[][]> s_Axes = new Dictionary<string, KeyCode[][]>
        {
            { "Horizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
            { "Vertical", new[] { new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W } } },
        };

        static bool Any(KeyCode[] keys, Func<KeyCode, bool> test) { foreach (KeyCode k in keys) if (test(k)) return true; return false; }

        public static bool GetButton(string buttonName) => s_Buttons.TryGetValue(buttonName, out KeyCode[] k) ? Any(k, GetKey) : AxisButton(buttonName, GetKey);
        public static bool GetButtonDown(string buttonName) => s_Buttons.TryGetValue(buttonName, out KeyCode[] k) ? Any(k, GetKeyDown) : AxisButton(buttonName, GetKeyDown);
        public static bool GetButtonUp(string buttonName) => s_Buttons.TryGetValue(buttonName, out KeyCode[] k) ? Any(k, GetKeyUp) : AxisButton(buttonName, GetKeyUp);
        static bool AxisButton(string name, Func<KeyCode, bool> test)
        {
            if (s_Axes.TryGetValue(name, out KeyCode[][] a)) return Any(a[0], test) || Any(a[1], test);
            Debug.LogError("Input Button " + name + " is not setup.");
            return false;
        }

        // No smoothing: GetAxis answers as GetAxisRaw.
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out KeyCode[][] a))
                return (Any(a[1], GetKey) ? 1f : 0f) - (Any(a[0], GetKey) ? 1f : 0f);
            if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y;
            if (axisName == "Mouse X" || axisName == "Mouse Y") return 0f;
            Debug.LogError("Input Axis " + axisName + " is not setup.");
            return 0f;
        }
        public static void ResetInputAxes() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); }
        public static string[] GetJoystickNames() => new string[0];

        // ---- touch and the rest ----
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration => Vector3.zero;
        public static string compositionString => "";

        // ---- Unity's key names, for GetKey(string) ----
        static Dictionary<string, KeyCode> s_Names;
        static KeyCode KeyFromName(string name)
        {
            if (s_Names == null)
            {
                var d = new Dictionary<string, KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                {
                    string n = k.ToString();
                    if (k >= KeyCode.A && k <= KeyCode.Z) n = n.ToLowerInvariant();
                    else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) n = ((int)(k - KeyCode.Alpha0)).ToString();
                    else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) n = "[" + (int)(k - KeyCode.Keypad0) + "]";
                    else if (k >= KeyCode.F1 && k <= KeyCode.F15) n = n.ToLowerInvariant();
                    else if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) n = "mouse " + (int)(k - KeyCode.Mouse0);
                    else if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton19) n = "joystick button " + (int)(k - KeyCode.JoystickButton0);
                    d[n] = k;
                }
                void Alias(string n, KeyCode k) => d[n] = k;
                Alias("space", KeyCode.Space); Alias("return", KeyCode.Return); Alias("enter", KeyCode.KeypadEnter); Alias("escape", KeyCode.Escape);
                Alias("tab", KeyCode.Tab); Alias("backspace", KeyCode.Backspace); Alias("delete", KeyCode.Delete); Alias("insert", KeyCode.Insert);
                Alias("home", KeyCode.Home); Alias("end", KeyCode.End); Alias("page up", KeyCode.PageUp); Alias("page down", KeyCode.PageDown);
                Alias("up", KeyCode.UpArrow); Alias("down", KeyCode.DownArrow); Alias("left", KeyCode.LeftArrow); Alias("right", KeyCode.RightArrow);
                Alias("left shift", KeyCode.LeftShift); Alias("right shift", KeyCode.RightShift); Alias("left ctrl", KeyCode.LeftControl); Alias("right ctrl", KeyCode.RightControl);
                Alias("left alt", KeyCode.LeftAlt); Alias("right alt", KeyCode.RightAlt); Alias("left cmd", KeyCode.LeftCommand); Alias("right cmd", KeyCode.RightCommand);
                Alias("pause", KeyCode.Pause); Alias("caps lock", KeyCode.CapsLock); Alias("numlock", KeyCode.Numlock); Alias("scroll lock", KeyCode.ScrollLock);
                Alias("[+]", KeyCode.KeypadPlus); Alias("[-]", KeyCode.KeypadMinus); Alias("[*]", KeyCode.KeypadMultiply); Alias("[/]", KeyCode.KeypadDivide); Alias("[.]", KeyCode.KeypadPeriod);
                Alias("-", KeyCode.Minus); Alias("=", KeyCode.Equals); Alias(",", KeyCode.Comma); Alias(".", KeyCode.Period); Alias("/", KeyCode.Slash);
                Alias(";", KeyCode.Semicolon); Alias("'", KeyCode.Quote); Alias("[", KeyCode.LeftBracket); Alias("]", KeyCode.RightBracket); Alias("\\", KeyCode.Backslash); Alias("`", KeyCode.BackQuote);
                s_Names = d;
            }
            if (name != null && s_Names.TryGetValue(name, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Delete = 127,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Percent = 37,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        LeftCurlyBracket = 123,
        Pipe = 124,
        RightCurlyBracket = 125,
        Tilde = 126,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        RightApple = 309,
        LeftCommand = 310,
        LeftApple = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Help = 315,
        Print = 316,
        SysReq = 317,
        Break = 318,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349,
        Joystick1Button0 = 350,
        Joystick1Button1 = 351,
        Joystick1Button2 = 352,
        Joystick1Button3 = 353,
        Joystick1Button4 = 354,
        Joystick1Button5 = 355,
        Joystick1Button6 = 356,
        Joystick1Button7 = 357,
        Joystick1Button8 = 358,
        Joystick1Button9 = 359,
        Joystick1Button10 = 360,
        Joystick1Button11 = 361,
        Joystick1Button12 = 362,
        Joystick1Button13 = 363,
        Joystick1Button14 = 364,
        Joystick1Button15 = 365,
        Joystick1Button16 = 366,
        Joystick1Button17 = 367,
        Joystick1Button18 = 368,
        Joystick1Button19 = 369,
        Joystick2Button0 = 370,
        Joystick2Button1 = 371,
        Joystick2Button2 = 372,
        Joystick2Button3 = 373,
        Joystick2Button4 = 374,
        Joystick2Button5 = 375,
        Joystick2Button6 = 376,
        Joystick2Button7 = 377,
        Joystick2Button8 = 378,
        Joystick2Button9 = 379,
        Joystick2Button10 = 380,
        Joystick2Button11 = 381,
        Joystick2Button12 = 382,
        Joystick2Button13 = 383,
        Joystick2Button14 = 384,
        Joystick2Button15 = 385,
        Joystick2Button16 = 386,
        Joystick2Button17 = 387,
        Joystick2Button18 = 388,
        Joystick2Button19 = 389,
        Joystick3Button0 = 390,
        Joystick3Button1 = 391,
        Joystick3Button2 = 392,
        Joystick3Button3 = 393,
        Joystick3Button4 = 394,
        Joystick3Button5 = 395,
        Joystick3Button6 = 396,
        Joystick3Button7 = 397,
        Joystick3Button8 = 398,
        Joystick3Button9 = 399,
        Joystick3Button10 = 400,
        Joystick3Button11 = 401,
        Joystick3Button12 = 402,
        Joystick3Button13 = 403,
        Joystick3Button14 = 404,
        Joystick3Button15 = 405,
        Joystick3Button16 = 406,
        Joystick3Button17 = 407,
        Joystick3Button18 = 408,
        Joystick3Button19 = 409,
        Joystick4Button0 = 410,
        Joystick4Button1 = 411,
        Joystick4Button2 = 412,
        Joystick4Button3 = 413,
        Joystick4Button4 = 414,
        Joystick4Button5 = 415,
        Joystick4Button6 = 416,
        Joystick4Button7 = 417,
        Joystick4Button8 = 418,
        Joystick4Button9 = 419,
        Joystick4Button10 = 420,
        Joystick4Button11 = 421,
        Joystick4Button12 = 422,
        Joystick4Button13 = 423,
        Joystick4Button14 = 424,
        Joystick4Button15 = 425,
        Joystick4Button16 = 426,
        Joystick4Button17 = 427,
        Joystick4Button18 = 428,
        Joystick4Button19 = 429,
        Joystick5Button0 = 430,
        Joystick5Button1 = 431,
        Joystick5Button2 = 432,
        Joystick5Button3 = 433,
        Joystick5Button4 = 434,
        Joystick5Button5 = 435,
        Joystick5Button6 = 436,
        Joystick5Button7 = 437,
        Joystick5Button8 = 438,
        Joystick5Button9 = 439,
        Joystick5Button10 = 440,
        Joystick5Button11 = 441,
        Joystick5Button12 = 442,
        Joystick5Button13 = 443,
        Joystick5Button14 = 444,
        Joystick5Button15 = 445,
        Joystick5Button16 = 446,
        Joystick5Button17 = 447,
        Joystick5Button18 = 448,
        Joystick5Button19 = 449,
        Joystick6Button0 = 450,
        Joystick6Button1 = 451,
        Joystick6Button2 = 452,
        Joystick6Button3 = 453,
        Joystick6Button4 = 454,
        Joystick6Button5 = 455,
        Joystick6Button6 = 456,
        Joystick6Button7 = 457,
        Joystick6Button8 = 458,
        Joystick6Button9 = 459,
        Joystick6Button10 = 460,
        Joystick6Button11 = 461,
        Joystick6Button12 = 462,
        Joystick6Button13 = 463,
        Joystick6Button14 = 464,
        Joystick6Button15 = 465,
        Joystick6Button16 = 466,
        Joystick6Button17 = 467,
        Joystick6Button18 = 468,
        Joystick6Button19 = 469,
        Joystick7Button0 = 470,
        Joystick7Button1 = 471,
        Joystick7Button2 = 472,
        Joystick7Button3 = 473,
        Joystick7Button4 = 474,
        Joystick7Button5 = 475,
        Joystick7Button6 = 476,
        Joystick7Button7 = 477,
        Joystick7Button8 = 478,
        Joystick7Button9 = 479,
        Joystick7Button10 = 480,
        Joystick7Button11 = 481,
        Joystick7Button12 = 482,
        Joystick7Button13 = 483,
        Joystick7Button14 = 484,
        Joystick7Button15 = 485,
        Joystick7Button16 = 486,
        Joystick7Button17 = 487,
        Joystick7Button18 = 488,
        Joystick7Button19 = 489,
        Joystick8Button0 = 490,
        Joystick8Button1 = 491,
        Joystick8Button2 = 492,
        Joystick8Button3 = 493,
        Joystick8Button4 = 494,
        Joystick8Button5 = 495,
        Joystick8Button6 = 496,
        Joystick8Button7 = 497,
        Joystick8Button8 = 498,
        Joystick8Button9 = 499,
        Joystick8Button10 = 500,
        Joystick8Button11 = 501,
        Joystick8Button12 = 502,
        Joystick8Button13 = 503,
        Joystick8Button14 = 504,
        Joystick8Button15 = 505,
        Joystick8Button16 = 506,
        Joystick8Button17 = 507,
        Joystick8Button18 = 508,
        Joystick8Button19 = 509
    }
}
