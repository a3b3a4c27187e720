// Stand-in for InControl: one control of a device (stick axis, button, trigger), fed by the host.
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// A control's value and its press edges. The host feeds the raw value with SetStandIn;
    /// InputManager samples every control once per frame, so WasPressed holds for exactly one frame.
    /// </summary>
    public class InputControl
    {
        /// <summary>Value above which the control counts as pressed.</summary>
        public const float PressThreshold = 0.5f;

        private float raw;
        private float value;
        private bool isPressed;
        private bool wasPressed;

        /// <summary>Stand-in entry: the raw value the player gives (buttons 0 or 1, axes -1..1).</summary>
        public void SetStandIn(float rawValue)
        {
            raw = rawValue;
        }

        public float Value { get { InputManager.Update(); return value; } }
        public bool IsPressed { get { InputManager.Update(); return isPressed; } }
        public bool WasPressed { get { InputManager.Update(); return wasPressed; } }

        /// <summary>Takes this frame's value (called by InputManager once per frame).</summary>
        internal void Sample()
        {
            bool last = isPressed;
            value = raw;
            isPressed = Mathf.Abs(raw) > PressThreshold;
            wasPressed = isPressed && !last;
        }
    }
}
