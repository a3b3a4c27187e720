// The scenes Unity's editor built, created in code with the game's real components (build indices 0, 1, 2).
using Alvitec.FarLoneSails;
using Alvitec.FarLoneSails.SaveGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static FarLoneSails.Host.SceneKit;
using SceneManager = Alvitec.FarLoneSails.SceneManager;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            UnitySceneManager.RegisterScene(0, "Splash", Splash);
            UnitySceneManager.RegisterScene(1, "Core", Core);
            UnitySceneManager.RegisterScene(2, "World", World);
        }

        static void Splash()
        {
            GameObject root = Obj("SplashScreen");
            Add<UISplashScreen>(root, "fadeCurve", Curve(), "loadBuildIndex", 1,
                "timeBeforeFade", 0.2f, "timeAfterFade", 0.2f, "fadeIn", 0.2f, "fadeOut", 0.2f, "timeBetween", 0.2f);
            AutoFill(root);
        }

        static void Core()
        {
            GameObject root = Obj("Core");
            GameObject logic = Obj("Logic", root.transform);
            var steam = Add<PlatformHandlerSteam>(Obj("Steam", logic.transform), "steamManager", Add<SteamManager>(Obj("SteamManager", logic.transform)));
            var gog = Add<PlatformHandlerGoG>(Obj("GoG", logic.transform), "gogManager", Add<GogGalaxyManager>(Obj("GogGalaxyManager", logic.transform)));
            var standalone = Add<PlatformHandlerStandalone>(Obj("Standalone", logic.transform));
            Add<Logic>(logic, "shaderCollection", new ShaderVariantCollection(), "handlerStandalone", standalone,
                "handlerSteam", steam, "handlerGoG", gog);
            Add<Settings>(Obj("Settings", root.transform));
            Add<SceneManager>(Obj("SceneManager", root.transform));
            Add<SaveManager>(Obj("SaveManager", root.transform));
            Add<LocalizationManager>(Obj("LocalizationManager", root.transform));
            Add<SoundManager>(Obj("SoundManager", root.transform));
            GameObject analytics = Obj("AnalyticManager", root.transform);
            Add<AnalyticManager>(analytics, "gaV4", Add<GoogleAnalyticsV4>(analytics, "bundleVersion", "1.0.0"));
            Add<AchievementManager>(Obj("AchievementManager", root.transform));
            Add<Debugger>(Obj("Debugger", root.transform));
            GameObject camera = Obj("Camera", root.transform);
            camera.tag = "MainCamera";
            var cameraEngine = Add<CameraEngine>(camera, "cameraTransform", Add<Camera>(camera).transform);
            Add<EventSystem>(Obj("EventSystem", root.transform));
            GameObject ui = Obj("UI", root.transform);
            UserInterface(ui);
            Menus(ui);
            SoundAndTexts(root);
            AutoFill(root);
            Set(cameraEngine, "vehiclePivot", null);    // the vehicle's pivot is in the world scene: the engine finds it there
            PostProcess();
        }

        /// <summary>The pause menu's panels, settings, controls, dev settings, end and credits (host/Menus.cs).</summary>
        static partial void Menus(GameObject ui);

        /// <summary>The SoundManager's events and the LocalizationTexts of the menus (host/SoundAndTexts.cs).</summary>
        static partial void SoundAndTexts(GameObject core);

        static void UserInterface(GameObject ui)
        {
            T Screen<T>(string name) where T : MonoBehaviour => Add<T>(Obj(name, ui.transform));
            var pause = Screen<UIScreenPause>("Pause");
            var blackCover = Screen<UIScreenHandler>("BlackCover");
            Set(blackCover, "subScreens", new[] { Add<UIScreenElement>(Obj("Black", blackCover.transform), "timeFadeIn", 0f, "timeShow", 0.5f) });
            Add<UIManager>(ui, "blackCover", blackCover, "screenIntro", Screen<UIScreenIntro>("Intro"),
                "pauseScreen", pause, "deathScreen", Screen<UIScreenGameOver>("GameOver"), "uxScreen", Screen<UIScreenUX>("UX"),
                "creditsScreen", Screen<UIScreenHandler>("Credits"), "automaticSettings", Screen<UIAutomaticSettings>("AutomaticSettings"));
        }

        static void World()
        {
            GameObject world = Obj("World");
            VehicleAndCharacter(world);
            Constructions(world);
            Sail(world);
            DamageAndRepair(world);
            WeatherZones(world);
            SavePoints(world);
            WorldPieces(world);
            PostProcess();
        }

        /// <summary>Ground, the vehicle with its 13 modules, the character and the fuel items (host/World.cs).</summary>
        static partial void VehicleAndCharacter(GameObject world);

        /// <summary>Leash targets, winch, raft, lift and ramp pieces (host/Constructions.cs).</summary>
        static partial void Constructions(GameObject world);

        /// <summary>The sail module's parts, lever and settings (host/Sail.cs).</summary>
        static partial void Sail(GameObject world);

        /// <summary>Damage, fire, hydrant and repair station wiring of the modules (host/Damage.cs).</summary>
        static partial void DamageAndRepair(GameObject world);

        /// <summary>Weather zones with their triggers, hail and lightning (host/WeatherZones.cs).</summary>
        static partial void WeatherZones(GameObject world);

        /// <summary>Save-point triggers and savable items (host/SavePoints.cs).</summary>
        static partial void SavePoints(GameObject world);

        /// <summary>Water wheel, radio, radio station, wheel station, obstacle, hook, camera zoom, scripted animations (host/WorldPieces.cs).</summary>
        static partial void WorldPieces(GameObject world);
    }
}
