/*
 * Drives the rear vehicle body: every physics step it caps the body's upward speed, and a one-time
 * break-apart sequence separates it from the front body. BreakApart starts the IBreakApart
 * coroutine, which spaces its steps over fixed updates and timed waits. That coroutine destroys
 * both springs, marks motor, sail, oven, collector, repair station, hydrant and leash modules
 * defect or damaged, and pushes the front body forward. It slows this body through
 * StopBackPartAfterBreak and finally makes it kinematic and may run a manual sail push. Start must
 * run before RelaxSprings(false), because it records the distance that call restores.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class VehiclePartBack : VehiclePart
    {
        [Header("Spring Settings")]
        [SerializeField]
        private SpringJoint upperSpring;
        [SerializeField]
        private SpringJoint lowerSpring;
        [SerializeField]
        private float relaxedSpringForce;
        [SerializeField]
        private float relaxedSpringDamper;
        [SerializeField]
        private float relaxedMaxDistance;
        [Header("Events")]
        [SerializeField]
        private UnityEvent onBreakApart = null;
        [SerializeField]
        private UnityEvent onBreakApartWindPush = null;
        [Header("Additional Settings")]
        [SerializeField]
        private float yMaxUpVelocity = 5.0f;

        private float springMaxDistanceStart;
        private bool brokeApart;
        private Vector3 _velocity;

        /// <summary>
        /// Only the upper spring's distance is recorded; RelaxSprings(false) restores both springs
        /// to this one value.
        /// </summary>
        private void Start()
        {
            springMaxDistanceStart = upperSpring.maxDistance;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only vertical speed is limited, between -100 and yMaxUpVelocity; with the default 5,
            // a y velocity of 8 becomes 5 while x and z stay unchanged.
            _velocity = rigidbody.velocity;
            _velocity.y = Mathf.Clamp(_velocity.y, -100.0f, yMaxUpVelocity);
            rigidbody.velocity = _velocity;
        }

        public bool BrokeApart()
        {
            return brokeApart;
        }

        public void BreakApart()
        {
            // StartCoroutine runs IBreakApart synchronously up to its first yield, so brokeApart
            // is already true when this returns and a second call cannot start a second sequence.
            if (!BrokeApart())
            {
                StartCoroutine(IBreakApart());
            }
        }

        public IEnumerator IBreakApart()
        {
            brokeApart = true;
            // The OR keeps whatever constraints were already set and only adds the X-rotation
            // freeze.
            rigidbody.constraints |= RigidbodyConstraints.FreezeRotationX;
            manualLockPos = false;

            API.Vehicle.modules.motor.Move(0.000001f);
            yield return Waiter.waitForFixedUpdate;

            // Destroy takes effect at the end of the current frame, so the following fixed-update
            // wait ensures the joints are gone before the break wheel is activated.
            Destroy(upperSpring);
            Destroy(lowerSpring);

            yield return Waiter.waitForFixedUpdate;
            API.Vehicle.modules.motor.GetWheels().ActivateBackBreakWheel();

            API.Vehicle.modules.motor.GetHealth().SetDefect();
            API.Vehicle.modules.motor.GetFire().StopFire();

            API.Vehicle.modules.sail.GetHealth().SetDamaged();
            API.Vehicle.modules.sail.GetFire().StopFire();

            yield return Waiter.waitForFixedUpdate;

            API.Vehicle.modules.oven.GetHealth().SetDefect();
            API.Vehicle.modules.oven.SetBrokenAtEnd();
            API.Vehicle.modules.itemCollector.GetHealth().SetDefect();
            API.Vehicle.modules.itemCollector.SetBrokenAtEnd();
            API.Vehicle.modules.repairStation.GetHealth().SetDefect();
            API.Vehicle.modules.hydrant.GetHealth().SetDefect();
            API.Vehicle.modules.leashBack.GetHealth().SetDefect();
            API.Vehicle.modules.motor.GetButtonBreak().SetEndState();

            yield return Waiter.waitForFixedUpdate;

            // Brakes are released here so the front body can roll under the impulse applied below.
            if (API.Vehicle.modules.motor.IsOnBrakes())
            {
                API.Vehicle.modules.motor.ReleaseBreak();
            }

            // Runs alongside this coroutine rather than being awaited, so the rear body's slowdown
            // overlaps the push and brake steps that follow.
            StartCoroutine(StopBackPartAfterBreak());

            float forceSpeed = 20.0f;
            // VelocityChange adds 20 units per second along +x to the front body at once,
            // regardless of its mass.
            API.Vehicle.GetFront().rigidbody.AddForce(Vector3.right * forceSpeed, ForceMode.VelocityChange);

            onBreakApart.Invoke();

            yield return Waiter.waitFor1Second;

            // The brake is applied one second after the push and held for two 3-second waits,
            // about six seconds in total, before it is released.
            API.Vehicle.modules.motor.Break(100000.0f);

            yield return Waiter.waitFor3Second;
            yield return Waiter.waitFor3Second;

            API.Vehicle.modules.motor.ReleaseBreak();

            // After this 26-second wait the rear body is made kinematic, which removes it from the
            // physics simulation.
            yield return new WaitForSeconds(26.0f);

            rigidbody.isKinematic = true;
            StartCoroutine(ManuelWindPushForce());
        }

        /// <summary>
        /// Ramps only the x velocity linearly from its value at start toward zero and leaves y and
        /// z to physics. After a fixed-update wait Time.deltaTime equals the fixed step, so t gains
        /// step/3 per iteration; with a 0.02 step that is 150 iterations, about three seconds.
        /// </summary>
        private IEnumerator StopBackPartAfterBreak()
        {
            float startXVelocity = rigidbody.velocity.x;
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / 3.0f)
            {
                Vector3 velocity = rigidbody.velocity;
                velocity.x = Mathf.Lerp(startXVelocity, 0.0f, t);
                rigidbody.velocity = velocity;
                yield return Waiter.waitForFixedUpdate;
            }
        }

        /// <summary>
        /// Acts only when the sail is open and its button reports no push force. It then ramps the
        /// manual push force from 0 to 1 over about two seconds, holds it for two seconds and ramps
        /// it back over about one second.
        /// </summary>
        private IEnumerator ManuelWindPushForce()
        {
            if (API.Vehicle.modules.sail.IsOpen() && API.Vehicle.modules.sail.GetButton().GetPushForce(false) <= 0.0f)
            {
                onBreakApartWindPush.Invoke();

                for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / 2.0f)
                {
                    API.Vehicle.modules.sail.GetButton().SetManualPushForce(Mathf.Lerp(0.0f, 1.0f, t));
                    yield return Waiter.waitForFixedUpdate;
                }

                yield return Waiter.waitFor2Second;

                for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / 1.0f)
                {
                    API.Vehicle.modules.sail.GetButton().SetManualPushForce(Mathf.Lerp(1.0f, 0.0f, t));
                    yield return Waiter.waitForFixedUpdate;
                }

                // Each loop stops before t reaches 1, so the last value it writes is slightly
                // above zero; this call sets the force to exactly zero.
                API.Vehicle.modules.sail.GetButton().SetManualPushForce(0.0f);
            }
        }

        /// <summary>
        /// True sets both springs to relaxedMaxDistance; false restores the distance that Start
        /// recorded.
        /// </summary>
        public void RelaxSprings(bool state)
        {
            if (state)
            {
                upperSpring.maxDistance = relaxedMaxDistance;
                lowerSpring.maxDistance = relaxedMaxDistance;
            }
            else
            {
                upperSpring.maxDistance = springMaxDistanceStart;
                lowerSpring.maxDistance = springMaxDistanceStart;
            }
        }
    }
}
