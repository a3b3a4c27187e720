// Stand-in for the GOG Galaxy SDK (namespace Galaxy.Api): sign-in, achievements and stats kept in memory for the run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galaxy.Api
{
    public class GalaxyID
    {
    }

    public static class GalaxyInstance
    {
        static GalaxyInstance() { UnityEngine.EngineLoop.Resetting += Clear; }

        private static IUser user;
        private static IStats stats;

        public static bool Initialized { get; private set; }

        public static void Init() { Initialized = true; }

        public static void Shutdown()
        {
            Initialized = false;
            user = null;
            stats = null;
        }

        public static IUser User() { return user ?? (user = new IUser()); }
        public static IStats Stats() { return stats ?? (stats = new IStats()); }

        /// <summary>Stand-in: forgets sign-in, achievements, stats and listeners.</summary>
        public static void Clear()
        {
            Shutdown();
            GalaxyListener.registered.Clear();
        }
    }

    public class IUser
    {
        private bool signedIn;

        /// <summary>Succeeds once the SDK is initialized.</summary>
        public void SignIn()
        {
            // Sign-in is decided at once from Initialized and only printed; in the Galaxy SDK
            // sign-in finishes later and is reported to auth listeners.
            signedIn = GalaxyInstance.Initialized;
            Console.WriteLine(signedIn ? "GOG: signed in" : "GOG: sign-in failed");
        }

        public bool SignedIn() { return signedIn; }
    }

    public class IStats
    {
        /// <summary>Stand-in state: achievements (name -> unlock time, 0 = locked).</summary>
        public readonly Dictionary<string, uint> Achievements = new Dictionary<string, uint>();
        private readonly Dictionary<string, int> intStats = new Dictionary<string, int>();

        /// <summary>Calls the registered retrieve listeners: success when signed in, else failure.</summary>
        public void RequestUserStatsAndAchievements()
        {
            var userID = new GalaxyID();
            bool ok = GalaxyInstance.User().SignedIn();
            // The listeners are called right away, inside this call, whereas the SDK delivers them
            // later, during GalaxyInstance.ProcessData.
            foreach (var l in GalaxyListener.registered.OfType<GlobalUserStatsAndAchievementsRetrieveListener>().ToList())
            {
                if (ok) l.OnUserStatsAndAchievementsRetrieveSuccess(userID);
                else l.OnUserStatsAndAchievementsRetrieveFailure(userID, IUserStatsAndAchievementsRetrieveListener.FailureReason.FAILURE_REASON_CONNECTION_FAILURE);
            }
        }

        public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime)
        {
            uint time;
            unlocked = Achievements.TryGetValue(name, out time) && time != 0;
            unlockTime = unlocked ? time : 0;
        }

        public void SetAchievement(string name)
        {
            uint time;
            if (Achievements.TryGetValue(name, out time) && time != 0) return;
            Achievements[name] = (uint)Math.Max(1, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Console.WriteLine("GOG: achievement set " + name);
        }

        public void ClearAchievement(string name) { Achievements.Remove(name); }

        public int GetStatInt(string name)
        {
            int value;
            intStats.TryGetValue(name, out value);
            return value;
        }

        public void SetStatInt(string name, int value) { intStats[name] = value; }

        public void StoreStatsAndAchievements()
        {
            // Nothing is sent and no listener is called; the SDK uploads the values to the Galaxy
            // backend.
            Console.WriteLine("GOG: stats and achievements stored");
        }

        public void ResetStatsAndAchievements()
        {
            Achievements.Clear();
            intStats.Clear();
            Console.WriteLine("GOG: stats and achievements reset");
        }
    }

    /// <summary>Global listeners register themselves when made, as in the SDK.</summary>
    public abstract class GalaxyListener
    {
        internal static readonly List<GalaxyListener> registered = new List<GalaxyListener>();

        protected GalaxyListener() { registered.Add(this); }
    }

    public abstract class IUserStatsAndAchievementsRetrieveListener : GalaxyListener
    {
        public enum FailureReason { FAILURE_REASON_CONNECTION_FAILURE }

        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }

    public abstract class GlobalUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
    {
    }
}
