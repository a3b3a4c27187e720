// Stand-in for InControl: the device manager. One stand-in device that the host feeds, sampled once per frame.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        private static readonly ReadOnlyCollection<InputDevice> noDevices = new List<InputDevice>().AsReadOnly();
        private static InputDevice standInDevice = new InputDevice();
        private static int sampledFrame = -1;

        static InputManager()
        {
            EngineLoop.Resetting += ResetStandIn;
        }

        /// <summary>The device the host feeds (the player's input).</summary>
        public static InputDevice StandInDevice { get { return standInDevice; } }

        /// <summary>The device last used; here always the stand-in device.</summary>
        public static InputDevice ActiveDevice { get { return standInDevice; } }

        /// <summary>The attached gamepads: none (the stand-in device does not count as plugged in).</summary>
        public static ReadOnlyCollection<InputDevice> Devices { get { return noDevices; } }

        /// <summary>Samples every control once per frame (Time.frameCount); later calls in the same frame do nothing.</summary>
        internal static void Update()
        {
            if (sampledFrame == Time.frameCount)
            {
                return;
            }
            sampledFrame = Time.frameCount;
            standInDevice.Sample();
        }

        /// <summary>Stand-in: replaces the device with a fresh one (nothing held).</summary>
        private static void ResetStandIn()
        {
            standInDevice = new InputDevice();
            sampledFrame = -1;
        }
    }
}
