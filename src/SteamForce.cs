/*
 * Dynamic float giving the motor's steam value scaled by multiplier, e.g. steam 0.4 with
 * multiplier 5 gives 2.
 */
using UnityEngine;

using Alvitec.AnimationSystem;



namespace Alvitec.FarLoneSails
{
    public class SteamForce : DynamicFloat
    {
        [SerializeField]
        Vehicle vehicle;
        [SerializeField]
        float multiplier = 1;



        public override float GetValue()
        {
            return vehicle.modules.motor.GetSteam().GetValue() * multiplier;
        }
    }
}
