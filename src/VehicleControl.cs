/*
 * Component whose public methods each forward one action, taking at most one simple argument, to
 * the vehicle reached through API.Vehicle. The actions cover brakes, front leash rope settings,
 * sail blocking, cover, wheel upgrades, lights and break-apart events. On Start it also points its
 * animation components at the vehicle's front part, back part and pivot. Every method reads
 * API.Vehicle at call time, so the vehicle must exist when a method is called.
 */
using Alvitec.AnimationSystem;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [AddComponentMenu("FarLoneSails/Control/Vehicle Control")]
    public sealed class VehicleControl : MonoBehaviour
    {
        [SerializeField] private AnimationBase[] fillTargetFront;
        [SerializeField] private AnimationBase[] fillTargetBack;

        [SerializeField] private AnimationRotateAround[] fillPivot;

        private void Start()
        {
            // Null entries in the arrays are skipped, but the arrays themselves must be assigned.
            for (int i = 0; i < fillTargetFront.Length; i++)
            {
                if (fillTargetFront[i] != null)
                {
                    fillTargetFront[i].SetTarget(API.Vehicle.GetFront().transform);
                }
            }

            for (int i = 0; i < fillTargetBack.Length; i++)
            {
                if (fillTargetBack[i] != null)
                {
                    fillTargetBack[i].SetTarget(API.Vehicle.GetBack().transform);
                }
            }

            for (int i = 0; i < fillPivot.Length; i++)
            {
                if (fillPivot[i] != null)
                {
                    fillPivot[i].SetPoint(API.Vehicle.GetPivot());
                }
            }
        }

        /// <summary>
        /// Forwards to the front leash; the Reset method below is the paired call.
        /// </summary>
        public void SetLeashFrontMaxDistanceStart(float distance)
        {
            API.Vehicle.modules.leashFront.SetRopeMaxDistanceStart(distance);
        }

        public void ResetLeashFrontMaxDistanceStart()
        {
            API.Vehicle.modules.leashFront.ResetRopeMaxDistanceStart();
        }

        public void SetLeashFrontLength(float lenght)
        {
            API.Vehicle.modules.leashFront.SetRopeLength(lenght);
        }

        public void ResetLeashFrontLength()
        {
            API.Vehicle.modules.leashFront.ResetRopeLength();
        }

        public void BlockSail(bool state)
        {
            API.Vehicle.modules.sail.BlockSail(state);
        }

        public void Break()
        {
            API.Vehicle.modules.motor.Break();
        }

        public void Break(float force)
        {
            API.Vehicle.modules.motor.Break(force);
        }

        public void ReleaseBreak()
        {
            API.Vehicle.modules.motor.ReleaseBreak();
        }

        public void SetBreakTempForce(float force)
        {
            API.Vehicle.modules.motor.GetButtonBreak().SetTempForce(force);
        }

        public void ReleaseBreakButton()
        {
            API.Vehicle.modules.motor.GetButtonBreak().ReleaseCheck();
        }

        /// <summary>
        /// Makes the same call as ResetMotorButton further down.
        /// </summary>
        public void ResetEngineButton()
        {
            API.Vehicle.modules.motor.GetButtonEngine().Reset();
        }

        public void FreezePhysics(bool state)
        {
            API.Vehicle.GetFront().FreezePhysics(state);
            API.Vehicle.GetBack().FreezePhysics(state);
        }

        public void HideWheels(bool state)
        {
            API.Vehicle.modules.motorUpgrade.HideWheels(state);
        }

        public void ShowWheelUpgrade()
        {
            API.Vehicle.modules.motorUpgrade.ShowWheelUpgrade();
        }

        /// <summary>
        /// The push source is this control's own game object, and the force goes through
        /// OutOfIdlePush's scaling.
        /// </summary>
        public void PushOutOfIdle(float force)
        {
            API.Vehicle.OutOfIdlePush(force, gameObject);
        }

        /// <summary>
        /// Writes the motor setting field directly, with no range check here.
        /// </summary>
        public void SetVehicleDamgeMaxSpeed(float speed)
        {
            API.Vehicle.modules.motor.GetSetting().damagedMaxSpeed = speed;
        }

        public void BreakVehicleApart()
        {
            API.Vehicle.GetBack().BreakApart();
        }

        public void BreakVehicleDown()
        {
            API.Vehicle.GetFront().BreakDown();
        }

        public void StopFallingOver()
        {
            API.Vehicle.modules.motor.GetWheels().StopFallingOver();
        }

        public void DamageFrontWheels()
        {
            API.Vehicle.modules.motor.GetWheels().DamageFrontWheels();
        }

        /// <summary>
        /// The same colour change id goes to all three wheels' particle systems.
        /// </summary>
        public void TriggerWheelParticleColorChange(int changeId)
        {
            API.Vehicle.modules.motor.GetWheels().GetFrontLeft().GetParticleSystem().ChangeParticleColors(changeId);
            API.Vehicle.modules.motor.GetWheels().GetFrontRight().GetParticleSystem().ChangeParticleColors(changeId);
            API.Vehicle.modules.motor.GetWheels().GetBack().GetParticleSystem().ChangeParticleColors(changeId);
        }

        public void ResetMotorButton()
        {
            API.Vehicle.modules.motor.GetButtonEngine().Reset();
        }

        public void SetInsideLights(bool state)
        {
            API.Vehicle.modules.frontLight.SetInsideLights(state);
        }

        public void SetFrontCover(bool state)
        {
            API.Vehicle.SetFrontCover(state);
        }

        public void TriggerEndEvents()
        {
            API.Vehicle.GetFront().TriggerEndEvents();
        }
    }
}
