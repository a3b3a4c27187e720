/*
 * A force lever that a Character pushes with horizontal input. Each FixedUpdate, PushInTrigger or
 * PushBackTrigger starts at most one of two coroutines, which move the trigger toward
 * triggerEndPos or back to its start. Their durations are scaled by the distance still to travel,
 * and the pushIn and pushOut handles record which one runs. Passing hookLimit while pushing in
 * hooks the lever, and returning from beyond it waits hookTime first. pushForce follows the
 * trigger position, delegates signal when force starts and stops, and Reset interrupts both
 * movements.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails {
    /// <summary>
    /// Enum for getting a standardized index for our states.
    /// </summary>
    public enum ButtonForceState
    {
        Out = 0,
        Loaded = 1,
        In = 2,
        OnIn = 3,
        OnOut = 4,
        Hooked = 5,
        Length = 6
    }
    
    public sealed class ButtonForce : ButtonPush
    {
        [Header("Settings Force Button")]
        
        [SerializeField] [Range(0f, 1f)] private float hookLimit = .75f;
        [SerializeField] private float hookTime = 2f;
        [SerializeField] private bool hookRetriggerEvent = true;
        [SerializeField] [ShowOnly] private ButtonForceState state;
        [SerializeField] private Transform trigger;
        [SerializeField] private Vector3 triggerEndPos;
        
        [Header("Events")]
        [SerializeField] private UnityEvent onPush;
        [SerializeField] private UnityEvent onPushOut;
        [SerializeField] private UnityEvent onReleased;
        [SerializeField] private UnityEvent onHook;
        [SerializeField] private UnityEvent onUnhook;

        private OnButtonForceStart onForceStart;
        private OnButtonForceStop onForceStop;

        private Vector3 triggerStartPos;
        private Character pusher;
        private float pushForce;
        private float lastPushForce;
        private bool isResetting;
        private Vector3 tmpTriggerPos;
        private float actualPos;
        private bool isHooked;
        private YieldInstruction hookYield;
        private Coroutine pushIn;
        private Coroutine pushOut;

        private void Start() {
            triggerStartPos = trigger.localPosition;
            state = ButtonForceState.Out;
            hookYield = new WaitForSeconds(hookTime);
        }

        private void FixedUpdate() {
            PushInTrigger();
            PushBackTrigger();

            // pushForce is only recomputed while a push coroutine handle is set; once both are
            // cleared, the last value stays until OnTriggerOut zeroes it.
            if (pushIn == null && pushOut == null) {
                return;
            }
            
            var pushForceCalc = CalcPushForce();
            // && binds tighter than ||, so the force always updates while pushing in and only
            // below hookLimit while pushing out; in Hooked, In or Out it is held. For example, a
            // return from 0.9 keeps 0.9 until the trigger falls below 0.75.
            if (state == ButtonForceState.OnIn ||
                state == ButtonForceState.OnOut
                && pushForceCalc < hookLimit) {
                pushForce = pushForceCalc;
            }
            
            // onForceStart fires only on the step where force rises from exactly zero.
            if (pushForce > 0f && lastPushForce == 0f) {
                onForceStart?.Invoke();
            }

            lastPushForce = pushForce;
        }

        #region Core

        private void PushInTrigger() {
            if (isActive && CheckPressureDirection(InputHandler.GetControls().Horizontal.Value) && !isResetting) {
                
                if(pushOut != null) {
                    StopAllCoroutines();
                    pushOut = null;
                }
                
                if (pushIn == null) {
                    pushIn = StartCoroutine(IPushInTrigger());
                }
            }
        }

        private void PushBackTrigger() {
            // Returns the lever when it is released (inactive), or when the pusher stays but input
            // no longer points in the push direction.
            if (isActive && pusher != null && CheckPressureDirection(InputHandler.GetControls().Horizontal.Value) == false
                || !isActive) {

                // Only starts when the trigger is more than 0.01 units from its start (0.0001
                // squared), so a lever at rest does not restart the return each step.
                if ((triggerStartPos - trigger.localPosition).sqrMagnitude > 0.0001f && !isResetting) {
                    
                    if(pushIn != null) {
                        StopAllCoroutines();
                        pushIn = null;
                    }
                    
                    if (pushOut == null) {
                        pushOut = StartCoroutine(IPushOutTrigger());
                    }
                }
            }
        }

        /// <summary>
        /// Pushes in the lever trigger.
        /// </summary>
        /// <returns></returns>
        private IEnumerator IPushInTrigger() {
            state = ButtonForceState.OnIn;
            onPush.Invoke();

            if (isHooked && hookRetriggerEvent) {
                onHook.Invoke();
            }
            
            tmpTriggerPos = trigger.localPosition;
            // actualPos is the share of travel still left: with inTime 2 and the trigger halfway,
            // the remaining move takes 2 × 0.5 = 1 second. At the end position actualPos is 0, the
            // step becomes infinite and the loop runs once.
            actualPos = 1f - MathTool.GetPercentageAlong(triggerStartPos, triggerEndPos, trigger.localPosition);
            for (var t = 0f; t < 1; t += Time.deltaTime / (inTime * actualPos)) {
                trigger.localPosition = Vector3.Lerp(tmpTriggerPos, triggerEndPos, easeInCurve.Evaluate(t));
                yield return Waiter.waitForFixedUpdate;

                // The hook is checked after each move, so onHook fires once per hooking, when the
                // position first reaches hookLimit.
                if (!isHooked) {
                    var per = MathTool.GetPercentageAlong(triggerStartPos, triggerEndPos, trigger.localPosition);
                    if (per >= hookLimit) {
                        onHook.Invoke();
                        isHooked = true;
                    }
                }
            }

            trigger.localPosition = Vector3.Lerp(tmpTriggerPos, triggerEndPos, easeInCurve.Evaluate(1));
            
            // pushIn stays set after this coroutine finishes, so IsPushingIn stays true and
            // PushInTrigger does not restart it until a return or Reset clears it.
            state = ButtonForceState.In;
        }

        /// <summary>
        /// Pushes back the lever trigger back to its original state.
        /// </summary>
        /// <returns></returns>
        private IEnumerator IPushOutTrigger() {
            tmpTriggerPos = trigger.localPosition;
            // Measured from the end toward the start, so actualPos here is how far the lever is
            // pushed in. For example, at 0.8 pushed in with hookLimit 0.75, the lever waits
            // hookTime and then returns over outTime × 0.8.
            actualPos = 1f - MathTool.GetPercentageAlong(triggerEndPos, triggerStartPos, trigger.localPosition);

            if (actualPos >= hookLimit) {
                state = ButtonForceState.Hooked;
                yield return hookYield;
                onUnhook.Invoke();
                isHooked = false;
            }

            state = ButtonForceState.OnOut;
            onPushOut.Invoke();
            
            for (var t = 0f; t < 1; t += Time.deltaTime / (outTime * actualPos)) {
                trigger.localPosition = Vector3.Lerp(tmpTriggerPos, triggerStartPos, easeOutCurve.Evaluate(t));
                yield return Waiter.waitForFixedUpdate;
            }

            // normal out behaviour
            
            trigger.localPosition = Vector3.Lerp(tmpTriggerPos, triggerStartPos, easeOutCurve.Evaluate(1));
            state = ButtonForceState.Out;
            OnTriggerOut();
            // Clearing the handle stops FixedUpdate from recomputing force and lets a later
            // release start a new return.
            pushOut = null;
        }
        #endregion

        #region Internal events

        /// <summary>
        /// Send triggered events.
        /// </summary>
        private void OnTriggerOut() {
            onReleased.Invoke();
            pushForce = 0f;

            if (onForceStop != null) {
                onForceStop.Invoke();
            }
        }
    
        #endregion

        #region Button Implementation

        /// <summary>
        /// Assigns the pusher variable when the pusher enters the collider.
        /// </summary>
        public override void EnterAction() {
            if (checkColliders) {
                // On the collision path the Character must be on the touching object itself. On
                // the trigger path it is taken from the trigger collider's rigidbody, and that
                // result overrides when both checks are on and a trigger collider is recorded.
                pusher = activeObject.GetComponent<Character>();
            }

            if (checkTriggers && lastCollider != null && lastCollider.attachedRigidbody != null) {
                pusher = lastCollider.attachedRigidbody.GetComponent<Character>();
            }

            // Without a Character the button stays inactive, so other actors in the layers never
            // push it.
            if (pusher != null) {
                SetActive(true);
            }
        }

        /// <summary>
        /// Starts pushing the trigger back again once the pusher has stopped interacting with it.
        /// </summary>
        public override void ExitAction() {
            SetActive(false);
            pusher = null;
        }

        public override void StayAction() {
        }

        #endregion

        #region Reset
        
        /// <summary>
        /// Resets the button.
        /// </summary>
        /// <param name="duration">Duration of the trigger returning back to its original position.</param>
        /// <returns></returns>
        private IEnumerator IReset(float duration) {
            isResetting = true;
            var progress = 0f;
            for (var t = 0f; t < 1; t += Time.deltaTime / duration)
            {
                // Each step lerps from the current position, so the lever closes in faster than
                // linearly; the final snap places it exactly at the start.
                trigger.localPosition = Vector3.Lerp(trigger.localPosition, triggerStartPos, t);
                progress = t;
                yield return Waiter.waitForFixedUpdate;
            }

            if (progress < 1)
            {
                trigger.localPosition = Vector3.Lerp(trigger.localPosition, triggerStartPos, 1);
            }

            isResetting = false;

            if (isHooked) {
                onUnhook.Invoke();
                isHooked = false;
            }
            
            OnTriggerOut();
            state = ButtonForceState.Out;
        }

        /// <summary>
        /// Moves the lever back to its original position after 1 second.
        /// </summary>
        public void Reset() {
            // Calls made while resetting are ignored. Both handles are cleared so normal pushing
            // can resume once isResetting drops.
            if (isResetting) return;
            StopAllCoroutines();
            pushIn = null;
            pushOut = null;
            StartCoroutine(IReset(1f));
        }

        #endregion

        #region API Calls

        /// <summary>
        /// Gets the pushing force of the pusher to the button.
        /// </summary>
        /// <returns>A value between 0 and 1 representing the pushing/pulling force.</returns>
        public float CalcPushForce() {
            // Only the x axis counts, and full force is reached 0.1 units short of
            // triggerEndPos.x; with start.x 0 and end.x 1.1, x 0.5 maps to 0.5.
            return Converter.Remap(trigger.localPosition.x, triggerStartPos.x, triggerEndPos.x - 0.1f, 0, 1, true);
        }

        public float GetPushForce() {
            return pushForce;
        }

        public bool IsPushingIn() {
            return this.pushIn != null;
        }

        public bool IsHooked() {
            return isHooked;
        }

        public void AddOnMotorForceListener(OnButtonForceStart method) {
            onForceStart += method;
        }

        public void RemoveOnMotorForceListener(OnButtonForceStart method) {
            onForceStart -= method;
        }

        public void AddOnMotorForceStopListener(OnButtonForceStop method) {
            onForceStop += method;
        }

        public void RemoveOnMotorForceStopListener(OnButtonForceStop method) {
            onForceStop -= method;
        }

        #endregion
    }
}
