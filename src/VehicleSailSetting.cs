/*
 * Tuning shared by the sail. The two Vector4 mappings set cloth damping and random z acceleration
 * from the wind, the multipliers scale sail force, and the rotation and timing values shape
 * opening and closing. The two damage values are what IDamageClose removes. Move applies
 * damagedSpeedMultiplier in the Damaged health state.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class VehicleSailSetting
    {
        public Vector4 dampingMapping;
        public Vector4 zRandomForceMapping;

        [TooltipAttribute("this is the sepcific multiplier to control how fast the sail can get compared to the motor")]
        public float speedMultiplier = 2.3f;
        [TooltipAttribute("if the sail is open but not pushed and there is wind, the speed will be multiplied with this value")]
        [FormerlySerializedAs("idleStateMultiplier")]
        public float backwindMultiplier = 0.5f;
        [TooltipAttribute("if the sail is in critical health the speed will be multiplied with this value")]
        public float damagedSpeedMultiplier = 1;

        public Vector3 baseRotation = new Vector3(0f, 17f, 0f);
        public float timeToBaseRotation = 1f;
        public float timeToOpenSail = 1.5f;
        public float maxSailAngle = 65f;
        public float sailStrechMultiplier = 300f;

        public float sailHitDamage = 20;
        public float sailHitDamageLow = 5;
    }
}
