using System;
using UnityEngine;
using Alvitec.RopeSystem;

namespace Alvitec.FarLoneSails {
#pragma warning disable 618
    /// <summary>
    /// Animation source for the <see cref="VehicleSail"/>.
    /// </summary>
    [Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationSpeedSail : AnimationSpeedSource {
        private VehicleSail sail;
        public float multiplier = 1f;

        protected override void OnActivate() {
            // The sail is looked up at activation time, so the vehicle and its modules must
            // already be in the scene.
            sail = API.Vehicle.modules.sail;
            sail.AddVehicleSailForceButtonListener(OnVehicleSailForce);
        }

        protected override void OnDeactivate() {
            // Sail is null only if OnActivate never ran.
            if (sail == null) return;
            sail.RemoveVehicleSailForceButtonListener(OnVehicleSailForce);
        }

        /// <summary>
        /// Calculates speed based on the <see cref="VehicleSail.GetButtonForce"/> 
        /// and the vector of the <see cref="VehicleSail.GetPushDirecton"/> return
        /// values. Also takes the corresponding multiplier into account.
        /// </summary>
        /// <param name="baseSpeed"></param>

        public override float GetSpeed(float baseSpeed) {
            // Once the lever is fully in or hooked, the animation is held at zero speed.
            if (sail.GetButtonForce() >= 1f || sail.IsHooked()) return 0f;
            // Example: base 1, force 0.5, direction 1, multiplier 2 gives 1.
            return baseSpeed * (sail.GetButtonForce() * sail.GetPushDirecton() * multiplier);
        }

        private void OnVehicleSailForce(bool state) {
            if (state) {
                baseAnimation.Trigger();
                return;
            }

            baseAnimation.EaseOut();
        }
    }
}
