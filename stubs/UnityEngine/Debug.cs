// Stand-in for the Unity engine: Debug (one line per log call on standard output; drawing is a no-op).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();
        public static bool isDebugBuild => true;

        static void Write(string prefix, object message)
        {
            string text = message is string s ? s : message?.ToString() ?? "Null";
            text = text.Replace("\r", "").Replace("\n", " | ");
            lock (s_Lock) Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>
        /// Only the first stack frame is printed here, unlike Unity, which logs the whole trace.
        /// </summary>
        public static void LogException(Exception exception) => Write("Exception: ", exception?.GetType().Name + ": " + exception?.Message + " at " + FirstFrame(exception));
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static string FirstFrame(Exception e)
        {
            string st = e?.StackTrace;
            if (string.IsNullOrEmpty(st)) return "?";
            string line = st.Split('\n')[0].Trim();
            return line.StartsWith("at ") ? line.Substring(3) : line;
        }

        /// <summary>
        /// These draw nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }
}
