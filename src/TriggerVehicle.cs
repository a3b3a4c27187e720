using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A trigger zone that counts vehicles within it. Currently does not count each wheel,
    /// but only whole rigidbodies.
    /// </summary>
    [AddComponentMenu("FarLoneSails/Triggers/Trigger Vehicle")]
    public sealed class TriggerVehicle : MonoBehaviour, ITriggerProxyRigidbodyTarget
    {
        // Settings

        [Header("Settings")]
        [SerializeField]
        private bool triggerOnce;

        private bool hasBeenTriggered;

        // Events

        [Header("Events")]

        [SerializeField]
        private UnityEvent onEnterVehicle; // Executed when the first rigidbody enters
        [SerializeField]
        private UnityEvent onExitVehicle; // Executed when all rigidbodies are outside

        // Private members

        private int vehiclePartsCounter; // Counter for all rigidbodies within this trigger zone


        /// <summary>
        /// Each rigidbody counts separately. Enter fires when the count goes from 0 to 1, and exit
        /// fires when it returns to 0.
        /// </summary>
        public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
        {
            // Calls made while the component is disabled change nothing, including the counter.
            if (!enabled)
            {
                return;
            }

            this.vehiclePartsCounter++;

            if (this.vehiclePartsCounter == 1 && (!triggerOnce || !hasBeenTriggered))
            {
                this.onEnterVehicle.Invoke();
            }
        }

        public void OnRigidbodyExitProxy(Rigidbody rigidbody)
        {
            if (!enabled)
            {
                return;
            }

            this.vehiclePartsCounter--;

            if (this.vehiclePartsCounter == 0 && (!triggerOnce || !hasBeenTriggered))
            {
                this.onExitVehicle.Invoke();
                // The latch is set only on exit. With triggerOnce, one full enter and exit cycle
                // fires, and later entries and exits do not.
                hasBeenTriggered = true;
            }
        }
    }
}
