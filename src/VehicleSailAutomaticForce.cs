/*
 * Keeps the sail moving without player input. StartAutomation snapshots the button's cached push
 * force, raised to at least minSpeed. On each fixed step while started and the vehicle is ready,
 * it optionally releases the brakes and calls Move with that fixed force. StopAutomation ends it,
 * and the force is not refreshed until the next start.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleSailAutomaticForce : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private float minSpeed = 0.3f;
        [SerializeField]
        private bool releaseBrakes = true;

        private bool started;
        private float force;

        public void StartAutomation()
        {
            force = API.Vehicle.modules.sail.GetButtonForce();
            if(force < minSpeed)
            {
                force = minSpeed;
            }

            started = true;
        }
        public void StopAutomation()
        {
            started = false;
        }

        private void FixedUpdate()
        {

            if (started)
            {
                if (API.Vehicle != null && API.Vehicle.IsReady())
                {
                    if (releaseBrakes)
                    {
                        if (API.Vehicle.modules.motor.IsOnBrakes())
                        {
                            API.Vehicle.modules.motor.ReleaseBreak();
                        }
                    }

                    API.Vehicle.modules.sail.Move(force);
                }
            }
        }

    }
}
