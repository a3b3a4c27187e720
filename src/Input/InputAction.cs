using System;
using InControl;
using UnityEngine;

namespace Alvitec.FarLoneSails.Input
{
    /// <summary>
    /// One action of the game's controls (an axis or a button), bound to keyboard keys and device controls.
    /// Its value and press edges are taken once per frame by InputControls.
    /// </summary>
    public sealed class InputAction
    {
        private const float PressThreshold = 0.5f;

        private readonly InputControls owner;
        private Func<float> keySource;
        private Func<InputDevice, float> deviceSource;

        private float value;
        private bool isPressed;
        private bool wasPressed;
        private bool wasReleased;

        public InputAction(InputControls owner)
        {
            this.owner = owner;
        }

        public float Value { get { owner.Update(); return value; } }
        public bool IsPressed { get { owner.Update(); return isPressed; } }
        public bool WasPressed { get { owner.Update(); return wasPressed; } }
        public bool WasReleased { get { owner.Update(); return wasReleased; } }

        /// <summary>
        /// Sets what the action reads: the keyboard value and the device value (each -1..1).
        /// </summary>
        public void Bind(Func<float> keys, Func<InputDevice, float> device)
        {
            keySource = keys;
            deviceSource = device;
        }

        /// <summary>
        /// Takes this frame's value; a blocked action reads nothing.
        /// Returns 1 if the device drove it, -1 if the keyboard did, 0 if nothing did.
        /// </summary>
        internal int Sample(InputDevice device, bool blocked)
        {
            float keys = keySource != null ? keySource() : 0f;
            float pad = deviceSource != null && device != null ? deviceSource(device) : 0f;

            bool last = isPressed;
            value = blocked ? 0f : Mathf.Clamp(keys + pad, -1f, 1f);
            isPressed = Mathf.Abs(value) > PressThreshold;
            wasPressed = isPressed && !last;
            wasReleased = !isPressed && last;

            if (blocked)
            {
                return 0;
            }
            return pad != 0f ? 1 : (keys != 0f ? -1 : 0);
        }
    }
}
