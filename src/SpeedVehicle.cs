/*
 * Dynamic float that passes on the vehicle motor's current speed, unscaled.
 */
using UnityEngine;

using Alvitec.AnimationSystem;



namespace Alvitec.FarLoneSails
{
    public class SpeedVehicle : DynamicFloat
    {
        [SerializeField]
        Vehicle vehicle;



        public override float GetValue()
        {
            return vehicle.modules.motor.GetSpeed();
        }
    }
}
