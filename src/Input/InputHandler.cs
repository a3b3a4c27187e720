using Alvitec.FarLoneSails.Input;
using InControl;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Entry point to the player's input: the game's controls on the keyboard (QWERTY or AZERTY)
    /// and on the InControl device, the menu mode, vibration and the time of the last input.
    /// </summary>
    public static class InputHandler
    {
        private static InputControls controls;
        private static float lastInputTime;

        /// <summary>
        /// Creates the controls with the keyboard layout of the settings; input enabled, no menu.
        /// </summary>
        public static void Init()
        {
            controls = new InputControls();
            RemapControls();
            UpdateLastInputTime();
        }

        public static InputControls GetControls()
        {
            if (controls == null)
            {
                Init();
            }
            return controls;
        }

        public static InputDevice GetActiveDevice()
        {
            return InputManager.ActiveDevice;
        }

        /// <summary>
        /// Switches the game controls on or off (the menu controls stay on).
        /// </summary>
        public static void SetEnable(bool state)
        {
            GetControls().Enabled = state;
        }

        /// <summary>
        /// Gives the input to a menu: the game controls read nothing while it is set.
        /// </summary>
        public static void SetMenu(bool state)
        {
            GetControls().InMenu = state;
        }

        /// <summary>
        /// True if any key or device control went down this frame.
        /// </summary>
        public static bool AnButtonWasPressed()
        {
            return UnityEngine.Input.anyKeyDown || InputManager.ActiveDevice.AnyButtonWasPressed;
        }

        public static void UpdateLastInputTime()
        {
            lastInputTime = Time.realtimeSinceStartup;
        }

        public static float GetLastInputTime()
        {
            return lastInputTime;
        }

        public static bool MenuLeftSwipe()
        {
            return GetControls().MenuLeft.WasPressed;
        }

        public static bool MenuRightSwipe()
        {
            return GetControls().MenuRight.WasPressed;
        }

        /// <summary>
        /// Binds the controls for the keyboard layout in the settings (AZERTY swaps A/Q and W/Z).
        /// </summary>
        public static void RemapControls()
        {
            InputControls c = GetControls();
            bool azerty = API.Settings != null && API.Settings.GetGeneralConfig().GetAzertyLayout();

            KeyCode left = azerty ? KeyCode.Q : KeyCode.A;
            KeyCode up = azerty ? KeyCode.Z : KeyCode.W;
            KeyCode zoomOut = azerty ? KeyCode.A : KeyCode.Q;

            c.Horizontal.Bind(() => Keys(KeyCode.D, KeyCode.RightArrow) - Keys(left, KeyCode.LeftArrow),
                d => d.LeftStickX.Value + d.DPadRight.Value - d.DPadLeft.Value);
            c.Vertical.Bind(() => Keys(up, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow),
                d => d.LeftStickY.Value + d.DPadUp.Value - d.DPadDown.Value);
            c.Jump.Bind(() => Keys(KeyCode.Space, up), d => d.Action1.Value);
            c.Take.Bind(() => Keys(KeyCode.E), d => d.Action3.Value);
            c.ZoomIn.Bind(() => Keys(KeyCode.R), d => d.RightBumper.Value);
            c.ZoomOut.Bind(() => Keys(zoomOut), d => d.LeftBumper.Value);
            c.Pause.Bind(() => Keys(KeyCode.Escape), d => d.Command.Value);
            c.Cancel.Bind(() => Keys(KeyCode.Backspace), d => d.Action2.Value);
            c.MenuLeft.Bind(() => Keys(left, KeyCode.LeftArrow), d => Mathf.Max(d.DPadLeft.Value, -d.LeftStickX.Value));
            c.MenuRight.Bind(() => Keys(KeyCode.D, KeyCode.RightArrow), d => Mathf.Max(d.DPadRight.Value, d.LeftStickX.Value));
        }

        /// <summary>
        /// Rumbles the active device (when vibration is on in the settings).
        /// </summary>
        public static void VibrateRAW(float intensity)
        {
            if (API.Settings == null || API.Settings.GetGeneralConfig().GetVibration())
            {
                InputManager.ActiveDevice.Vibrate(intensity);
            }
        }

        public static void VibrationStop()
        {
            InputManager.ActiveDevice.StopVibration();
        }

        private static float Keys(KeyCode a, KeyCode b = KeyCode.None)
        {
            return UnityEngine.Input.GetKey(a) || (b != KeyCode.None && UnityEngine.Input.GetKey(b)) ? 1f : 0f;
        }
    }
}
