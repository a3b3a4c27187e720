/*
 * Drives an AnimationEaseInOut from a Rope. On activation it subscribes to the rope's planted
 * event, triggering the animation when the rope is planted and easing it out when released.
 * Animation speed is scaled by the rope's distance difference times a multiplier. Deactivation
 * unsubscribes the same handler, so each Activate should be paired with a Deactivate to avoid
 * subscribing twice.
 */
using System;
using UnityEngine;
using Alvitec.RopeSystem;

namespace Alvitec.FarLoneSails {
#pragma warning disable 618
    /// <summary>
    /// Animation source for the <see cref="Alvitec.RopeSystem.Rope"/>.
    /// </summary>
    [Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationSpeedRope : AnimationSpeedSource {
        public Rope rope;
        public float multiplier = 1f;

        protected override void OnActivate() {
            if (rope == null) {
                Debug.LogWarning(baseAnimation.name + ": rope is not set not linked!");
                return;
            }

            rope.onRopePlanted += OnRopePlanted;
        }

        protected override void OnDeactivate() {
            if (rope == null) return;
            rope.onRopePlanted -= OnRopePlanted;
        }

        /// <summary>
        /// Calculates speed based on the <see cref="Rope.GetDistanceDiff"/> 
        /// result and the corresponding multiplier.
        /// </summary>
        /// <param name="baseSpeed"></param>
        public override float GetSpeed(float baseSpeed) {
            // Example: baseSpeed 2, a distance difference of 0.5 and multiplier 1 give a speed of
            // 1.
            return baseSpeed * (rope.GetDistanceDiff() * multiplier);
        }

        private void OnRopePlanted(bool state) {
            if (state) {
                Trigger();
                return;
            }

            EaseOut();
        }

        private void Trigger() {
            baseAnimation.Trigger();
        }

        private void EaseOut() {
            baseAnimation.EaseOut();
        }
    }
}
