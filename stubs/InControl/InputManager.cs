// Stand-in for InControl: the device manager. One stand-in device that the host feeds, sampled once per frame.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static InputDevice standInDevice = new InputDevice("Stand-in Gamepad", InputDeviceStyle.XboxOne);
        private static int sampledFrame = -1;

        static InputManager()
        {
            EngineLoop.Resetting += ResetStandIn;
        }

        /// <summary>The device the host feeds (the player's input).</summary>
        public static InputDevice StandInDevice { get { return standInDevice; } }

        /// <summary>The device last used; here always the stand-in device.</summary>
        public static InputDevice ActiveDevice { get { return standInDevice; } }

        /// <summary>The attached gamepads: the stand-in device while its IsAttached is set.</summary>
        public static ReadOnlyCollection<InputDevice> Devices
        {
            get
            {
                devices.Clear();
                if (standInDevice.IsAttached)
                {
                    devices.Add(standInDevice);
                }
                return devices.AsReadOnly();
            }
        }

        /// <summary>Samples every control once per frame (Time.frameCount); later calls in the same frame do nothing.</summary>
        public static void Update()
        {
            if (sampledFrame == Time.frameCount)
            {
                return;
            }
            sampledFrame = Time.frameCount;
            standInDevice.Sample();
        }

        /// <summary>Stand-in: replaces the device with a fresh one (nothing held, not attached).</summary>
        public static void ResetStandIn()
        {
            standInDevice = new InputDevice("Stand-in Gamepad", InputDeviceStyle.XboxOne);
            sampledFrame = -1;
        }
    }
}
