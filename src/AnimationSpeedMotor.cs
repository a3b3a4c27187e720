/*
 * Speed source that drives its animation from the motor button. The first motor force event
 * triggers the full phase chain and a stop event eases out. While the vehicle is ready the speed
 * is the base plus push force times multiplier, or 0 once energy is gone.
 */
using UnityEngine;



namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationSpeedMotor : AnimationSpeedSource
    {
        public float multiplier = 1;


        /// <summary>
        /// Stops repeated motor force events from restarting the chain; it is reset on each stop.
        /// </summary>
        bool started = false;



        protected override void OnActivate()
        {
            API.Vehicle.modules.motor.GetButtonEngine().AddOnMotorForceListener(OnMotorForce);
            API.Vehicle.modules.motor.GetButtonEngine().AddOnMotorForceStopListener(OnMotorForceStop);
        }


        protected override void OnDeactivate()
        {
            if (API.Vehicle == null)
                return;

            API.Vehicle.modules.motor.GetButtonEngine().RemoveOnMotorForceListener(OnMotorForce);
            API.Vehicle.modules.motor.GetButtonEngine().RemoveOnMotorForceStopListener(OnMotorForceStop);
        }


        /// <summary>
        /// Example: base 1, push force 3 and multiplier 0.5 give 2.5.
        /// </summary>
        public override float GetSpeed(float baseSpeed)
        {
            if (API.Vehicle.IsReady())
            {
                if (API.Vehicle.modules.motor.GetEnergy().GetValue() > 0)
                    return baseSpeed + API.Vehicle.modules.motor.GetButtonEngine().GetPushForce() * multiplier;
                else
                    return 0;
            }
            else
                return baseSpeed;
        }


        void OnMotorForce()
        {
            if (!started)
            {
                started = true;

                baseAnimation.Trigger();
            }
        }


        void OnMotorForceStop()
        {
            started = false;

            baseAnimation.EaseOut();
        }
    }
}
