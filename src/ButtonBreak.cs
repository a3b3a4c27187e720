/*
 * Turns a character's push at the lever into braking on or off for the vehicle's motor, and slides
 * the lever transform between its rest and end positions to show it. EnterAction and ExitAction
 * pick or drop the pushing Character. FixedUpdate turns a fresh push into Engage or Release, and
 * also follows brakes released by other code. tempForce overrides the torque until the next
 * release, and isLocked ignores pushes for good after SetEndState.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The brake lever: each push against it (holding the direction) engages or releases the motor's brakes.
    /// </summary>
    public sealed class ButtonBreak : ButtonPush
    {
        [Header("Settings Break Button")]
        [Tooltip("brake torque put on the wheels")]
        [SerializeField] private float breakForce = 5000f;
        [SerializeField] private Transform trigger;
        [SerializeField] private Vector3 triggerEndPos;

        private Vector3 triggerStartPos;
        private Character pusher;
        private float tempForce;
        private bool isOn;
        private bool isLocked;
        /// <summary>
        /// Press state of the previous physics step, so a held push toggles once and not every
        /// step.
        /// </summary>
        private bool wasPressing;
        private Coroutine leverRoutine;

        private void Start()
        {
            if (trigger != null)
            {
                triggerStartPos = trigger.localPosition;
            }
        }

        private void FixedUpdate()
        {
            // The brakes were released elsewhere (e.g. VehicleControl.ReleaseBreak): the lever goes back
            if (isOn && !API.Vehicle.modules.motor.IsOnBrakes())
            {
                isOn = false;
                tempForce = 0f;
                MoveLever(triggerStartPos, outTime, easeOutCurve);
            }

            // Any false part, whether the button is inactive, there is no pusher, or the
            // horizontal input points the other way, reads as not pressing.
            bool pressing = isActive && pusher != null && CheckPressureDirection(InputHandler.GetControls().Horizontal.Value);

            // Only the step where pressing turns true acts, and a locked lever ignores it.
            if (pressing && !wasPressing && !isLocked)
            {
                if (isOn)
                {
                    Release();
                }
                else
                {
                    Engage();
                }
            }

            wasPressing = pressing;
        }

        #region Core

        private void Engage()
        {
            isOn = true;
            API.Vehicle.modules.motor.Break(GetForce());
            MoveLever(triggerEndPos, inTime, easeInCurve);
        }

        private void Release()
        {
            isOn = false;
            tempForce = 0f;
            API.Vehicle.modules.motor.ReleaseBreak();
            MoveLever(triggerStartPos, outTime, easeOutCurve);
        }

        private void MoveLever(Vector3 target, float time, AnimationCurve curve)
        {
            if (trigger == null)
            {
                return;
            }

            // Stopping the running move keeps two lerps from writing the lever at once. Starting
            // from the current position lets a reversal mid-move continue without a jump.
            if (leverRoutine != null)
            {
                StopCoroutine(leverRoutine);
            }

            Vector3 start = trigger.localPosition;
            // Waiter calls this each physics step with progress 0..1 and ends with exactly 1, so
            // the lever finishes at Lerp(start, target, curve.Evaluate(1)).
            leverRoutine = Waiter.WaitForFixedUpdate(this, time, t => trigger.localPosition = Vector3.Lerp(start, target, curve.Evaluate(t)));
        }

        #endregion

        #region Button Implementation

        public override void EnterAction()
        {
            if (checkColliders)
            {
                pusher = activeObject.GetComponent<Character>();
            }

            // This check runs after the collider check, so when both checks are on, the trigger's
            // rigidbody decides the pusher.
            if (checkTriggers && lastCollider != null && lastCollider.attachedRigidbody != null)
            {
                pusher = lastCollider.attachedRigidbody.GetComponent<Character>();
            }

            if (pusher != null)
            {
                SetActive(true);
            }
        }

        public override void ExitAction()
        {
            SetActive(false);
            pusher = null;
        }

        public override void StayAction()
        {
        }

        #endregion

        #region API Calls

        /// <summary>
        /// Brake torque of the lever (the temporary one while it is set).
        /// </summary>
        public float GetForce()
        {
            // Any positive temporary torque wins: tempForce 2000 gives 2000, and tempForce 0 gives
            // breakForce (5000 by default).
            return tempForce > 0f ? tempForce : breakForce;
        }

        /// <summary>
        /// Sets a brake torque that holds until the lever is released.
        /// </summary>
        public void SetTempForce(float force)
        {
            tempForce = force;

            // When the lever is off, the new torque takes effect at the next Engage.
            if (isOn)
            {
                API.Vehicle.modules.motor.Break(GetForce());
            }
        }

        /// <summary>
        /// Releases the brakes if the lever holds them.
        /// </summary>
        public void ReleaseCheck()
        {
            if (isOn)
            {
                Release();
            }
        }

        /// <summary>
        /// Locks the lever in its end position for good; it no longer brakes.
        /// </summary>
        public void SetEndState()
        {
            isLocked = true;
            // With isOn false, FixedUpdate no longer sends the lever back when the motor's brakes
            // are released, so it stays at triggerEndPos.
            isOn = false;
            tempForce = 0f;
            MoveLever(triggerEndPos, inTime, easeInCurve);
        }

        #endregion
    }
}
