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

        public string Name { get; set; }
        public InputDeviceStyle DeviceStyle { get; set; }

        /// <summary>Stand-in: true while the device counts as a plugged-in gamepad (it is then in InputManager.Devices).</summary>
        public bool IsAttached { get; set; }

        /// <summary>Current rumble intensity (0 when stopped).</summary>
        public float Vibration { get; private set; }

        public InputControl LeftStickX { get; private set; }
        public InputControl LeftStickY { get; private set; }
        public InputControl DPadLeft { get; private set; }
        public InputControl DPadRight { get; private set; }
        public InputControl DPadUp { get; private set; }
        public InputControl DPadDown { get; private set; }
        public InputControl Action1 { get; private set; }
        public InputControl Action2 { get; private set; }
        public InputControl Action3 { get; private set; }
        public InputControl Action4 { get; private set; }
        public InputControl LeftBumper { get; private set; }
        public InputControl RightBumper { get; private set; }
        public InputControl LeftTrigger { get; private set; }
        public InputControl RightTrigger { get; private set; }
        public InputControl Command { get; private set; }

        public InputDevice(string name, InputDeviceStyle style)
        {
            Name = name;
            DeviceStyle = style;
            LeftStickX = Add("LeftStickX");
            LeftStickY = Add("LeftStickY");
            DPadLeft = Add("DPadLeft");
            DPadRight = Add("DPadRight");
            DPadUp = Add("DPadUp");
            DPadDown = Add("DPadDown");
            Action1 = Add("Action1");
            Action2 = Add("Action2");
            Action3 = Add("Action3");
            Action4 = Add("Action4");
            LeftBumper = Add("LeftBumper");
            RightBumper = Add("RightBumper");
            LeftTrigger = Add("LeftTrigger");
            RightTrigger = Add("RightTrigger");
            Command = Add("Command");
        }

        /// <summary>True if any control of this device went down this frame.</summary>
        public bool AnyButtonWasPressed
        {
            get
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    if (controls[i].WasPressed) return true;
                }
                return false;
            }
        }

        public void Vibrate(float intensity)
        {
            Vibration = intensity;
        }

        public void StopVibration()
        {
            Vibration = 0f;
        }

        internal void Sample()
        {
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Sample();
            }
        }

        private InputControl Add(string name)
        {
            var control = new InputControl(name);
            controls.Add(control);
            return control;
        }
    }
}
