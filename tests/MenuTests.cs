/*
 * Drives the pause and settings menus, the demo idle restart, the credits-to-end sequence and the
 * help prompts with host input lines, then checks menu status text, engine settings, save files
 * and scene handles. Each test calls Game.Start, which resets the engine and, unless a path is
 * passed, points persistent data at a new temp folder, so only a test that passes the same path
 * twice carries settings between starts. Build index 2 is the world scene; the tests treat a
 * change of its handle as a game restart. Menu state is read from Scenes.MenuStatus strings such
 * as "[Quality: High]", "| credits" or "| help jump".
 */
using System.IO;
using Alvitec.FarLoneSails;
using FarLoneSails.Host;
using UnityEngine;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace FarLoneSails.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// An expression-bodied property, so it is read again on each use and always reflects the
        /// settings of the current game start.
        /// </summary>
        static SettingsGeneralConfig Config => API.Settings.GetGeneralConfig();

        /// <summary>Starts the game past the splash with the world loaded; with a menu row name, opens the settings and selects it.</summary>
        static void Start(string dataPath = null, string row = null)
        {
            Game.Start(dataPath);
            // Waits, within RunUntil's default 3000 frames, until logic exists, the world scene is
            // loaded and the splash scene has gone, so menu input goes to the running game.
            Assert.True(Game.RunUntil(() => API.Logic != null && UnitySceneManager.GetSceneByBuildIndex(2).isLoaded
                && !UnitySceneManager.GetSceneByBuildIndex(0).isLoaded));
            if (row == null) return;
            // The pause menu opens, and "down" then "submit" picks the entry below the first one;
            // the next assert expects that to open the settings page with Volume selected.
            Game.Input("pause", "none 2", "down", "submit", "none");
            Assert.Contains("settings [Volume", Scenes.MenuStatus());
            // Steps down at most ten times until the "[row:" entry is selected, so a row name that
            // never shows ends the loop instead of hanging the test.
            for (int i = 0; i < 10 && !Scenes.MenuStatus().Contains("[" + row + ":"); i++) Game.Input("down");
        }

        [Fact]
        public void SettingsChangedInThePauseMenuAreKeptForTheNextStart()
        {
            string path = Game.TempPath("menus");
            // The same temp path is passed again at the second start, which must read back the
            // settings this first run writes.
            Start(path, "Quality");
            Assert.True(API.UIManager.GetPauseScreen().IsPaused());
            // An open pause menu holds game time at a scale of 0.
            Assert.Equal(0f, Time.timeScale);
            Game.Input("right", "none");
            Assert.Contains("[Quality: High]", Scenes.MenuStatus());
            Game.Input("down", "down", "right", "none");
            // A vsync of 30 FPS maps to a vSyncCount of 2.
            Assert.Contains("[Vsync: 30 FPS]", Scenes.MenuStatus());
            Assert.Equal(2, QualitySettings.vSyncCount);
            Game.Input("pause", "none 2");
            Assert.False(API.UIManager.GetPauseScreen().IsPaused());
            Assert.Equal(1f, Time.timeScale);

            // A second start on the same data folder, with no menu row, checks the saved values
            // and that the engine settings are applied again on load.
            Start(path);
            Assert.Equal(SettingsQualityMode.High, Config.GetQuality());
            Assert.Equal(SettingsVSyncOptions.vSync30fps, Config.GetVsync());
            Assert.Equal((int)SettingsQualityMode.High, QualitySettings.GetQualityLevel());
            Assert.Equal(2, QualitySettings.vSyncCount);
            Assert.False(Config.GetAutomaticSettings());
        }

        [Fact]
        public void VsyncSetsFixedDeltaTimeAndFrameRate()
        {
            Start();
            API.Logic.SetVsync(SettingsVSyncOptions.vSync30fps);
            Assert.Equal(2, QualitySettings.vSyncCount);
            Assert.Equal(1f / 50f, Time.fixedDeltaTime, 5);
            // Set before switching vsync off, because that branch copies the configured target
            // into Application.targetFrameRate (45 here).
            Config.targetFrameRate = 45;
            API.Logic.SetVsync(SettingsVSyncOptions.vSyncOff);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(45, Application.targetFrameRate);
            Assert.Equal(1f / 60f, Time.fixedDeltaTime, 5);
            API.Logic.SetVsync(SettingsVSyncOptions.vSync60fps);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(1f / 60f, Time.fixedDeltaTime, 5);
            Assert.Equal(SettingsVSyncOptions.vSync60fps, Config.GetVsync());
        }

        [Fact]
        public void QualityAndVsyncWrapAround()
        {
            Start(null, "Quality");
            // From the Medium default, the first right gives High and the second wraps round to
            // Low; the left below wraps from Low back to High.
            Game.Input("right", "none", "right", "none");
            Assert.Equal(SettingsQualityMode.Low, Config.GetQuality());
            Game.Input("left", "none");
            Assert.Equal(SettingsQualityMode.High, Config.GetQuality());
            Assert.Contains("[Quality: High]", Scenes.MenuStatus());
            // Two steps right from the 60 FPS default reach Off, where one step in the first test
            // reaches 30 FPS.
            Game.Input("down", "down", "right", "none", "right", "none");
            Assert.Equal(SettingsVSyncOptions.vSyncOff, Config.GetVsync());
            Assert.Contains("[Vsync: Off]", Scenes.MenuStatus());
        }

        [Fact]
        public void DemoRestartsTheGameAfterIdleTimeOnly()
        {
            Start();
            SettingsDemoConfig demo = API.Settings.GetDemoConfig();
            demo.restartIdleTime = 2f;
            // Writes a save so that the later check can see the data folder emptied by the
            // restart.
            API.SaveManager.SaveGame();
            int world = UnitySceneManager.GetSceneByBuildIndex(2).handle;
            // With automatic restart still off, 150 idle frames leave the world scene and the save
            // untouched.
            Game.Input("none 150");
            Assert.Equal(world, UnitySceneManager.GetSceneByBuildIndex(2).handle);
            Assert.NotEmpty(Directory.GetFiles(API.SaveManager.GetDataPath()));
            demo.SetAutomaticRestart(true);
            // With restart on, neither the walk nor the 200 frames spent paused bring the restart;
            // the idle frames after the second pause do.
            Game.Input("right 150", "pause", "none 200", "pause");
            Assert.Equal(world, UnitySceneManager.GetSceneByBuildIndex(2).handle);
            Game.Input("none 150");
            Assert.True(Game.RunUntil(() => UnitySceneManager.GetSceneByBuildIndex(2).isLoaded
                && UnitySceneManager.GetSceneByBuildIndex(2).handle != world, 300));
            Assert.Empty(Directory.GetFiles(API.SaveManager.GetDataPath()));
        }

        [Fact]
        public void ResetToDefaultRestoresEverySetting()
        {
            Start(null, "Quality");
            // Left from Medium gives Low, so the reset has a changed quality to put back.
            Game.Input("left", "none");
            Config.SetVolume(0.3f);
            Config.SetBrightness(0.9f);
            Config.SetAzertyLayout(true);
            Config.SetVibration(false);
            API.Logic.SetVsync(SettingsVSyncOptions.vSyncOff);
            // Finds the "[Default" row the same bounded way as Start, then submits it.
            for (int i = 0; i < 10 && !Scenes.MenuStatus().Contains("[Default"); i++) Game.Input("down");
            Game.Input("submit", "none");
            Assert.Equal(1f, Config.GetVolume());
            Assert.Equal(0.5f, Config.GetBrightness());
            Assert.Equal(SettingsQualityMode.Medium, Config.GetQuality());
            Assert.Equal(SettingsVSyncOptions.vSync60fps, Config.GetVsync());
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.True(Config.GetVibration());
            Assert.False(Config.GetAzertyLayout());
            Assert.False(Config.GetAutomaticSettings());
        }

        [Fact]
        public void CreditsThenTheEndRestartTheGameEachTime()
        {
            Start();
            // Runs twice, so that credits and the end also work in a world reloaded by the first
            // run.
            for (int run = 0; run < 2; run++)
            {
                // Captured inside the loop, so the second run compares against the reloaded
                // world's handle.
                int world = UnitySceneManager.GetSceneByBuildIndex(2).handle;
                Object.FindObjectOfType<LogicControl>().StartCredits();
                Assert.Contains("| credits", Scenes.MenuStatus());
                Assert.True(Game.RunUntil(() => Scenes.MenuStatus().Contains("| end"), 1200));
                Assert.True(Game.RunUntil(() => UnitySceneManager.GetSceneByBuildIndex(2).isLoaded
                    && UnitySceneManager.GetSceneByBuildIndex(2).handle != world, 1500));
                Game.Input("none 2");
                Assert.DoesNotContain("| end", Scenes.MenuStatus());
            }
        }

        [Fact]
        public void DrivingToTheTracksEndShowsTheCreditsThenTheEndAndStopsTheSession()
        {
            CharacterTests.StartInVehicle();
            // Reads the analytics manager's "gaV4" field by name; its session must run while
            // driving and stop once the end shows.
            var ga = (GoogleAnalyticsV4)SceneKit.Get(API.AnalyticManager, "gaV4");
            Assert.True(ga.sessionRunning);
            // Full energy, so that the drive to the track's end does not depend on picking up
            // fuel.
            API.Vehicle.modules.motor.GetEnergy().SetValue(100f); // the fuel of the track's items
            // One frame of right input per turn, at most 3000, stopping as soon as the credits
            // show; the front must then be between x 170 and 185.
            for (int i = 0; i < 3000 && !Scenes.MenuStatus().Contains("| credits"); i++) Game.Input("right");
            Assert.InRange(API.Vehicle.GetFront().transform.position.x, 170f, 185f);
            Assert.True(Game.RunUntil(() => Scenes.MenuStatus().Contains("| end"), 1200));
            Assert.False(ga.sessionRunning);
        }

        [Fact]
        public void AJumpHeldOnWhileThePauseButtonClosesTheMenuIsNoJump()
        {
            Game.StartInVehicle();
            Game.Input("pause", "none 5");
            // Height taken while paused; after the menu closes with jump held one more frame, it
            // must match to two decimals, so the held key is not read as a new jump.
            float y = API.Character.transform.position.y;
            Game.Input("pause+jump", "jump", "none 10");   // the menu closes after the frame's input was read; the jump is held one frame on
            Assert.False(API.UIManager.GetPauseScreen().IsPaused());
            Assert.Equal(y, API.Character.transform.position.y, 2);
        }

        [Fact]
        public void TheHelpShowsInteractAtTheFirstItemJumpAtTheOvenCordAndZoomAtTheRadioStationEachFadingWhenItsAreaIsLeft()
        {
            CharacterTests.StartInVehicle();
            CharacterTests.Walk("right", () => Scenes.MenuStatus().Contains("| help interact"));
            // The interact help already shows before x -0.5, at the first item and ahead of the
            // oven.
            Assert.True(API.Character.transform.position.x < -0.5f);
            CharacterTests.Walk("right", () => API.Character.transform.position.x > 0.2f);
            Assert.True(Game.RunUntil(() => !Scenes.MenuStatus().Contains("| help"), 120)); // passed without a take
            Game.Input("take", "none 10", "take");              // the fuel onto the oven's lift
            Assert.True(Game.RunUntil(() => Scenes.MenuStatus().Contains("| help jump"), 120));
            Game.Input("take");                                 // taken off again without a jump
            Assert.True(Game.RunUntil(() => !Scenes.MenuStatus().Contains("| help"), 120));
            // Teleports near the radio station so the walk left reaches its zoom area between x
            // -34.5 and -33.
            API.Character.Teleport(new Vector3(-32f, 0.1f, 0f));
            CharacterTests.Walk("left", () => Scenes.MenuStatus().Contains("| help zoomIn"));
            Assert.InRange(API.Character.transform.position.x, -34.5f, -33f);
            CharacterTests.Walk("left", () => !Scenes.MenuStatus().Contains("| help"));
            Assert.DoesNotContain("| help", Scenes.MenuStatus());
        }
    }
}
