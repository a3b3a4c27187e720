/*
 * Controls the front vehicle body. It adds up forward distance every physics step, moves the
 * vehicle and the character to a reset pose on request, runs the front-wheel break-down sequence,
 * and animates a wind flag cloth. Start records the front's local position minus the back's, which
 * IResetVehicle uses to place the back body relative to the front, and starts the flag loop.
 * IResetVehicle makes the bodies kinematic, unhooks the back springs, moves and straightens the
 * bodies across two fixed steps, then restores springs and physics; while it runs, resetRoutine
 * blocks a second reset. The reset position is based on the lastPos that CalcDistance last
 * recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;
using Alvitec.FarLoneSails.SaveGame;

namespace Alvitec.FarLoneSails
{
    public sealed class VehiclePartFront : VehiclePart
    {
        [Header("Break-Down Settings")]
        [SerializeField]
        private BreakDownSettings breakDownSettings;
        [Header("Reset Settings")]
        [SerializeField]
        private Vector3 resetPosition;
        [SerializeField]
        private Vector3 resetPositionCharacter;
        [Header("References Specific")]
        [SerializeField]
        private Rigidbody backPart;
        [SerializeField]
        private Cloth windFlagCloth;
        [SerializeField]
        private UnityEvent onEnd = null;
        [SerializeField]
        private Vector4 windFlagForceExtern = new Vector4(-10.0f, 10.0f, -100.0f, 100.0f);
        [SerializeField]
        private Vector4 windFlagForceRandom = new Vector4(-10.0f, 10.0f, -50.0f, 50.0f);
        [SerializeField]
        private float windFlagUpdateInterval = 0.2f;
        [SerializeField]
        private float windMultiplyer = 3.0f;

        private float rideDistance;
        private Vector3 lastPos;
        private bool lastPosSet;
        private Vector3 startPosDiffBackPart;

        private Coroutine resetRoutine;

        [System.Serializable]
        public class BreakDownSettings
        {
            public CameraShakeSettings shake;
            //wheel break down
            public Vector3 centerRight = new Vector3(0.0f, 5.5f, 0.0f);
            public Vector3 centerLeft = new Vector3(0.0f, -2.7f, 0.0f);
            public float time = 0.1f;
            public float breakForce = 200000.0f;
            public UnityEvent onBreakDown = null;
        }

        public void Start()
        {
            startPosDiffBackPart = rigidbody.transform.localPosition - backPart.transform.localPosition;
            StartCoroutine(UpdateWindFlagInterval());
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            CalcDistance();
        }

        /// <summary>
        /// While a save is loading nothing is counted and lastPos is not updated, so positions set
        /// by the load do not count as ridden distance.
        /// </summary>
        private void CalcDistance()
        {
            if (API.SaveManager != null && API.SaveManager.GetState() == SaveManager.State.Loading)
            {
                return;
            }

            // The first call only records a position. Later calls add only forward x movement.
            if (lastPosSet)
            {
                // For example, moving from x 10 to 10.4 adds 0.4. Moving back to 10.1 adds nothing
                // but still updates lastPos, so rolling forward to 10.4 again adds another 0.3.
                if (lastPos.x < rigidbody.position.x)
                {
                    rideDistance += (rigidbody.position.x - lastPos.x);
                }
            }

            lastPos = rigidbody.position;
            lastPosSet = true;
        }

        public float GetRideDistance()
        {
            return rideDistance;
        }

        /// <summary>
        /// resetRoutine stays set while a reset runs and is cleared at the coroutine's end, so
        /// later calls can start a new reset.
        /// </summary>
        public void ResetVehicle()
        {
            if (resetRoutine == null)
            {
                resetRoutine = StartCoroutine(IResetVehicle());
            }
        }

        private IEnumerator IResetVehicle()
        {
            Character character = GameObject.FindObjectOfType<Character>();
            Rigidbody characterRigidbody = character.GetComponent<Rigidbody>();
            character.enabled = false;
            // The character is unparented so that moving the vehicle does not carry it along; its
            // own position is set separately below.
            character.transform.SetParent(null);

            API.Vehicle.modules.motor.GetButtonEngine().Reset();
            if (API.Vehicle.modules.sail.IsActive())
            {
                API.Vehicle.modules.sail.CloseSail();
            }


            rigidbody.isKinematic = true;
            backPart.isKinematic = true;
            characterRigidbody.isKinematic = true;

            rigidbody.velocity = Vector3.zero;
            backPart.velocity = Vector3.zero;
            characterRigidbody.velocity = Vector3.zero;

            // By this point the front body is already kinematic, so only child bodies that were
            // dynamic are collected, and only those are made dynamic again afterward.
            List<Rigidbody> subRigidbodies = new List<Rigidbody>();
            foreach (Rigidbody rb in rigidbody.GetComponentsInChildren<Rigidbody>())
            {
                if (!rb.isKinematic)
                {
                    rb.isKinematic = true;
                    rb.velocity = Vector3.zero;
                    subRigidbodies.Add(rb);
                }
            }

            // The back springs are disconnected so that the joints do not pull against the bodies
            // while they are teleported; they are reconnected after one more fixed step.
            SpringJoint[] backSprings = backPart.GetComponentsInChildren<SpringJoint>();
            foreach (SpringJoint s in backSprings)
            {
                s.connectedBody = null;
            }

            yield return Waiter.waitForFixedUpdate;

            // For example, lastPos (100,2,0) with resetPosition (0,5,0) gives (100,7,0); the back
            // body goes to that point minus the offset recorded in Start.
            Vector3 newPos = lastPos + resetPosition;
            Vector3 newPosBackPart = newPos - startPosDiffBackPart;
            DebugDraw.DrawMarker(newPos, 3.0f, Color.red, 5.0f);
            DebugDraw.DrawMarker(newPosBackPart, 3.0f, Color.blue, 5.0f);

            rigidbody.position = newPos;
            backPart.position = newPosBackPart;

            // The character is placed relative to the back body's new position, not the front's.
            characterRigidbody.position = backPart.position + resetPositionCharacter;

            rigidbody.rotation = Quaternion.identity;
            backPart.rotation = Quaternion.identity;
            characterRigidbody.rotation = Quaternion.identity;

            yield return Waiter.waitForFixedUpdate;


            // Springs, child bodies, the main bodies and the character are restored only after the
            // new poses have had a fixed step to apply.
            foreach (SpringJoint s in backSprings)
            {
                s.connectedBody = rigidbody;
            }

            foreach (Rigidbody rb in subRigidbodies)
            {
                rb.isKinematic = false;
            }

            rigidbody.isKinematic = false;
            backPart.isKinematic = false;
            characterRigidbody.isKinematic = false;

            character.enabled = true;

            API.Vehicle.modules.ramp.Close(false);
            API.Vehicle.SetFrontCover(true);
            API.CameraEngine.SetVehiclePivot();

            resetRoutine = null;
        }

        /// <summary>
        /// There is no guard here, so each call starts another break-down sequence.
        /// </summary>
        public void BreakDown()
        {
            StartCoroutine(IBreakDown());
        }

        public void TriggerEndEvents()
        {
            onEnd.Invoke();
        }

        private IEnumerator IBreakDown()
        {
            VehicleWheel left = API.Vehicle.modules.motor.GetWheels().GetFrontLeft();
            VehicleWheel right = API.Vehicle.modules.motor.GetWheels().GetFrontRight();

            // Brakes with breakForce, 200000 by default, and applies the shake and event before
            // the wheel animation begins half a second later.
            API.Vehicle.modules.motor.Break(breakDownSettings.breakForce);
            API.Vehicle.modules.ramp.EndClose();
            API.Vehicle.modules.sail.GetHealth().SetDefect();
            API.Vehicle.modules.sail.ResetButtonForce();

            breakDownSettings.shake.Apply();
            breakDownSettings.onBreakDown.Invoke();

            yield return Waiter.waitForHalfSecond;

            // The right wheel's break-down and the left wheel's re-centering run unawaited. The
            // coroutine waits only for the right wheel's SetCenter, which uses the same duration.
            StartCoroutine(right.SetBreakDown(breakDownSettings.time));
            StartCoroutine(left.SetCenter(breakDownSettings.centerLeft, breakDownSettings.time));
            yield return StartCoroutine(right.SetCenter(breakDownSettings.centerRight, breakDownSettings.time));

            yield return Waiter.waitFor1Second;
            
            // Both bodies are frozen one second after the wheel animation.
            API.Vehicle.GetFront().FreezePhysics(true);
            API.Vehicle.GetBack().FreezePhysics(true);
        }

        /// <summary>
        /// The loop checks enabled only after each interval wait, so if the component is disabled
        /// at that check the loop ends and Start does not restart it.
        /// </summary>
        private IEnumerator UpdateWindFlagInterval()
        {
            YieldInstruction yieldLoop = new WaitForSeconds(windFlagUpdateInterval);
            // The z sign is flipped before each use, so the first update pushes along +z and later
            // updates alternate direction.
            float windZDirection = -1.0f;

            while (enabled)
            {
                if (API.Vehicle.IsReady())
                {
                    float windSpeed;
                    if (API.Vehicle.modules.sail.IsBlocked())
                    {
                        windSpeed = 0.0f;
                    }
                    else
                    {
                        windSpeed = API.WeatherSystem.GetWindSpeed();
                    }

                    float windSpeedX = Converter.Remap(windSpeed, windFlagForceExtern);
                    // For example, multiplier 3, wind 10 and motor speed 5 give 3 × (10 + 5 × 1) =
                    // 45. The x acceleration is then drawn from windSpeedX − 15 to windSpeedX +
                    // 45, so the range reaches three times further above the base value than below
                    // it.
                    float windRandomizer = windMultiplyer * (windSpeed + API.Vehicle.modules.motor.GetSpeed() * (windSpeed / 10.0f));

                    windZDirection *= -1.0f;
                    windFlagCloth.externalAcceleration = Vector3.right * UnityEngine.Random.Range(windSpeedX - windRandomizer / 3.0f, windSpeedX + windRandomizer);
                    // Random acceleration points only along z, scaled by the remapped wind speed,
                    // and its sign alternates every interval.
                    windFlagCloth.randomAcceleration = Vector3.forward * (Converter.Remap(windSpeed, windFlagForceRandom) * windZDirection);
                }

                yield return yieldLoop;
            }
        }
    }
}
