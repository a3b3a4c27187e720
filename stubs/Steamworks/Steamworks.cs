// Stand-in for Steamworks.NET (namespace Steamworks): achievements, stats and the game language, kept in memory for the run.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Stand-in state: achievements and stats as set, and as last stored (what Steam would show).</summary>
        public static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
        public static readonly Dictionary<string, float> Stats = new Dictionary<string, float>();
        public static readonly Dictionary<string, bool> StoredAchievements = new Dictionary<string, bool>();
        public static readonly Dictionary<string, float> StoredStats = new Dictionary<string, float>();

        static SteamUserStats() { UnityEngine.EngineLoop.Resetting += Clear; }

        /// <summary>
        /// Any name is accepted and true is returned; Steam returns false for a name not defined
        /// for the app, or when stats have not yet been received.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            bool was;
            Achievements.TryGetValue(pchName, out was);
            Achievements[pchName] = true;
            if (!was) Console.WriteLine("Steam: achievement set " + pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            bool was;
            Achievements.TryGetValue(pchName, out was);
            Achievements[pchName] = false;
            if (was) Console.WriteLine("Steam: achievement cleared " + pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetStat(string pchName, int nData) { Stats[pchName] = nData; return true; }

        public static bool GetStat(string pchName, out int pData)
        {
            float value;
            Stats.TryGetValue(pchName, out value);
            // Reading a float stat as an int truncates it here, so 2.9 gives 2; Steam returns
            // false when the stat's type does not match.
            pData = (int)value;
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool StoreStats()
        {
            StoredAchievements.Clear();
            foreach (var a in Achievements) StoredAchievements[a.Key] = a.Value;
            StoredStats.Clear();
            foreach (var s in Stats) StoredStats[s.Key] = s.Value;
            Console.WriteLine("Steam: stats stored");
            return true;
        }

        /// <summary>Stand-in: forgets all achievements and stats.</summary>
        public static void Clear()
        {
            Achievements.Clear();
            Stats.Clear();
            StoredAchievements.Clear();
            StoredStats.Clear();
        }
    }

    public static class SteamApps
    {
        /// <summary>Stand-in: the language Steam reports for the game.</summary>
        public static string CurrentGameLanguage = "english";

        static SteamApps() { UnityEngine.EngineLoop.Resetting += () => CurrentGameLanguage = "english"; }

        public static string GetCurrentGameLanguage() { return CurrentGameLanguage; }
    }
}
