/*
 * Drives a vehicle dashboard: a speedometer needle rotated in proportion to motor speed, and a
 * four-drum odometer whose drums show the distance digit by digit. The distance is the front's
 * ride distance, scaled and added to a start value restored from PlayerPrefs, and it is written
 * back to PlayerPrefs just before each save. Two coroutines started in OnEnable and stopped in
 * OnDisable poll the vehicle once it exists and is ready, and also unlock speed and distance
 * achievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvitec.Toolset;
using Alvitec.FarLoneSails.SaveGame;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleTacho : MonoBehaviour
    {
        private const string DATA_VEHICLE_DISTANCE = "DataVehicleDistance";

        [Header("Speedometer")]
        [SerializeField]
        private Transform speedometer;

        [SerializeField]
        private Transform position1;

        [SerializeField]
        private Transform position2;

        [SerializeField]
        private Transform position3;

        [SerializeField]
        private Transform position4;

        [SerializeField]
        private float updateInterval = 0.1f;

        /// <summary>
        /// Needle angle in degrees at maximum motor speed.
        /// </summary>
        [SerializeField]
        private float maxAngle = 280;

        [Header("Distance Counter")]
        [SerializeField]
        private float speedDivision = 1000f;

        /// <summary>
        /// Drum values, index 0 for ones up to index 3 for thousands; fractional parts let a drum
        /// turn partly toward its next digit.
        /// </summary>
        private float[] pos = new float[4];
        private float distance;
        /// <summary>
        /// Distance carried over from earlier play, with the current ride distance added on top.
        /// </summary>
        private float startDistance;
        private YieldInstruction intervalYield;

        void OnEnable()
        {
            startDistance = PlayerPrefs.GetFloat(DATA_VEHICLE_DISTANCE, 0);

            API.SaveManager.AddOnLoadSaveGameListener(OnSaving);
            intervalYield = new WaitForSeconds(updateInterval);

            StartCoroutine(UpdateTacho());
            StartCoroutine(UpdateSpeedometer());
        }

        void OnDisable()
        {
            if (API.SaveManager != null)
            {
                API.SaveManager.RemoveOnLoadSaveGameListener(OnSaving);
            }

            StopAllCoroutines();
        }

        private void OnSaving(SaveManager.EventType type)
        {
            if (type == SaveManager.EventType.BeforeSaving)
            {
                PlayerPrefs.SetFloat(DATA_VEHICLE_DISTANCE, GetDistance());
            }
        }

        public float GetDistance()
        {
            return distance;
        }

        public void SetDistance(float newDistance)
        {
            // Shifts startDistance by the difference, so the next UpdateTacho pass, which
            // recomputes distance from startDistance, lands on newDistance. Example: distance 120,
            // newDistance 200: startDistance grows by 80.
            startDistance += newDistance - distance;
            distance = newDistance;
        }

        private float GetTachoRotation(float number)
        {
            // Each unit turns a drum 36 degrees, so ten units make a full turn.
            return 36f * number;
        }

        private IEnumerator UpdateSpeedometer()
        {
            while (enabled)
            {
                if (API.Vehicle != null)
                {
                    if (API.Vehicle.IsReady())
                    {
                        // At speed 1 or below the needle stays where it was.
                        if (API.Vehicle.modules.motor.GetSpeed() > 1f)
                        {
                            // At half of max speed with maxAngle 280 the needle turns 140 degrees;
                            // it is applied as a negative z rotation.
                            float value = Converter.Remap(API.Vehicle.modules.motor.GetSpeed(), 0f, API.Vehicle.modules.motor.GetMaxSpeed(), 0f, maxAngle, true);
                            speedometer.localRotation = Quaternion.Euler(0f, 0f, -value);

                            // Compared against the upgrade's max speed, not the motor's current
                            // one.
                            if (API.Vehicle.modules.motor.GetSpeed() >= API.Vehicle.modules.motorUpgrade.GetSettings().maxSpeed * 0.8f)
                            {
                                API.AchievementManager.FullThrottle();
                            }
                        }
                    }
                }
                yield return intervalYield;
            }
            yield return null;
        }

        private IEnumerator UpdateTacho()
        {
            while (enabled)
            {
                if (API.Vehicle != null)
                {
                    if (API.Vehicle.IsReady())
                    {
                        // Example: ride distance 50000 with speedDivision 1000 adds 200 to
                        // startDistance.
                        distance = startDistance + API.Vehicle.GetFront().GetRideDistance() / speedDivision * 4f;

                        // For distance 1234.5, pos[3] is 1.2345, pos[2] 2.345, pos[1] 3.45 and
                        // pos[0] 4.5, so the drums turn 44.4, 84.4, 124.2 and 162 degrees.
                        pos[3] = distance / 1000f;
                        pos[2] = distance % 1000f / 100f;
                        pos[1] = distance % 100f / 10f;
                        pos[0] = distance % 10f;

                        position1.localRotation = Quaternion.Euler(GetTachoRotation(pos[0]), 0f, 0f);
                        position2.localRotation = Quaternion.Euler(GetTachoRotation(pos[1]), 0f, 0f);
                        position3.localRotation = Quaternion.Euler(GetTachoRotation(pos[2]), 0f, 0f);
                        position4.localRotation = Quaternion.Euler(GetTachoRotation(pos[3]), 0f, 0f);

                        // Checked on every pass, but the achievement call is skipped once it is
                        // unlocked.
                        if (distance >= 9001f)
                        {
                            if (!API.AchievementManager.IsOver9kUnlocked())
                            {
                                API.AchievementManager.Over9k();
                            }
                        }
                    }
                }
                yield return Waiter.waitForFixedUpdate;
            }
        }
    }
}
