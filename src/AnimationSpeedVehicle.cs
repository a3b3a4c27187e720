using System;
using UnityEngine;

namespace Alvitec.FarLoneSails {
    /// <summary>
    /// Animation source for the <see cref="Vehicle"/>.
    /// </summary>
    [Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationSpeedVehicle : AnimationSpeedSource {
        public float multiplier = 1f;

        /// <seealso cref="OnVehicleMove"/>
        protected override void OnActivate() {
            // The move event only reports changes, so a vehicle already moving at activation is
            // started here by hand.
            API.Vehicle.onVehicleMove += OnVehicleMove;

            if (API.Vehicle.IsMoving()) {
                Loop();
            }
        }

        protected override void OnDeactivate() {
            if (API.Vehicle == null) return;
            API.Vehicle.onVehicleMove -= OnVehicleMove;
        }

        /// <summary>
        /// Calculates speed based on the <see cref="VehicleMotor.GetSpeed"/> 
        /// result value. Also takes the corresponding multiplier into account.
        /// </summary>
        /// <param name="baseSpeed"></param>
        public override float GetSpeed(float baseSpeed) {
            // 3.6 is the km/h to m/s factor. A motor speed of 36 becomes 10, so with base 0.5 and
            // multiplier 1 the result is 5.
            return baseSpeed
                   * (API.Vehicle.modules.motor.GetSpeed() / 3.6f) 
                   * multiplier;
        }

        /// <summary>
        /// Movement starts the animation. Stopping eases it out.
        /// </summary>
        private void OnVehicleMove(bool state) {
            if (state) {
                Trigger();
                return;
            }

            EaseOut();
        }

        private void Trigger() {
            baseAnimation.Trigger();
        }

        private void Loop() {
            baseAnimation.Loop();
        }

        private void EaseOut() {
            baseAnimation.EaseOut();
        }
    }
}
