// Stand-in for the GOG Galaxy SDK (namespace Galaxy.Api): sign-in, achievements and stats kept in memory for the run.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
    public class GalaxyID
    {
        private readonly ulong id;
        public GalaxyID(ulong id) { this.id = id; }
        public override string ToString() { return id.ToString(); }
    }

    public class InitParams
    {
        public string clientID;
        public string clientSecret;
        public InitParams(string clientID, string clientSecret) { this.clientID = clientID; this.clientSecret = clientSecret; }
    }

    public static class GalaxyInstance
    {
        /// <summary>Stand-in switch: false makes sign-in fail (no Galaxy client running).</summary>
        public static bool SignInSucceeds = true;

        static GalaxyInstance() { UnityEngine.EngineLoop.Resetting += Clear; }

        private static IUser user;
        private static IStats stats;

        public static bool Initialized { get; private set; }

        public static void Init(InitParams initParams) { Initialized = true; }

        public static void ProcessData() { }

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
            SignInSucceeds = true;
            ListenerRegistry.listeners.Clear();
        }
    }

    public class IUser
    {
        private bool signedIn;
        private readonly GalaxyID id = new GalaxyID(1);

        public void SignIn(bool requireOnline = false, uint timeout = 0)
        {
            signedIn = GalaxyInstance.Initialized && GalaxyInstance.SignInSucceeds;
            Console.WriteLine(signedIn ? "GOG: signed in" : "GOG: sign-in failed");
        }

        public bool SignedIn() { return signedIn; }
        public GalaxyID GetGalaxyID() { return id; }
    }

    public class IStats
    {
        /// <summary>Stand-in state: achievements (name -> unlock time, 0 = locked) and stats.</summary>
        public readonly Dictionary<string, uint> Achievements = new Dictionary<string, uint>();
        public readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
        public readonly Dictionary<string, float> FloatStats = new Dictionary<string, float>();

        /// <summary>Calls the registered retrieve listeners: success when signed in, else failure.</summary>
        public void RequestUserStatsAndAchievements(GalaxyID userID = null)
        {
            userID = userID ?? GalaxyInstance.User().GetGalaxyID();
            bool ok = GalaxyInstance.User().SignedIn();
            foreach (var l in ListenerRegistry.Of<GlobalUserStatsAndAchievementsRetrieveListener>())
            {
                if (ok) l.OnUserStatsAndAchievementsRetrieveSuccess(userID);
                else l.OnUserStatsAndAchievementsRetrieveFailure(userID, IUserStatsAndAchievementsRetrieveListener.FailureReason.FAILURE_REASON_CONNECTION_FAILURE);
            }
        }

        public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime, GalaxyID userID = null)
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
            foreach (var l in ListenerRegistry.Of<GlobalAchievementChangeListener>()) l.OnAchievementUnlocked(name);
        }

        public int GetStatInt(string name, GalaxyID userID = null)
        {
            int value;
            IntStats.TryGetValue(name, out value);
            return value;
        }

        public void SetStatInt(string name, int value) { IntStats[name] = value; }

        public void StoreStatsAndAchievements()
        {
            Console.WriteLine("GOG: stats and achievements stored");
            foreach (var l in ListenerRegistry.Of<GlobalStatsAndAchievementsStoreListener>()) l.OnUserStatsAndAchievementsStoreSuccess();
        }

        public void ResetStatsAndAchievements()
        {
            Achievements.Clear();
            IntStats.Clear();
            FloatStats.Clear();
            Console.WriteLine("GOG: stats and achievements reset");
        }
    }

    /// <summary>Global listeners register themselves when made and leave on Dispose, as in the SDK.</summary>
    public abstract class GalaxyListener : IDisposable
    {
        protected GalaxyListener() { ListenerRegistry.listeners.Add(this); }
        public virtual void Dispose() { ListenerRegistry.listeners.Remove(this); }
    }

    internal static class ListenerRegistry
    {
        internal static readonly List<GalaxyListener> listeners = new List<GalaxyListener>();

        internal static List<T> Of<T>() where T : class
        {
            var list = new List<T>();
            foreach (var l in listeners)
            {
                var t = l as T;
                if (t != null) list.Add(t);
            }
            return list;
        }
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

    public abstract class IStatsAndAchievementsStoreListener : GalaxyListener
    {
        public abstract void OnUserStatsAndAchievementsStoreSuccess();
    }

    public abstract class GlobalStatsAndAchievementsStoreListener : IStatsAndAchievementsStoreListener
    {
    }

    public abstract class IAchievementChangeListener : GalaxyListener
    {
        public abstract void OnAchievementUnlocked(string name);
    }

    public abstract class GlobalAchievementChangeListener : IAchievementChangeListener
    {
    }
}
