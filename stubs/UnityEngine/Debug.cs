// Stand-in for the Unity engine: Debug (one line per log call on standard output; drawing is a no-op).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        static void Write(string prefix, object message)
        {
            string text = message is string s ? s : message?.ToString() ?? "Null";
            text = text.Replace("\r", "").Replace("\n", " | ");
            lock (s_Lock) Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception?.GetType().Name + ": " + exception?.Message + " at " + FirstFrame(exception));
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write("Assertion failed: ", message);

        static string FirstFrame(Exception e)
        {
            string st = e?.StackTrace;
            if (string.IsNullOrEmpty(st)) return "?";
            string line = st.Split('\n')[0].Trim();
            return line.StartsWith("at ") ? line.Substring(3) : line;
        }

        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        public static void Assert(bool condition, string message) { if (!condition) Write("Assertion failed: ", message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write("Assertion failed: ", message); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
