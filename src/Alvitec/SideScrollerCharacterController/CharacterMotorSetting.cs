/*
 * Holds serializable movement tuning for the CharacterMotor, grouped by inspector headers into
 * walking, jumping and falling, parachuting and the stuck check. It has only public fields with
 * default values and no logic, so all behaviour comes from the code that reads them.
 */
using System;
using UnityEngine;

namespace Alvitec.SideScrollerCharacterController
{
    /// <summary>
    /// Movement settings of the <see cref="CharacterMotor"/> (speeds in units per second).
    /// </summary>
    [Serializable]
    public class CharacterMotorSetting
    {
        [Header("Walk")]
        public float walkSpeed = 3f;
        public float acceleration = 20f;
        public float deceleration = 30f;
        [Tooltip("Factor on acceleration and deceleration while in the air.")]
        public float airControl = 0.5f;
        [Tooltip("Degrees per second the body turns to the look direction.")]
        public float turnSpeed = 720f;

        [Header("Jump and fall")]
        public float jumpSpeed = 5f;
        [Tooltip("Seconds of holding jump that keep the lower gravity (a higher jump).")]
        public float jumpHoldTime = 0.25f;
        public float jumpHoldGravityFactor = 0.5f;
        public float gravity = 20f;
        public float maxFallSpeed = 20f;

        [Header("Parachute")]
        public bool canParachute = true;
        /// <summary>
        /// Defaults far below maxFallSpeed: 1.5 against 20 units per second.
        /// </summary>
        public float parachuteFallSpeed = 1.5f;

        [Header("Stuck check")]
        [Tooltip("Seconds the character may fail to move before it counts as stuck.")]
        public float stuckTime = 1.5f;
    }
}
