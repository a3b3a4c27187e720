/*
 * Holds the motor's energy as a serialized level clamped to 0..100 and reports changes through two
 * private delegate lists. Every change goes through SetValue, so increases and reductions are both
 * clamped. ReduceValue notifies reduce listeners at once, while the empty/refilled transition is
 * only reported when the owner calls CheckEvents.
 */
using System;
using UnityEngine;
using Alvitec.Toolset;
using Alvitec;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class VehicleMotorEnergy
    {
        public delegate void OnNoEnergy(bool state);
        public delegate void OnReduceEnergy(float amount);
        private OnNoEnergy onNoEnergy;
        private OnReduceEnergy onReduceEnergy;

        [Tooltip("energy thank of vehcle")]
        [SerializeField]
        [Range(0,100)]
        private float value = 100;
        private bool noEnergyFlag = false;

        public float GetValue()
        {
            return value;
        }

        public void SetValue(float newValue)
        {
            value = Mathf.Clamp(newValue, 0, 100);
        }

        public void IncreaseValue(float amount)
        {
            SetValue(GetValue() + amount);
        }

        public void ReduceValue(float amount)
        {
            SetValue(GetValue() - amount);

            // Listeners hear about a reduction only while energy remains. The reduction that hits
            // 0 (e.g. 3 left, reduce by 5) is not reported here and is left to CheckEvents.
            if(GetValue() > 0 && onReduceEnergy != null)
            {
                onReduceEnergy(amount);
            }
        }

        /// <summary>
        /// Edge-triggered via noEnergyFlag: onNoEnergy(true) fires once when the level reaches 0,
        /// and onNoEnergy(false) fires once when it rises above 0 again, however often this is
        /// polled.
        /// </summary>
        public void CheckEvents()
        {
            if(GetValue() <= 0 && noEnergyFlag == false)
            {
                if(onNoEnergy != null)
                {
                    onNoEnergy(true);
                }

                noEnergyFlag = true;
            }

            if(GetValue() > 0 && noEnergyFlag == true)
            {
                if(onNoEnergy != null)
                {
                    onNoEnergy(false);
                }

                noEnergyFlag = false;
            }
        }

        public void AddOnNoEnergyListener(OnNoEnergy listener)
        {
            onNoEnergy += listener;
        }

        public void RemoveOnNoEnergyListener(OnNoEnergy listener)
        {
            onNoEnergy -= listener;
        }

        public void AddOnReduceEnergyListener(OnReduceEnergy listener)
        {
            onReduceEnergy += listener;
        }

        public void RemoveOnReduceEnergyListener(OnReduceEnergy listener)
        {
            onReduceEnergy -= listener;
        }
    }
}
