// Stand-in for the Unity engine: Screen, Resolution, SystemLanguage (a 1920x1080 display; SetResolution is remembered).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static Screen() { EngineLoop.Resetting += Reset; Reset(); }

        static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        // The display's modes, ascending as Unity lists them.
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list, all at 60 Hz; Unity reports the modes the actual display supports.
                int[,] modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 } };
                var r = new Resolution[modes.GetLength(0)];
                for (int i = 0; i < r.Length; i++) r[i] = new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = 60 };
                return r;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) return;
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>
    /// Only some of Unity's languages are listed here.
    /// </summary>
    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }
}
