using System;

namespace Alvitec.FarLoneSails {
    /// <summary>
    /// Animation source for the <see cref="SteamLevel"/>.
    /// </summary>
    [Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationSpeedSteam : AnimationSpeedSource {
        protected override void OnActivate() {
            // Steam has no start/stop event, so the animation loops from activation on and there
            // is nothing to undo on deactivate.
            baseAnimation.Loop();
        }

        protected override void OnDeactivate() {
        }

        /// <summary>
        /// Calculates speed based on the <see cref="VehicleMotor.GetSteam"/> 
        /// result value.
        /// </summary>
        /// <param name="baseSpeed"></param>
        public override float GetSpeed(float baseSpeed) {
            // Until the vehicle exists and reports ready, the unscaled base speed is used.
            if (API.Vehicle != null && API.Vehicle.IsReady()) {
                return baseSpeed * API.Vehicle.modules.motor.GetSteam().GetValue();
            }

            return baseSpeed;
        }
    }
}
