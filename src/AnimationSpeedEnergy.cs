/*
 * Speed source that starts its animation's loop when activated. While the vehicle exists and is
 * ready it scales the base speed by the motor energy value, e.g. base 2 at energy 0.5 gives 1.
 */
using UnityEngine;



namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationSpeedEnergy : AnimationSpeedSource
    {
        protected override void OnActivate()
        {
            baseAnimation.Loop();
        }


        protected override void OnDeactivate()
        {
        }


        public override float GetSpeed(float baseSpeed)
        {
            if (API.Vehicle != null && API.Vehicle.IsReady())
                return baseSpeed * API.Vehicle.modules.motor.GetEnergy().GetValue();
            else return baseSpeed;
        }
    }
}
