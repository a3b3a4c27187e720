// Stand-in for the Unity engine: Application, PlayerPrefs (in memory) and Resources (nothing to load).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, LinuxPlayer = 13
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1 }

    public static class Application
    {
        static string s_StreamingAssetsPath, s_PersistentDataPath;

        // Settable by the host/tests; defaults: <AppContext.BaseDirectory>/StreamingAssets and $FARLONESAILS_DATA or ~/.local/share/FarLoneSails.
        public static string streamingAssetsPath
        {
            get => s_StreamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            set => s_StreamingAssetsPath = value;
        }
        public static string persistentDataPath
        {
            get
            {
                string path = s_PersistentDataPath;
                if (path == null)
                {
                    string env = Environment.GetEnvironmentVariable("FARLONESAILS_DATA");
                    path = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "FarLoneSails");
                }
                if (path != s_EnsuredPath)
                {
                    try { Directory.CreateDirectory(path); } catch (Exception) { }
                    s_EnsuredPath = path;
                }
                return path;
            }
            set => s_PersistentDataPath = value;
        }
        static string s_EnsuredPath;

        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// This can be set here and defaults to LinuxPlayer; Unity's Application.platform is
        /// read-only and reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>
        /// This only raises a flag for EngineLoop, while Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static float GetFloat(string key, float defaultValue) => s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void DeleteAll() => s_Values.Clear();
    }

    public static class Resources
    {
        /// <summary>
        /// The operation is already complete when returned, while Unity unloads over the following
        /// frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();
    }
}
