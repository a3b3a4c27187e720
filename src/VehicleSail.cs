/*
 * Drives a vehicle's sail module. It opens and closes two mirrored sails, turns the push force
 * reported by a VehicleSailButtonForce into vehicle movement scaled by wind, and applies
 * wind-dependent damage. The button calls ToggleSail and Move each fixed step. Move passes the
 * force to the motor or, when bypassed, to onSailByPassForce listeners. The state field gates most
 * work: FixedUpdate only drives cloth and rotation while Open or Opening, and Close sets Closed at
 * once, which IOpen checks so that a close during opening aborts it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleSail : VehicleModule
    {
        [Header("Damage States")]
        [SerializeField]
        private VehicleSailDamage lowDamageState;
        [SerializeField]
        private VehicleSailDamage highDamageState;
        /// <summary>
        /// Raised by Move with true when damage starts and false when it stops; Start subscribes
        /// OnSailDamage so these edges reach the UnityEvents.
        /// </summary>
        public OnSailDamage onSailDamage;

        private Vector3 newScale;
        private Vector3 startScale = Vector3.zero;

        /// <summary>
        /// Added only to the right big cloth's external acceleration, and only in end mode.
        /// </summary>
        private Vector3 _endSegelWindForce = new Vector3(0, 0, -8000);
        private Vector3 sailWindForce;
        private Vector3 sailWindRandomForce;

        /// <summary>
        /// When set, Move hands its force to onSailByPassForce listeners instead of the motor.
        /// </summary>
        private bool byPassSail;
        public OnSailByPassForce onSailByPassForce;

        [Header("Manual Hitbox Repair Checker")]
        [SerializeField]
        private float checkRepairHitboxFrequency = 10f;
        [SerializeField]
        private Collider repairHitbox;

        /// <summary>
        /// Handle of the running IDamageClose; while non-null, DamageClose starts nothing, and
        /// IDamageClose clears it when it finishes.
        /// </summary>
        private Coroutine damageCloseRoutine;

        [Header("References")]
        [SerializeField]
        private VehicleSailReferences left;
        [SerializeField]
        private VehicleSailReferences right;
        [SerializeField]
        private VehicleSailButtonForce buttonSail;

        private YieldInstruction checkRepairHitboxYield;

        private float _buttonState;
        private float _force;

        /// <summary>
        /// Current and previous fixed-step damage flags, compared in Move so onSailDamage fires
        /// only on a change.
        /// </summary>
        private bool _takesDamage;
        private bool _takesDamageLast;

        /// <summary>
        /// Whether the wind holds the sails in the forward, stretched pose; compared with the
        /// previous step so sailStretched and sailStretchedOff fire once per change.
        /// </summary>
        private bool _stretched;
        private bool _stretchedLast;

        [TooltipAttribute("indicates the current state of the sail")]
        [SerializeField, ShowOnly]
        private VehicleSailState state;
        /// <summary>
        /// In end mode ToggleSail never closes the sail, Open refuses without damage, the forward
        /// pose comes from the button force, and _endSegelWindForce is added.
        /// </summary>
        [SerializeField]
        private bool endMode;

        [SerializeField]
        private VehicleSailSetting setting;

        [Header("Events")]
        [SerializeField]
        private UnityEvent sailOpen;
        [SerializeField]
        private UnityEvent sailClosed;
        [SerializeField]
        private UnityEvent sailStretched;
        [SerializeField]
        private UnityEvent sailStretchedOff;
        [SerializeField]
        private UnityEvent sailDamageOn;
        [SerializeField]
        private UnityEvent sailDamageOff;
        [SerializeField]
        private UnityEvent sailDamageHit;
        [SerializeField]
        private UnityEventFloat windChangedEvent;
        /// <summary>
        /// Wind speed at the last open fixed step, so windChangedEvent fires only when the wind
        /// changes.
        /// </summary>
        private float windLast;

        /// <summary>
        /// Set by BlockSail; while true, Open refuses to open the sail.
        /// </summary>
        private bool blockSail;

        public void SetByPassSail(bool state)
        {
            byPassSail = state;
        }

        /// <summary>
        /// For back wind, the wind range -10..10 is mapped onto -1..1 and scaled by
        /// backwindMultiplier, so the wind's sign carries through. Otherwise 0..10 is mapped onto
        /// 0..1 and scaled by speedMultiplier; for example, wind 5 with the default 2.3 gives 1.15.
        /// </summary>
        public float GetWindMultiplier(bool backWind = false)
        {
            if (backWind)
            {
                return Converter.Remap(API.WeatherSystem.GetWindSpeed(), -10f, 10f, -1, 1, true) * setting.backwindMultiplier;
            }
            return Converter.Remap(API.WeatherSystem.GetWindSpeed(), 0, 10f, 0, 1f, true) * setting.speedMultiplier;
        }

        public void AddVehicleSailForceButtonListener(OnVehicleSailForce method)
        {
            GetButton().onVehicleSailForce += method;
        }
        public void RemoveVehicleSailForceButtonListener(OnVehicleSailForce method)
        {
            GetButton().onVehicleSailForce -= method;
        }

        public void AddVehicleSailByPassListener(OnSailByPassForce method)
        {
            onSailByPassForce += method;
        }
        public void RemoveVehicleSailByPassListener(OnSailByPassForce method)
        {
            onSailByPassForce -= method;
        }

        /// <summary>
        /// Returns the force the button cached in its last FixedUpdate, or its manual override when
        /// one is set.
        /// </summary>
        public float GetButtonForce()
        {
            return GetButton().GetPushForce(true);
        }

        public VehicleSailSetting GetSetting()
        {
            return setting;
        }
        public void SetSetting(VehicleSailSetting setting)
        {
            this.setting = setting;
        }
        public VehicleSailDamage GetLowDamageState()
        {
            return lowDamageState;
        }
        public void SetLowDamageState(VehicleSailDamage lowDamageState)
        {
            this.lowDamageState = lowDamageState;
        }

        public VehicleSailDamage GetHighDamageState()
        {
            return highDamageState;
        }
        public void SetHighDamageState(VehicleSailDamage highDamageState)
        {
            this.highDamageState = highDamageState;
        }
        /// <summary>
        /// IOpen enables all four cloth simulations after timeToOpenSail, and Close disables them.
        /// </summary>
        public void SetSailCloth(bool state)
        {
            left.bigCloth.enabled = state;
            left.smallCloth.enabled = state;

            right.bigCloth.enabled = state;
            right.smallCloth.enabled = state;
        }

        public VehicleSailButtonForce GetButton()
        {
            return buttonSail;
        }
        public float GetPushDirecton()
        {
            return GetButton().GetPushDirecton();
        }

        public override void OnActivate() { }
        public override void OnDeactivate() { }

        /// <summary>
        /// Health listener registered in Start: when an event reports the module Defect or Broken,
        /// the sail closes with its rotate-back animation.
        /// </summary>
        void OnHealthChange(VehicleModuleEventType type, VehicleModuleHealth.State state)
        {
            if (type == VehicleModuleEventType.Event)
            {
                if (state == VehicleModuleHealth.State.Defect || state == VehicleModuleHealth.State.Broken)
                {
                    Close();
                }
            }
        }

        public void OnSailDamage(bool state)
        {
            if (state)
            {
                sailDamageOn.Invoke();
            }
            else
            {
                sailDamageOff.Invoke();
            }
        }

        /// <summary>
        /// Hooks up the damage and health listeners and starts the hitbox checker. windLast is
        /// seeded so the first open step reports no change unless the wind moved.
        /// </summary>
        private void Start()
        {
            newScale = startScale;
            windLast = API.WeatherSystem.GetWindSpeed();
            onSailDamage += OnSailDamage;
            GetHealth().AddOnHealthChangeListener(OnHealthChange);
            StartCoroutine(CheckHitbox());
        }

        /// <summary>
        /// While Open or Opening, this updates the sail rotation. When there is any wind, it also
        /// rebuilds damping, random and external acceleration on all cloths from the current wind
        /// and fires the stretched events.
        /// </summary>
        public override void FixedUpdate()
        {
            if (IsOpen())
            {
                RescaleFlag();
                
                float windSpeed = API.WeatherSystem.GetWindSpeed();
                if (windSpeed != 0f)
                {
                    // The right big sail counts as forward when its yaw lies above baseRotation.y
                    // and below 360 + baseRotation.y - maxSailAngle/2. RescaleFlag sets that yaw
                    // to baseRotation.y minus the opening angle. With the defaults 17 and 65 the
                    // bounds are 17 and 344.5: an angle of 40 gives 337 and passes, while 20 gives
                    // 357 and 10 gives 7, and both fail.
                    bool rightSailForward = right.big.localEulerAngles.y > setting.baseRotation.y && right.big.localEulerAngles.y < 360 + setting.baseRotation.y - (setting.maxSailAngle / 2);

                    if (endMode)
                    {
                        // In end mode the pose depends only on whether the button's cached force
                        // exceeds 0.1.
                        rightSailForward = GetButtonForce() > 0.1f;
                    }
                    // The forward pose pushes the cloth sideways with a small random share (one
                    // 7.5th). Otherwise the push tilts backwards with a larger random share (one
                    // third).
                    if (rightSailForward)
                    {
                        sailWindForce = Vector3.right * 2f;
                        sailWindRandomForce = sailWindForce / 7.5f;
                        _stretched = true;
                    }
                    else
                    {
                        sailWindForce = -Vector3.forward + Vector3.right;
                        sailWindRandomForce = sailWindForce / 3;
                        _stretched = false;
                    }
                    // Both accelerations scale with the signed wind speed, so negative wind
                    // reverses them. The random z part is then replaced by a value mapped from the
                    // wind's magnitude.
                    sailWindForce *= windSpeed * setting.sailStrechMultiplier;
                    sailWindRandomForce *= windSpeed * setting.sailStrechMultiplier;
                    sailWindRandomForce.z = Converter.Remap(Mathf.Abs(windSpeed), setting.zRandomForceMapping, true);
                    var damping = Converter.Remap(Mathf.Abs(windSpeed), setting.dampingMapping, true);
                    left.bigCloth.damping = damping;
                    left.smallCloth.damping = damping;
                    right.bigCloth.damping = damping;
                    right.smallCloth.damping = damping;
                    left.bigCloth.randomAcceleration = sailWindRandomForce;
                    left.smallCloth.randomAcceleration = sailWindRandomForce;
                    right.bigCloth.randomAcceleration = sailWindRandomForce;
                    right.smallCloth.randomAcceleration = sailWindRandomForce;
                    left.bigCloth.externalAcceleration = sailWindForce;
                    left.smallCloth.externalAcceleration = sailWindForce;
                    // Only the right big cloth gets the extra end-mode push.
                    right.bigCloth.externalAcceleration = endMode ? sailWindForce + _endSegelWindForce : sailWindForce;
                    right.smallCloth.externalAcceleration = sailWindForce;

                    if (_stretched && !_stretchedLast)
                    {
                        sailStretched.Invoke();
                    }
                    if (!_stretched && _stretchedLast)
                    {
                        sailStretchedOff.Invoke();
                    }
                    _stretchedLast = _stretched;

                }

                // Exact float comparison, so any change fires the event, carrying the wind
                // magnitude mapped from 0..8 onto 0..1.
                if(windSpeed != windLast)
                {
                     var multiplier = Converter.Remap(Mathf.Abs(windSpeed), 0, 8, 0, 1, true);
                     windChangedEvent.Invoke(multiplier);
                }

                // Updated only while open, so a change made while closed is reported on the first
                // open step.
                windLast = windSpeed;
            }

            base.FixedUpdate();
        }

        /// <summary>
        /// After two Waiter.waitFor3Second yields, this loops every checkRepairHitboxFrequency
        /// seconds while enabled. It re-enables the repair hitbox when the hitbox is off, the
        /// vehicle is ready and sail health is under 100, and logs the health and state.
        /// </summary>
        IEnumerator CheckHitbox()
        {
            // The wait is built once here, so later frequency changes do not reach a running
            // checker.
            checkRepairHitboxYield = new WaitForSeconds(checkRepairHitboxFrequency);

            yield return Alvitec.Toolset.Waiter.waitFor3Second;
            yield return Alvitec.Toolset.Waiter.waitFor3Second;

            while (enabled)
            {
                if(API.Vehicle != null && API.Vehicle.IsReady() && repairHitbox.enabled == false && GetHealth().GetValue() < 100)
                {
                    repairHitbox.enabled = true;
                    Debug.Log("Temporal Bugfix: Fixed bug where health of Sail  was under 100 and hitbox was deactivated!");
                    Debug.Log("Health:" + GetHealth().GetValue() + " / State:" + GetHealth().GetState());
                }
                yield return checkRepairHitboxYield;
            }
        }

        /// <summary>
        /// Opening counts as open, so FixedUpdate, CloseSail and the button treat a sail that is
        /// still animating open as open.
        /// </summary>
        public bool IsOpen()
        {
            if(state == VehicleSailState.Open || state == VehicleSailState.Opening)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only Working and Damaged let the sail open and deliver force.
        /// </summary>
        bool IsSailHealthOk()
        {
            return GetHealth().GetState() == VehicleModuleHealth.State.Working || GetHealth().GetState() == VehicleModuleHealth.State.Damaged;
        }

        /// <summary>
        /// With negative wind, Move first lets the damage states hurt the sail and raises
        /// onSailDamage on a change. The force is multiplier times GetWindMultiplier, further
        /// scaled by damagedSpeedMultiplier in the Damaged state. It goes to bypass listeners or
        /// the motor. Outside Working and Damaged no force is delivered, though the damage was
        /// still applied.
        /// </summary>
        public void Move(float multiplier, GameObject source = null)
        {
            bool backwards = API.WeatherSystem.GetWindSpeed() < 0;

            if (backwards)
            {
                // The high state is tried first; if it did damage, the low state is skipped for
                // this step.
                if (highDamageState.ApplyDamage(GetHealth(), multiplier))
                {
                    _takesDamage = true;
                }
                else
                {
                    _takesDamage = lowDamageState.ApplyDamage(GetHealth(), multiplier);
                }
                if (!_takesDamageLast && _takesDamage)
                {
                    if (onSailDamage != null)
                    {
                        onSailDamage(true);
                    }
                }
                if (_takesDamageLast && !_takesDamage)
                {
                    if (onSailDamage != null)
                    {
                        onSailDamage(false);
                    }
                }
                _takesDamageLast = _takesDamage;
            }

            _force = multiplier * GetWindMultiplier(backwards);

            if (IsSailHealthOk())
            {
                if (GetHealth().GetState() == VehicleModuleHealth.State.Damaged)
                {
                    _force *= setting.damagedSpeedMultiplier;
                }

                if (byPassSail)
                {
                    if(onSailByPassForce != null)
                    {
                        onSailByPassForce(_force);
                    }
                }
                else
                {
                    API.Vehicle.modules.motor.MoveExternal(_force,false, source);
                }
            }
        }

        /// <summary>
        /// Acts only when fully Open. It reads the button's live trigger force and opens both big
        /// sails symmetrically by up to maxSailAngle around baseRotation, the left adding yaw and
        /// the right subtracting it. Each small root rolls by the angle times its own multiplier.
        /// Returns that force, or 0 when not Open.
        /// </summary>
        public float RescaleFlag()
        {
            if (state != VehicleSailState.Open)
            {
                return 0;
            }

            _buttonState = buttonSail.GetPushForce();
            newScale.x = startScale.x * _buttonState + 0.25f;
            var startAngle = Converter.Remap(_buttonState, 0, 1, 0, setting.maxSailAngle, true);

            left.big.localRotation = Quaternion.Euler(setting.baseRotation + (Vector3.up * (startAngle)));
            right.big.localRotation = Quaternion.Euler(setting.baseRotation - (Vector3.up * (startAngle)));

            left.smallRoot.localRotation = Quaternion.Euler(left.smallRootBaseRotation - (Vector3.forward * (startAngle * left.smallRotationMultiplier)));
            right.smallRoot.localRotation = Quaternion.Euler(right.smallRootBaseRotation - (Vector3.forward * (startAngle * right.smallRotationMultiplier)));

            return _buttonState;
        }

        public bool IsBlocked()
        {
            return blockSail;
        }

        /// <summary>
        /// A blocked or unhealthy sail is not opened. Outside end mode, it runs the low-damage
        /// close instead, which costs sailHitDamageLow.
        /// </summary>
        public void Open()
        {
            if (IsBlocked() || !IsSailHealthOk())
            {
                if (!endMode)
                {
                    DamageClose(true);
                }
            }
            else
            {
                StartCoroutine(IOpen());
            }
        }

        /// <summary>
        /// Runs synchronously: the state passes through Closing to Closed within the call. The
        /// button is reset, the cloth stops, the small sails are reparented out of their roots
        /// (undoing IOpen) and the animators switch off. rotateBack starts the return to identity
        /// rotation.
        /// </summary>
        public void Close(bool rotateBack = true, bool forceClose = false)
        {
            state = VehicleSailState.Closing;


            buttonSail.Reset();
            SetSailCloth(false);
            right.small.SetParent(right.smallRoot.parent);
            left.small.SetParent(left.smallRoot.parent);
            left.animator.SetBool(SailAnimationParameter.sailOn, false);
            right.animator.SetBool(SailAnimationParameter.sailOn, false);

            if (rotateBack)
            {
                StartCoroutine(RotateSailsTo(Quaternion.identity));
            }
            state = VehicleSailState.Closed;

            sailClosed.Invoke();
            sailDamageOff.Invoke();
        }
        /// <summary>
        /// Acts only when Open or Opening; resetting the button first sends its trigger home before
        /// ToggleSail runs.
        /// </summary>
        public void CloseSail()
        {
            if (IsOpen())
            {
                ResetButtonForce();
                ToggleSail();
            }
        }

        /// <summary>
        /// Changing the flag puts out fire, prevents new fires, removes the damaged-speed penalty
        /// on the setting and drops the button's return cooldown. Clearing the flag restores none
        /// of these.
        /// </summary>
        public void SetEndMode(bool state)
        {
            endMode = state;

            GetFire().StopFire();
            GetHealth().SetChanceOfFire(0);
            setting.damagedSpeedMultiplier = 1;
            buttonSail.SetBackCooldown(0);
        }
        public bool IsEndmode()
        {
            return endMode;
        }

        public void SetDamageSpeedMultiplier(float speed)
        {
            setting.damagedSpeedMultiplier = speed;
        }

        public void ResetButtonForce()
        {
            GetButton().Reset();
        }

        public bool IsHooked()
        {
            return GetButton().IsHooked();
        }

        /// <summary>
        /// Starts IDamageClose only when none is running, so repeated hits during the shake
        /// animation are ignored.
        /// </summary>
        public void DamageClose(bool lowDamage = false)
        {
            if (damageCloseRoutine == null)
            {
                damageCloseRoutine = StartCoroutine(IDamageClose(lowDamage));
            }
        }

        /// <summary>
        /// The low variant first switches the animators on for 0.005 s. The sail is then closed
        /// without rotate-back, because this routine plays its own shake: a 20 degree roll in 0.1
        /// s, back to 10 in 0.05 s, then to identity over timeToBaseRotation. Health drops by
        /// sailHitDamageLow or sailHitDamage.
        /// </summary>
        IEnumerator IDamageClose(bool lowDamage = false)
        {
            if (lowDamage)
            {
                left.animator.SetBool(SailAnimationParameter.sailOn, true);
                right.animator.SetBool(SailAnimationParameter.sailOn, true);

                yield return new WaitForSeconds(0.005f);
            }

            Close(false);
            GetHealth().ReduceValue(lowDamage ? setting.sailHitDamageLow : setting.sailHitDamage, true);
            sailDamageHit.Invoke();
            Vector3 damageRotation = new Vector3(0, 0, 20f);
            Vector3 currentRot = new Vector3(0, 0, 10f);
            yield return StartCoroutine(RotateSailsTo(Quaternion.Euler(damageRotation), 0.1f));
            yield return StartCoroutine(RotateSailsTo(Quaternion.Euler(currentRot), 0.05f));
            yield return StartCoroutine(RotateSailsTo(Quaternion.identity));
            damageCloseRoutine = null;
        }

        /// <summary>
        /// Open closes the sail unless in end mode; any other state, including Opening and Closing,
        /// calls Open.
        /// </summary>
        public void ToggleSail()
        {
            if (state == VehicleSailState.Open)
            {
                if (!endMode)
                {
                    Close();
                }
            }
            else
            {
                Open();
            }
        }

        /// <summary>
        /// Waits two end-of-frame yields after enabling the button, then aborts if a Close changed
        /// the state meanwhile. Otherwise it parents each small sail under its root, moving the
        /// root to the sail's position first so the sail does not jump. It marks the sail Open and
        /// enables cloth only if it is still Open after timeToOpenSail.
        /// </summary>
        IEnumerator IOpen()
        {
            state = VehicleSailState.Opening;
            buttonSail.enabled = true;
            yield return new WaitForEndOfFrame();
            RescaleFlag();
            yield return new WaitForEndOfFrame();
            if (state != VehicleSailState.Opening)
            {
                yield break;
            }
            left.animator.SetBool(SailAnimationParameter.sailOn, true);
            right.animator.SetBool(SailAnimationParameter.sailOn, true);
            // A time of 0 makes RotateSailsTo use timeToBaseRotation.
            StartCoroutine(RotateSailsTo(Quaternion.Euler(setting.baseRotation), 0));
            left.smallRoot.localPosition = left.small.localPosition;
            left.small.SetParent(left.smallRoot);
            right.smallRoot.localPosition = right.small.localPosition;
            right.small.SetParent(right.smallRoot);
            state = VehicleSailState.Open;
            sailOpen.Invoke();
            yield return new WaitForSeconds(setting.timeToOpenSail);
            if(state == VehicleSailState.Open)
            {
                SetSailCloth(true);
            }
        }

        /// <summary>
        /// Slerps both big sails from their current rotations to rot, advancing t by deltaTime/time
        /// on each fixed-update wait, then snaps exactly to rot. With time 0.1 and a delta of 0.02
        /// the loop takes five steps.
        /// </summary>
        IEnumerator RotateSailsTo(Quaternion rot, float time = 0)
        {
            Quaternion startRot = left.big.localRotation;
            Quaternion startRotRight = right.big.localRotation;

            if(time == 0)
            {
                time = setting.timeToBaseRotation;
            }

            for (float t = 0; t < 1; t += Time.deltaTime / time)
            {
                left.big.localRotation = Quaternion.Slerp(startRot, rot, t);
                right.big.localRotation = Quaternion.Slerp(startRotRight, rot, t);
                yield return Alvitec.Toolset.Waiter.waitForFixedUpdate;
            }
            left.big.localRotation = rot;
            right.big.localRotation = rot;
        }
        /// <summary>
        /// Blocking an active module resets the button and, if the sail is Open or Opening, runs
        /// the full-damage close; unblocking only clears the flag.
        /// </summary>
        public void BlockSail(bool state)
        {
            if (state)
            {
                if (IsActive())
                {
                    buttonSail.Reset();
                    if(this.state == VehicleSailState.Open || this.state == VehicleSailState.Opening)
                    {
                        DamageClose();
                    }
                }
                blockSail = true;
            }
            else
            {
                blockSail = false;
            }

        }
    }
}
