/*
 * Runs the game through SceneKit's Game helpers and checks achievements end to end. Each test
 * starts the game and waits with RunUntil for the objects it needs. It then triggers an
 * achievement and reads the Steam or GOG stat dictionaries or the handler's own state. Set and Get
 * reach fields by name, so a test can swap in the platform or an achievement before the game code
 * reads them.
 */
using Alvitec.FarLoneSails;
using Galaxy.Api;
using Steamworks;
using UnityEngine;
using Xunit;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Tests
{
    public class AchievementTests
    {
        [Fact]
        public void BurningAnItemUnlocksItOnSteamByDefaultAndTheIntroStartsTheAnalyticsSessionTheEndStopsIt()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady()));
            Assert.IsType<PlatformHandlerSteam>(API.Logic.GetPlatformHandler());
            // Setting Rigidbody.position moves the transform at once here, so the item already
            // sits inside the oven's trigger when the oven starts.
            GameObject.Find("ItemInside").GetComponent<Rigidbody>().position = GameObject.Find("OvenTrigger").transform.position;
            Game.Input("none 5");

            API.Vehicle.modules.oven.StartOvenProcess();

            // Waits, with a limit of 1200, for the burn to reach Steam's stored achievements,
            // which shows that Steam is the default handler.
            Assert.True(Game.RunUntil(() => SteamUserStats.StoredAchievements.ContainsKey("BURN_ITEM"), 1200));
            var ga = (GoogleAnalyticsV4)Get(API.AnalyticManager, "gaV4");
            Assert.True(Game.RunUntil(() => ga.sessionRunning)); // the world's start trigger -> LogicControl.StartIntro -> UIScreenIntro.Init
            Object.FindObjectOfType<UIScreenEnd>(true).End();
            Assert.False(ga.sessionRunning);
        }

        [Fact]
        public void OnGogTheHandlerSignsInAndStoresTheAchievementOnlyOnce()
        {
            Game.Start();
            // as -platform-gog does at Logic's Awake, before Logic.Start initialises the handler
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.buildIndex == 1) Set(API.Logic, "platform", Platform.GoG);
            };
            Assert.True(Game.RunUntil(() => API.Logic != null));
            Assert.IsType<PlatformHandlerGoG>(API.Logic.GetPlatformHandler());
            var gog = (PlatformHandlerGoG)API.Logic.GetPlatformHandler();
            Assert.True(Game.RunUntil(() => gog.userDataLoaded));

            API.AchievementManager.BurnItem();
            // The first call unlocks the achievement. Its value is then zeroed, and the final
            // assert expects it to stay 0, so a second store would show up.
            uint unlocked = GalaxyInstance.Stats().Achievements["BURN_ITEM"];
            GalaxyInstance.Stats().Achievements["BURN_ITEM"] = 0;
            API.AchievementManager.BurnItem();

            Assert.True(unlocked != 0 && GalaxyInstance.Stats().Achievements["BURN_ITEM"] == 0);
            // Changing the platform field after start also changes the handler that
            // GetPlatformHandler returns.
            Set(API.Logic, "platform", Platform.Standalone);
            Assert.IsType<PlatformHandlerStandalone>(API.Logic.GetPlatformHandler());
        }

        [Fact]
        public void AProgressAchievementUnlocksAtItsRequiredProgressFromThePlatformsStat()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => API.Logic != null));
            var throttle = new Achievement("FULL_THROTTLE", "THROTTLE", 3);
            Set(API.AchievementManager, "fullThrottle", throttle);
            // The stat starts at 1 and 3 is required. Each call adds one, so the second call
            // reaches 3 and unlocks, and the third must leave the stat at 3.
            SteamUserStats.SetStat("THROTTLE", 1);

            API.AchievementManager.FullThrottle();
            Assert.Equal(2f, SteamUserStats.StoredStats["THROTTLE"]);
            Assert.False(SteamUserStats.Achievements.ContainsKey("FULL_THROTTLE"));
            API.AchievementManager.FullThrottle();
            Assert.True(SteamUserStats.StoredAchievements["FULL_THROTTLE"]);
            API.AchievementManager.FullThrottle();
            Assert.Equal(3f, SteamUserStats.Stats["THROTTLE"]);

            Set(API.Logic, "platform", Platform.Standalone);
            var standalone = new Achievement("X", "X", 2);
            // The standalone handler tracks progress itself, so the same rule is checked here
            // without the Steam dictionaries.
            var handler = (IAchievementHandler)API.Logic.GetPlatformHandler();
            handler.ProgressAchievement(standalone);
            Assert.False(handler.CheckAchievementState(standalone));
            handler.ProgressAchievement(standalone);
            Assert.True(handler.CheckAchievementState(standalone) && handler.GetAchievementProgress(standalone) == 2);
        }
    }
}
