/*
 * Decides per call whether sail damage applies, and only when the current wind is at or below
 * windSpeed. A multiplier inside damageValueButton drains damageFactor per second of fixed step. A
 * multiplier at or above a positive brokenValueButton removes 100 health. Returns whether any
 * damage was done.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails {
    [System.Serializable]
    public sealed class VehicleSailDamage {
        [RangeAttribute(-10f, 10f)]
        public float windSpeed = 5;

        [Toolset.MinMaxInput]
        public Vector2 damageValueButton;
        public float damageFactor = 1;
        [RangeAttribute(0f, 1f)]
        public float brokenValueButton;

        private bool madeDamage;

        public bool ApplyDamage(VehicleModuleHealth health, float multiplier) {
            if (API.WeatherSystem.GetWindSpeed() <= windSpeed) {

                this.madeDamage = false;

                if (multiplier >= damageValueButton.x && multiplier <= damageValueButton.y) {
                    health.ReduceValue(damageFactor * Time.fixedDeltaTime, true);
                    this.madeDamage = true;
                }

                if (brokenValueButton > 0 && multiplier >= brokenValueButton) {
                    health.ReduceValue(100, true);
                    this.madeDamage = true;
                }

                return this.madeDamage;
            }
            return false;
        }
    }
}
