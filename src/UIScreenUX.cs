/*
 * Shows one control hint at a time: a request picks the sprite set for the current input device
 * and fades a canvas group in after a short delay. It then polls a per-action check each frame
 * until the player performs that action, and fades out quickly. Learned flags last for the
 * component's lifetime, so once an action is done a new request for its hint only fades the panel
 * out. Every request first cancels all running hint coroutines, so a new hint replaces the old one
 * mid-fade. Save start and end events are forwarded to UnityEvents while the saving image setting
 * is on.
 */
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;
using Alvitec.FarLoneSails.SaveGame;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// This componen handles the graphics for the UX of the game.
    /// This includes the control images and the save image.
    /// </summary>
    public sealed class UIScreenUX : MonoBehaviour
    {
        [System.Serializable]
        private class PlatformSprites
        {
            public Sprite walk;
            public Sprite jump;
            public Sprite interact;
            public Sprite zoomIn;
            public Sprite zoomOut;
        }

        #region Settings
        [Header("Settings")]
        [SerializeField] private float timeFadeIn = 1f;
        [SerializeField] private float timeFadeOut = 1f;
        [SerializeField] private float timeFadeOutSuccess = 0.5f;
        #endregion
        #region Variables
        [Header("Events")]
        [SerializeField] private UnityEvent onSaveStart = default;
        [SerializeField] private UnityEvent onSaveEnd = default;

        [Header("Referenes")]
        [SerializeField] private GameObject panel = default;
        [SerializeField] private CanvasGroup controlCanvas = default;
        [SerializeField] private UnityEngine.UI.Image controlImage = default;
        [SerializeField] private PlatformSprites spritesKeyboard = default;
        [SerializeField] private PlatformSprites spritesXbox = default;
        [SerializeField] private PlatformSprites spritesPlaystation = default;

        /// <summary>
        /// Polled once per frame by IShowHelp; returns true once the action has been performed and
        /// records that in a learned field.
        /// </summary>
        private delegate bool Check();
        private bool learnedWalk;
        private bool learnedJump;
        private bool learnedInteract;
        private bool learnedZoomIn;

        private Coroutine fadeInRoutine;
        private InControl.InputDevice inputDevice;
        #endregion

        #region Save Handling
        /// <summary>
        /// Invokes onSaveStart and onSaveEnd dependant on the type.
        /// </summary>
        /// <param name="type"></param>
        private void OnSaveGame(SaveManager.EventType type)
        {
            // The setting is read at each event, so changing it takes effect on the next save.
            if (type == SaveManager.EventType.BeforeSaving && API.Settings.GetGeneralConfig().GetSavingImgOn())
            {
                onSaveStart.Invoke();
            }

            if (type == SaveManager.EventType.AfterSaving && API.Settings.GetGeneralConfig().GetSavingImgOn())
            {
                onSaveEnd.Invoke();
            }
        }
        #endregion

        #region MonoBehaviour Functions
        #region OnDestroy
        private void OnDestroy()
        {
            // Checks for null so destroying this screen doesn't fail when no save manager is
            // available.
            if (API.SaveManager != null)
            {
                API.SaveManager.RemoveOnLoadSaveGameListener(OnSaveGame);
            }
        }
        #endregion

        #region Start
        private void Start()
        {
            //Adding the listenner after start, because they have access to their own components
            API.SaveManager.AddOnLoadSaveGameListener(OnSaveGame);
            // Starts hidden; the fade routines work out their durations from the current alpha.
            controlCanvas.alpha = 0;
        }
        #endregion
        #endregion

        #region UIControl Calls
        /// <summary>
        /// Show the control overlay for WALK.
        /// Call with false to make it disappear.
        /// </summary>
        /// <param name="state"></param>
        public void ShowHelpWalk(bool state)
        {
            if (GetSprites() == null)
            {
                return;
            }

            // Walk uses no delay, so FadeIn skips its wait; jump waits 0.75 s, interact 0.25 s and
            // zoom-in 0.1 s, and only when the hint is fully hidden.
            ShowHelp(state, learnedWalk, CheckWalk, GetSprites().walk, 0);
        }

        private bool CheckWalk()
        {
            // Either direction counts: an axis value of -0.7 or 0.7 marks walking as learned,
            // while 0.5 does not.
            if (MathTool.Abs(InputHandler.GetControls().Horizontal.Value) > 0.6f)
            {
                learnedWalk = true;
            }

            return learnedWalk;
        }

        /// <summary>
        /// Show the control overlay for JUMP.
        /// Call with false to make it disappear.
        /// </summary>
        /// <param name="state"></param>
        public void ShowHelpJump(bool state)
        {
            ShowHelp(state, learnedJump, CheckJump, GetSprites().jump, 0.75f);
        }

        private bool CheckJump()
        {
            if (InputHandler.GetControls().Jump.WasPressed)
            {
                learnedJump = true;
            }

            return learnedJump;
        }

        /// <summary>
        /// Show the control overlay for INTERACT.
        /// Call with false to make it disappear.
        /// </summary>
        /// <param name="state"></param>
        public void ShowHelpInteract(bool state)
        {
            ShowHelp(state, learnedInteract, CheckInteract, GetSprites().interact, 0.25f);
        }

        private bool CheckInteract()
        {
            if (InputHandler.GetControls().Take.WasPressed)
            {
                learnedInteract = true;
            }

            return learnedInteract;
        }

        /// <summary>
        /// Show the control overlay for ZOOM-IN.
        /// Call with false to make it disappear.
        /// </summary>
        /// <param name="state"></param>
        public void ShowHelpZoomIn(bool state)
        {
            ShowHelp(state, learnedZoomIn, CheckZoomIn, GetSprites().zoomIn, 0.1f);
        }

        private bool CheckZoomIn()
        {
            if (InputHandler.GetControls().ZoomIn.WasPressed)
            {
                learnedZoomIn = true;
            }

            return learnedZoomIn;
        }

        private void ShowHelp(bool state, bool learned, Check controlCheck, Sprite sprite, float delay = 0.5f)
        {
            // learned is a copy taken at call time, and the check delegates update the fields
            // themselves. Both branches stop every coroutine on this component, including a
            // fade-in started by IShowHelp, before starting the next one.
            if (state && !learned)
            {
                StopAllCoroutines();
                StartCoroutine(IShowHelp(controlCheck, sprite, delay));
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(FadeOut(timeFadeOut));
            }
        }

        private System.Collections.IEnumerator IShowHelp(Check controlCheck, Sprite sprite, float delay)
        {
            // FadeIn runs as its own coroutine so the action can be detected, and the hint
            // dismissed, while it is still fading in.
            this.fadeInRoutine = StartCoroutine(FadeIn(sprite, delay));

            while (!controlCheck())
            {
                yield return null;
            }

            StopCoroutine(this.fadeInRoutine);
            // Success uses the shorter timeFadeOutSuccess instead of timeFadeOut.
            StartCoroutine(FadeOut(timeFadeOutSuccess));
        }
        #endregion
        #region sprites

        private System.Collections.IEnumerator FadeIn(Sprite sprite, float delay)
        {
            // Waiting only from a fully hidden state lets a hint that replaces a visible one swap
            // its sprite at once.
            if (controlCanvas.alpha == 0 && delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }

            controlImage.sprite = sprite;
            panel.SetActive(true);

            float startValue = controlCanvas.alpha;
            // Duration scales with the distance left: at alpha 0.5 and timeFadeIn 1 the fade takes
            // 0.5 s; at alpha 1 restTime is 0, the step becomes infinite and the loop ends after
            // one pass.
            float restTime = Converter.Remap(controlCanvas.alpha, 0f, 1f, timeFadeIn, 0f, true);

            for (float t = 0.0f; t < 1; t += (Time.deltaTime / restTime))
            {
                controlCanvas.alpha = Mathf.Lerp(startValue, 1, t);
                yield return Waiter.waitForFixedUpdate;
            }

            // Pins alpha to exactly 1, since the loop can stop before t reaches 1.
            controlCanvas.alpha = Mathf.Lerp(startValue, 1, 1);
        }

        private System.Collections.IEnumerator FadeOut(float time)
        {
            float startValue = controlCanvas.alpha;
            // Uses the same proportional timing as FadeIn: from alpha 0.25 with a time of 1, the
            // fade-out lasts 0.25 s.
            float restTime = Converter.Remap(controlCanvas.alpha, 0f, 1f, 0f, time, true);

            for (float t = 0.0f; t < 1; t += (Time.deltaTime / restTime))
            {
                controlCanvas.alpha = Mathf.Lerp(startValue, 0, t);
                yield return Waiter.waitForFixedUpdate;
            }

            controlCanvas.alpha = Mathf.Lerp(startValue, 0, 1);
            // The panel is hidden only after the fade completes, so a cancelled fade-out leaves it
            // active.
            panel.SetActive(false);
        }

        private PlatformSprites GetSprites()
        {
            // Unknown values fall back to the keyboard sprites.
            switch (GetTargetController())
            {
                case TargetController.Keyboard:
                    return spritesKeyboard;
                case TargetController.Xbox:
                    return spritesXbox;
                case TargetController.Playstation:
                    return spritesPlaystation;
                default:
                    return spritesKeyboard;
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Returns the target controller.
        /// </summary>
        /// <returns></returns>
        public TargetController GetTargetController()
        {
            inputDevice = InputHandler.GetControls().Device;

            // Falls back to the active device when the control set has none assigned.
            if (inputDevice == null)
            {
                inputDevice = InputHandler.GetActiveDevice();
            }

            if (inputDevice.DeviceStyle == InControl.InputDeviceStyle.PlayStation3 ||
                inputDevice.DeviceStyle == InControl.InputDeviceStyle.PlayStation4)
            {
                return TargetController.Playstation;
            }

            // Any other device in InControl's list yields the Xbox sprites, so each
            // non-PlayStation device style maps to the Xbox set; the keyboard set is used only
            // when the device list is empty.
            if (InControl.InputManager.Devices.Count > 0)
            {
                return TargetController.Xbox;
            }

            return TargetController.Keyboard;
        }
        #endregion
    }
}
