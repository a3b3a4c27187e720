/*
 * Groups the motor's tunable numbers and produces a per-frame acceleration factor from a randomly
 * chosen curve. GetAcceleration advances its own timer by Time.deltaTime on each call, so one call
 * per frame during a run-up drives it through the curve. ResetAcceleration must run before each
 * new run-up to restart the timer, allow a new curve to be picked and re-arm the camera shake.
 */
using System;
using UnityEngine;
using Alvitec.Toolset;
using Alvitec;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class VehicleMotorSetting
    {
        [Tooltip("energy consumption multiplier")]
        public float energyConsumption = 5;
        [Tooltip("base move force of wheels")]
        public float moveForce = 200;
        [Tooltip("max speed in km/h")]
        public float maxSpeed = 150;
        [Tooltip("time of the acceleration")]
        public float accelerationTime = 3;
        [Tooltip("if the motor is in damaged health state the speed will be multiplied with this value")]
        public float damagedSpeedMultiplier = 0.9f;
        [Tooltip("if the motor is in damaged health state the max speed will be this value")]
        public float damagedMaxSpeed = 25f;
        [CurveProperty]                                                     [Tooltip("energy consumption multiplier")]
        public AnimationCurve consumptionCurve;
        [CurveProperty]                                                     [Tooltip("curve of the acceleration")]
        [SerializeField] private AnimationCurve[] accelerationCurves;
        [Tooltip("camera shake of the acceleration")]
        [SerializeField] private CameraShakeSettings[] accelerationShakes;
        [MinMaxInput]
        public Vector2 headWindMinMax = new Vector2(0.5f, 1);
        public float hiccupIntervalMedian = 6;
        public float hiccupIntervalDelta = 3;
        
        private float accelerationTimer;
        /// <summary>
        /// -1 means no curve is chosen yet. GetRandomAccelerationCurve fills it on first use, so
        /// one curve is kept for a whole run-up until ResetAcceleration.
        /// </summary>
        private int currentRandomIndex = -1;
        private bool accelerationPeakDone;

        private AnimationCurve GetRandomAccelerationCurve()
        {
            if(currentRandomIndex == -1)
            {
                currentRandomIndex = UnityEngine.Random.Range(0, accelerationCurves.Length);
            }

            return accelerationCurves[currentRandomIndex];
        }

        public float GetAcceleration()
        {
            // While the timer has not passed accelerationTime, the curve is sampled at the timer's
            // position within that span. The timer is tested before it is advanced, and once it
            // has passed, the factor is a flat 1.
            if(accelerationTimer <= accelerationTime)
            {
                float t = Converter.Remap(accelerationTimer, 0, accelerationTime, 0, 1);
                accelerationTimer += Time.deltaTime;

                var acc = GetRandomAccelerationCurve().Evaluate(t);

                // The first curve value above 11 during a run-up triggers one camera shake picked
                // at random. accelerationPeakDone keeps later peaks from shaking again until
                // ResetAcceleration.
                if(!accelerationPeakDone && acc > 11)
                {
                    var randomIndex = UnityEngine.Random.Range(0, accelerationShakes.Length);
                    accelerationShakes[randomIndex].Apply();
                    accelerationPeakDone = true;
                }

                return acc;
            }
            else
            {
                return 1;
            }
        }

        public void ResetAcceleration()
        {
            accelerationTimer = 0;
            currentRandomIndex = -1;
            accelerationPeakDone = false;
        }
    }
}
