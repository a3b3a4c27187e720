/*
 * Dynamic float giving the motor button's push force times multiplier while the motor has energy
 * above 0, and 0 otherwise.
 */
using UnityEngine;

using Alvitec.AnimationSystem;



namespace Alvitec.FarLoneSails
{
    public class MotorForce : DynamicFloat
    {
        [SerializeField]
        Vehicle vehicle;
        [SerializeField]
        float multiplier = 1;



        public override float GetValue()
        {
            if (vehicle.modules.motor.GetEnergy().GetValue() > 0)
                return vehicle.modules.motor.GetButtonEngine().GetPushForce() * multiplier;
            else
                return 0f;
        }
    }
}
