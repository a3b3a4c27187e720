/*
 * Passes the result of GOG Galaxy's stats-and-achievements retrieval to the handler given at
 * construction. On success its user data is marked loaded and a successful init is reported; on
 * failure the reason is logged, the flag is cleared and a failed init is reported.
 */
using Galaxy.Api;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Hears when GOG Galaxy has retrieved the user's stats and achievements and finishes the GOG handler's init.
    /// </summary>
    public sealed class AchievementAndStatListenerGoG : GlobalUserStatsAndAchievementsRetrieveListener
    {
        private readonly PlatformHandlerGoG handler;

        public AchievementAndStatListenerGoG(PlatformHandlerGoG handler)
        {
            this.handler = handler;
        }

        public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
        {
            // The flag is set first, so it already holds when TriggerOnInit runs.
            handler.userDataLoaded = true;
            handler.TriggerOnInit(handler, true);
        }

        public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
        {
            Debug.LogWarning("GoG: could not retrieve stats and achievements (" + failureReason + ")");
            handler.userDataLoaded = false;
            handler.TriggerOnInit(handler, false);
        }
    }
}
