// Stand-in for InControl: an input device (gamepad) with the controls the game reads, fed by the host.
using System.Collections.Generic;

namespace InControl
{
    public enum InputDeviceStyle
    {
        XboxOne,
        PlayStation3,
        PlayStation4
    }

    public class InputDevice
    {
        private readonly List<InputControl> controls = new List<InputControl>();

        /// <summary>Stand-in: an Xbox One pad.</summary>
        public InputDeviceStyle DeviceStyle { get { return InputDeviceStyle.XboxOne; } }

        public InputControl LeftStickX { get; private set; }
        public InputControl LeftStickY { get; private set; }
        public InputControl DPadLeft { get; private set; }
        public InputControl DPadRight { get; private set; }
        public InputControl DPadUp { get; private set; }
        public InputControl DPadDown { get; private set; }
        public InputControl Action1 { get; private set; }
        public InputControl Action2 { get; private set; }
        public InputControl Action3 { get; private set; }
        public InputControl LeftBumper { get; private set; }
        public InputControl RightBumper { get; private set; }
        public InputControl LeftTrigger { get; private set; }
        public InputControl Command { get; private set; }

        public InputDevice()
        {
            LeftStickX = Add();
            LeftStickY = Add();
            DPadLeft = Add();
            DPadRight = Add();
            DPadUp = Add();
            DPadDown = Add();
            Action1 = Add();
            Action2 = Add();
            Action3 = Add();
            LeftBumper = Add();
            RightBumper = Add();
            LeftTrigger = Add();
            Command = Add();
        }

        /// <summary>True if any control of this device went down this frame.</summary>
        public bool AnyButtonWasPressed
        {
            get
            {
                // Sticks and the trigger count here as well as buttons, while InControl's own
                // property checks only controls that are buttons.
                for (int i = 0; i < controls.Count; i++)
                {
                    if (controls[i].WasPressed) return true;
                }
                return false;
            }
        }

        /// <summary>Nothing rumbles here.</summary>
        public void Vibrate(float intensity)
        {
        }

        public void StopVibration()
        {
        }

        internal void Sample()
        {
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Sample();
            }
        }

        private InputControl Add()
        {
            var control = new InputControl();
            controls.Add(control);
            return control;
        }
    }
}
