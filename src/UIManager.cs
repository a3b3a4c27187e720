/*
 * Holds the scene's UI screens and hands them out through getters to code that reaches the manager
 * via API. Awake starts the black cover's processing, Start runs the save initialisation coroutine
 * on this component, and StartCredits starts the credits screen.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The manager for all UI and UX graphics.
    /// </summary>
    public sealed class UIManager : MonoBehaviour
    {
        #region Variables
        [Header("References")]
        [SerializeField] private UIScreenHandler blackCover = default;
        [SerializeField] private UIScreenIntro screenIntro = default;
        [SerializeField] private UIScreenPause pauseScreen = default;
        [SerializeField] private UIScreenGameOver deathScreen = default;
        [SerializeField] private UIScreenUX uxScreen = default;
        [SerializeField] private UIScreenHandler creditsScreen = default;
        [SerializeField] private UIAutomaticSettings automaticSettings = default;
        #endregion

        public UIScreenPause GetPauseScreen()
        {
            return this.pauseScreen;
        }

        public UIScreenGameOver GetDeathScreen()
        {
            return this.deathScreen;
        }

        public UIScreenUX GetUXScreen()
        {
            return this.uxScreen;
        }

        public UIScreenHandler GetCreditsScreen()
        {
            return this.creditsScreen;
        }

        public UIScreenIntro GetScreenIntro()
        {
            return this.screenIntro;
        }

        public UIAutomaticSettings GetAutomaticSettings()
        {
            return automaticSettings;
        }

        private void Awake()
        {
            // Running this in Awake starts the cover before any Start method, including the save
            // load below.
            this.blackCover.StartScreenProcessing();
        }

        /// <summary>
        /// Only executed at the start of Core.
        /// Loads the save file first.
        /// </summary>
        private void Start()
        {
            // The coroutine runs on this component, so it stops if this object is deactivated or
            // destroyed.
            StartCoroutine(API.SaveManager.InitSave());
        }

        public void StartCredits()
        {
            this.creditsScreen.StartScreenProcessing();
        }
    }
}
