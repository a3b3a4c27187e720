/*
 * Turns a character's push on a movable trigger into a sail force between 0 and 1. Each fixed
 * step, the trigger moves toward its end while the pusher presses in the checked direction and
 * back toward its start otherwise. The force is then read from its x position, and the sail is
 * opened, closed or moved from it. Reaching the end hooks the trigger in place until the player
 * starts a new push, walks too far away, or Reset runs. Edge-detected UnityEvents and
 * onVehicleSailForce report the trigger's progress.
 */
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Raised with true when the push force rises from zero, and with false when it returns to zero
    /// or the trigger resets.
    /// </summary>
    public delegate void OnVehicleSailForce(bool onOff);

    public sealed class VehicleSailButtonForce : ButtonPush
    {
        [Header("Force Settings")]
        [SerializeField]
        private float openTriggerTolerance = 0.1f;
        [SerializeField]
        private float baseSpeed = 1;
        [UnityEngine.Serialization.FormerlySerializedAs("speedMapping")]
        [SerializeField]
        private Vector4 speedMappingIn;
        [SerializeField]
        private Vector4 speedMappingOut;

        [SerializeField]
        private Transform trigger;
        [SerializeField]
        private Vector3 triggerEndPos;

        /// <summary>
        /// Seconds the trigger rests at full push before PushBackTrigger returns it.
        /// </summary>
        [SerializeField]
        private float backCooldown = 2f;
        [SerializeField]
        private float maxCharacterDistanceOnHook = 100f;
        [SerializeField]
        private float distanceCheckFrequency = 2f;

        private VehicleSail sail;
        private WeatherSystem weather;
        private Vector3 triggerStartPos;
        /// <summary>
        /// Force from the last FixedUpdate, plus the previous value used for edge detection.
        /// </summary>
        private float pushForce;
        private float pushForceLast;
        /// <summary>
        /// Any non-zero value overrides every GetPushForce result.
        /// </summary>
        private float manualPushForce;
        private float pushDirection;
        private float pushDirectionLast;

        /// <summary>
        /// True while IReset runs; it blocks both pushing in and the automatic return.
        /// </summary>
        private bool _isResetting;
        private Character pusher;
        private bool isHooked;
        private bool pushForward;
        private float backColldownCounter;
        private float _actualPos;
        private float _triggerSpeed;

        public event OnVehicleSailForce onVehicleSailForce;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onTrigger;
        [SerializeField]
        private UnityEvent onTriggerReleased;
        [SerializeField]
        private UnityEvent onReachedEnd;
        [SerializeField]
        private UnityEvent onLeftEnd;
        [SerializeField]
        private UnityEvent onPushIn;
        [SerializeField]
        private UnityEvent onPushOut;
        [SerializeField]
        private UnityEvent onHookOn;
        [SerializeField]
        private UnityEvent onHookOff;

        private Coroutine checkPlayerDistanceRoutine;
        private YieldInstruction checkPlayerDistanceYield;

        private void Start()
        {
            sail = API.Vehicle.modules.sail;
            weather = API.WeatherSystem;

            triggerStartPos = trigger.localPosition;
        }

        /// <summary>
        /// The trigger is moved before the force is read. Crossing openTriggerTolerance in either
        /// direction toggles the sail and ends the step early, so that step neither moves the
        /// vehicle nor updates the previous values.
        /// </summary>
        private void FixedUpdate()
        {
            if (API.Vehicle == null || API.Vehicle.IsReady() == false)
            {
                return;
            }

            PushInTrigger();
            PushBackTrigger();

            pushForce = GetPushForce();

            if (pushForce > openTriggerTolerance && !sail.IsOpen())
            {
                sail.ToggleSail();
                return;
            }
            else if (pushForce < openTriggerTolerance && sail.IsOpen())
            {
                sail.ToggleSail();
                return;
            }
            if (pushForce != 0)
            {
                PushAction();
            }


            if (pushForce > 0f && pushForceLast == 0)
            {
                if (onVehicleSailForce != null)
                {
                    onVehicleSailForce(true);
                }
            }
            if (pushForce == 0f && pushForceLast > 0)
            {
                if (onVehicleSailForce != null)
                {
                    onVehicleSailForce(false);
                }
            }

            // Equal forces count as pushing in, so a resting trigger reports direction 1.
            if (pushForceLast > pushForce)
            {
                pushDirection = -1;
            }
            else
            {
                pushDirection = 1;
            }

            // Push-in and push-out events fire only between the ends and only when the direction
            // flips. The stored direction is also updated only between the ends, so a stop at 0 or
            // 1 does not count as a flip.
            if (pushForce != 0 && pushForce != 1)
            {
                if (pushDirection != pushDirectionLast && pushDirection == 1)
                {
                    onPushIn.Invoke();
                }
                if (pushDirection != pushDirectionLast && pushDirection == -1)
                {
                    onPushOut.Invoke();
                }
            }
            

            if (pushForce > 0 && pushForceLast == 0)
            {
                onTrigger.Invoke();
            }
            if (pushForce == 0 && pushForceLast != pushForce)
            {
                onTriggerReleased.Invoke();
            }
            // Reaching exactly 1 hooks the trigger, so PushBackTrigger leaves it in place.
            if (pushForce == 1 && pushForceLast != pushForce)
            {
                onReachedEnd.Invoke();
                SetHook(true);
            }
            if (pushForceLast == 1 && pushForce < 1)
            {
                onLeftEnd.Invoke();
            }

            pushForceLast = pushForce;
            if (pushForce != 0 && pushForce != 1)
            {
                pushDirectionLast = pushDirection;
            }
        }

        bool IsSailHealthOk()
        {
            return sail.GetHealth().GetState() == VehicleModuleHealth.State.Working || sail.GetHealth().GetState() == VehicleModuleHealth.State.Damaged;
        }

        public bool IsHooked()
        {
            return isHooked;
        }
        /// <summary>
        /// Acts only on a change: hooking starts the distance watcher if none runs, and unhooking
        /// stops it and clears its handle.
        /// </summary>
        void SetHook(bool state)
        {
            if (isHooked != state)
            {
                isHooked = state;

                if (state)
                {
                    onHookOn.Invoke();

                    if(checkPlayerDistanceRoutine == null)
                    {
                        checkPlayerDistanceRoutine = StartCoroutine(CheckPlayerDistance());
                    }
                }
                else
                {
                    onHookOff.Invoke();
                    if (checkPlayerDistanceRoutine != null)
                    {
                        StopCoroutine(checkPlayerDistanceRoutine);
                        checkPlayerDistanceRoutine = null;
                    }
                }
            }
        }

        public void ToggleHook()
        {
            if (!enabled) { return; }

            if (isHooked)
            {
                SetHook(false);
            }
            else
            {
                SetHook(true);
            }
        }

        /// <summary>
        /// Every distanceCheckFrequency seconds while enabled, this unhooks when the character's
        /// body is farther than maxCharacterDistanceOnHook from the vehicle pivot, and unhooking
        /// stops this coroutine. The wait is created once, so later frequency changes are not
        /// picked up.
        /// </summary>
        System.Collections.IEnumerator CheckPlayerDistance()
        {
            if(checkPlayerDistanceYield == null)
            {
                checkPlayerDistanceYield = new WaitForSeconds(distanceCheckFrequency);
            }
            while (enabled)
            {
                float distance = MathTool.Sqrt2((API.Vehicle.GetPivot().position - API.Character.GetCharacterBody().position).sqrMagnitude);

                if (distance > maxCharacterDistanceOnHook)
                {
                    SetHook(false);
                }

                yield return checkPlayerDistanceYield;
            }
        }

        /// <summary>
        /// Runs only while the button is active and the sail healthy. A press that starts a new
        /// push releases the hook. The press clears the return cooldown and moves the trigger
        /// toward its end. Its speed per second comes from the wind, clamped to 0..10 and mapped
        /// through speedMappingIn, times baseSpeed.
        /// </summary>
        private void PushInTrigger()
        {
            if (isActive && IsSailHealthOk())
            {

                if (CheckPressureDirection(InputHandler.GetControls().Horizontal.Value) && !_isResetting)
                {
                    if (!pushForward)
                    {
                        if (IsHooked())
                        {
                            SetHook(false);
                        }
                    }
                    backColldownCounter = 0;

                    float windSpeed = Mathf.Clamp(weather.GetWindSpeed(), 0, 10);
                    _triggerSpeed = Converter.Remap(windSpeed, speedMappingIn, true) * baseSpeed;

                    trigger.localPosition = Vector3.MoveTowards(trigger.localPosition, triggerEndPos, _triggerSpeed * Time.fixedDeltaTime);

                    pushForward = true;
                }
                else
                {
                    pushForward = false;
                }
            }
        }

        /// <summary>
        /// While hooked the trigger stays put, except in end mode. Once the pusher leaves or stops
        /// pressing, a trigger away from its start returns at a speed mapped from the wind through
        /// speedMappingOut. At full push it first waits backCooldown seconds, e.g. 2 s is 100 steps
        /// at 0.02 s. Elsewhere the counter is set past the cooldown, so the trigger returns at
        /// once.
        /// </summary>
        private void PushBackTrigger()
        {
            if (isHooked && !sail.IsEndmode())
            {
                return;
            }

            if ((!isActive || (pusher != null && !CheckPressureDirection(InputHandler.GetControls().Horizontal.Value))))
            {

                if ((triggerStartPos - trigger.localPosition).sqrMagnitude > 0.0001f && !_isResetting)
                {
                    if (GetPushForce() == 1)
                    {
                        backColldownCounter += Time.fixedDeltaTime;
                    }
                    else
                    {
                        backColldownCounter = backCooldown + 1;
                    }
                    if (backColldownCounter > backCooldown)
                    {
                        _triggerSpeed = Converter.Remap(weather.GetWindSpeed(), speedMappingOut, true) * baseSpeed;
                        trigger.localPosition = Vector3.MoveTowards(trigger.localPosition, triggerStartPos, _triggerSpeed * Time.fixedDeltaTime);
                    }
                }
            }
        }

        public void SetBackCooldown(float time)
        {
            backCooldown = time;
        }

        /// <summary>
        /// Takes the pusher from the active object when checking colliders, or from the last
        /// trigger collider's rigidbody; if both checks are on, the trigger result wins. Only a
        /// found Character activates the button.
        /// </summary>
        public override void EnterAction()
        {
            

            if (checkColliders)
            {
                pusher = activeObject.GetComponent<Character>();
            }

            if (checkTriggers)
            {
                pusher = lastCollider.attachedRigidbody.GetComponent<Character>();
            }

            if (pusher != null)
            {
                SetActive(true);
            }
        }

        /// <summary>
        /// Clearing the pusher and deactivating lets PushBackTrigger start returning the trigger.
        /// </summary>
        public override void ExitAction()
        {
            SetActive(false);
            pusher = null;
        }

        public override void StayAction()
        {
        }

        /// <summary>
        /// Unhooks and reports release, then lerps from the current position toward the start with
        /// a growing t over about duration seconds, so the approach speeds up. progress holds the
        /// last t used in the loop, which is below 1, so the final lerp snaps the trigger to its
        /// start.
        /// </summary>
        System.Collections.IEnumerator IReset(float duration)
        {
            _isResetting = true;
            SetHook(false);
            onPushOut.Invoke();
            onTriggerReleased.Invoke();

            if (onVehicleSailForce != null)
            {
                onVehicleSailForce(false);
            }

            float progress = 0;
            for (float t = 0; t < 1; t += Time.deltaTime / duration)
            {
                trigger.localPosition = Vector3.Lerp(trigger.localPosition, triggerStartPos, t);
                progress = t;
                yield return Waiter.waitForFixedUpdate;
            }
            if (progress < 1)
            {
                trigger.localPosition = Vector3.Lerp(trigger.localPosition, triggerStartPos, 1);
            }
            _isResetting = false;
        }

        /// <summary>
        /// Ignored while disabled. StopAllCoroutines also ends the distance watcher, and IReset's
        /// unhook then clears its handle.
        /// </summary>
        public void Reset()
        {
            if (!enabled) { return; }
            StopAllCoroutines();
            StartCoroutine(IReset(1));
        }

        public float GetPushDirecton()
        {
            return pushDirection;
        }
        /// <summary>
        /// A manual override wins. calculated returns the force cached in the last FixedUpdate.
        /// Otherwise the trigger's x is mapped onto 0..1 between its start and end positions, each
        /// padded by 0.01.
        /// </summary>
        public float GetPushForce(bool calculated = false)
        {
            if(manualPushForce != 0)
            {
                return manualPushForce;
            }
            if (calculated)
            {
                return pushForce;
            }
            return Converter.Remap(trigger.localPosition.x, triggerStartPos.x - 0.01f, triggerEndPos.x + 0.01f, 0, 1, true);
        }
        public void SetManualPushForce(float force)
        {
            manualPushForce = force;
        }

        /// <summary>
        /// Sends the cached force to the sail, with this button as the source.
        /// </summary>
        public void PushAction()
        {
            sail.Move(pushForce, gameObject);
        }
    }
}
