/*
 * Applies the game's display and timing settings at startup and whenever they change, and picks
 * the platform handler. Awake reads the general config and runs Init, which reads the platform
 * switches from the command line, warms up shaders, applies vsync and quality, starts input and
 * checks the FMOD Studio system. Start then fetches the demo config and initializes the chosen
 * platform handler. SetQuality reapplies vsync afterwards and notifies quality listeners. SetVsync
 * sets the fixed physics step and, when vsync is off, the target frame rate. Update restarts the
 * game after a configured idle time when automatic restart is on and the game is not paused.
 */
using System;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using Alvitec.Toolset;


//Camera quality
/// <summary>
/// Additional events
/// </summary>
/// <param name="mode"></param>
public delegate void OnQualityChange (SettingsQualityMode mode);

/// <summary>
/// The main logic which handles provider specific parts.
/// Also the base class for the API
/// </summary>
namespace Alvitec.FarLoneSails
{
    public sealed class Logic : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private ShaderVariantCollection shaderCollection;

        [Header("Platform Settings")]
        [SerializeField]
        private Platform platform = Platform.Steam;
        [SerializeField]
        private PlatformHandler handlerStandalone;
        [SerializeField]
        private PlatformHandler handlerSteam, handlerGoG, handlerXboxOne, handlerPlaystation;

        private SettingsGeneralConfig generalConfig;
        private SettingsDemoConfig demoConfig;

        //QualityListener
        private event OnQualityChange onQualityChange;

        public void SetVsync(SettingsVSyncOptions option)
        {
            // The option's numeric value is written straight into vSyncCount, so the enum values
            // must match Unity's counts.
            QualitySettings.vSyncCount = (int)option;
            API.Settings.GetGeneralConfig().SetVsync(option);

            //If the VSync is off use targetFramerate
            if (option == SettingsVSyncOptions.vSyncOff)
            {
                // With vsync off, Unity caps frames by targetFrameRate, so the stored rate is
                // applied again.
                SetTargetFrameRate(generalConfig.targetFrameRate);
            }

            // The physics step becomes 1/60 s (about 0.0167) with vsync off or at 60, and 1/50 s
            // (0.02) for the 30 fps option. Any other option leaves it unchanged.
            switch(option)
            {
                case SettingsVSyncOptions.vSyncOff:
                case SettingsVSyncOptions.vSync60fps:
                    SetFixedDeltaTime(1f/60f);
                    break;
                case SettingsVSyncOptions.vSync30fps:
                    SetFixedDeltaTime(1f/50f);
                    break;
            }
        }
        public int GetVsync()
        {
            return QualitySettings.vSyncCount;
        }

        public void SetTargetFrameRate(int rate)
        {
            Application.targetFrameRate = rate;
            API.Settings.GetGeneralConfig().targetFrameRate = rate;
        }
        public int GetTargetFrameRate()
        {
            return Application.targetFrameRate;
        }

        public void SetQuality(SettingsQualityMode mode)
        {
            // The mode's numeric value is used as the quality level index.
            QualitySettings.SetQualityLevel((int)mode);
            API.Settings.GetGeneralConfig().SetQuality(mode);

            //Reset vsync because it is overriden by quality settings
            SetVsync(API.Settings.GetGeneralConfig().GetVsync());

            //Call all quality observers
            if (onQualityChange != null)
            {
                onQualityChange(mode);
            }
        }

        public float GetFixedDeltaTime()
        {
            return Time.fixedDeltaTime;
        }
        public void SetFixedDeltaTime(float time)
        {
            Time.fixedDeltaTime = time;
        }

        #region API Interface
        public Platform GetPlatform()
        {
            return platform;
        }
        #endregion

        private void Awake()
        {
            generalConfig = API.Settings.GetGeneralConfig();
            Init();
        }

        private void Start()
        {
            // Update reads demoConfig, which is set here. Unity runs Start before the first
            // Update.
            demoConfig = API.Settings.GetDemoConfig();

            InputHandler.UpdateLastInputTime();

            // Uses the platform settled in Awake by HandleStartupArguments.
            GetPlatformHandler().Init();
        }

        private void Init()
        {
            HandleStartupArguments();

            //Warm up materials
            shaderCollection.WarmUp();

            // The run-in-background setting from the config is applied in debug builds only.
            if (Debug.isDebugBuild)
            {
                Application.runInBackground = generalConfig.runInBackground;
            }

            SetVsync(generalConfig.GetVsync());
            // Vsync is set first, and SetQuality applies the stored vsync again after it changes
            // the quality level.
            SetQuality(generalConfig.GetQuality());

            InputHandler.Init();

            if (!RuntimeManager.StudioSystem.isValid())
            {
                Debug.LogError("Logic: Could not load Fmod Studio System");
            }

            Debug.Log("Logic: Init done (v" + API.AnalyticManager.GetVersion() + ")");
        }

        private void HandleStartupArguments()
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                // If both switches are given, the later argument wins, because the loop overwrites
                // platform.
                if (args[i] == "-platform-steam")
                {
                    platform = Platform.Steam;
                }
                if (args[i] == "-platform-gog")
                {
                    platform = Platform.GoG;
                }
            }
        }

        public PlatformHandler GetPlatformHandler ()
        {
            switch(platform)
            {
                case Platform.Standalone:
                    return handlerStandalone;

                case Platform.Steam:
                    return handlerSteam;

                case Platform.GoG:
                    return handlerGoG;

                case Platform.XboxOne:
                    return handlerXboxOne;

                case Platform.PlayStation:
                    return handlerPlaystation;
            }

            // Fallback for any platform value that has no case above.
            return handlerStandalone;
        }

        /// <summary>
        /// Takes care of garbage collection
        /// </summary>
        public void CollectGarbage ()
        {
            System.GC.Collect();
        }

        /// <summary>
        /// Shuts down the running application
        /// </summary>
        public void QuitGame()
        {
            Debug.Log("Logic: User Quit game");
            Application.Quit();
        }

        public void OnApplicationQuit()
        {
            if (!Application.isEditor)
            {
                Debug.Log("Logic: OnApplicationQuit");
            }
        }

        /// <summary>
        /// Interface for quality mode
        /// </summary>
        /// <param name="listener"></param>
        public void AddOnQualityChangeListener (OnQualityChange listener)
        {
            this.onQualityChange += listener;
        }
        public void RemoveOnQualityChangeListener (OnQualityChange listener)
        {
            this.onQualityChange -= listener;
        }

        private void Update()
        {
            //Check auto restart settings if ViveViewer or whatever is used
            if (demoConfig.GetAutomaticRestart() && API.UIManager != null && !API.UIManager.GetPauseScreen().IsPaused())
            {
                //To avoid restarts while youre turning a valve
                if (MathTool.Abs(InputHandler.GetControls().Horizontal.Value) > 0.8f || InputHandler.AnButtonWasPressed())
                {
                    // Strong horizontal input (magnitude above 0.8) or any button press counts as
                    // activity and resets the idle timer.
                    InputHandler.UpdateLastInputTime();
                }

                // Idle time is measured in real seconds. With restartIdleTime 120 and the last
                // input at 300 s, the restart fires once realtimeSinceStartup passes 420.
                if (Time.realtimeSinceStartup - InputHandler.GetLastInputTime() > demoConfig.restartIdleTime)
                {
                    // The timer is reset first, so the restart does not fire again on the
                    // following frames.
                    InputHandler.UpdateLastInputTime();
                    API.SceneManager.RestartGame(true);
                }
            }
        }
    }
}
