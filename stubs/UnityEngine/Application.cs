// Stand-in for the Unity engine: Application, PlayerPrefs (in memory) and Resources (nothing to load).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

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
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string temporaryCachePath => Path.GetTempPath();

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool isBatchMode => true;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "FarLoneSails";
        public static string companyName { get; set; } = "Alvitec";
        public static string unityVersion => "2017.4";
        public static string identifier => "com.alvitec.farlonesails";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static void Quit() => EngineLoop.QuitRequested = true;
        public static void Quit(int exitCode) => EngineLoop.QuitRequested = true;
        public static void OpenURL(string url) { }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static void SetString(string key, string value) => s_Values[key] = value;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();
        public static void Save() { }
    }

    public static class Resources
    {
        public static Object Load(string path) => null;
        public static Object Load(string path, Type systemTypeInstance) => null;
        public static T Load<T>(string path) where T : Object => null;
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
