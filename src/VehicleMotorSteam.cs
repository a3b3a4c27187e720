/*
 * Models motor steam pressure as a 0..100 value shown on a rotating gauge and turns releases of
 * that pressure into pushes on the vehicle. SetMotor must run before anything that starts a
 * release, deals damage or resets the engine button, because those go through the stored
 * VehicleMotor, which also hosts the release coroutine. CalcConsumption only proposes a new level,
 * so callers apply it with SetValue. DecelerationSteam lowers pressure, and CheckEvents reports
 * crossings of the damage limit and vents everything with an explosion at 100.
 */
using System;
using System.Collections;
using UnityEngine;
using Alvitec.Toolset;
using Alvitec;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class VehicleMotorSteam
    {
        private OnSteamDangerState onSteamDangerState;
        private OnSteamExplosion onSteamExplosion;
        private OnSteamPush onSteamPush;
        private Coroutine _releaseSteam;
        private bool isInDamageState = false;
        private YieldInstruction steamReleaseYield;
        [Range(0, 100)]                                                     [Tooltip("actual steam amount")]
        [SerializeField] private float value = 0;
        [SerializeField] private VehicleMotorSteamSetting setting;
        [SerializeField] private Indicator indicator;
        [Header("Events")]
        [SerializeField] private UnityEventFloat onSteamSmall;
        [SerializeField] private UnityEventFloat onSteamBig;

        private VehicleMotor motor;

        public void SetMotor(VehicleMotor motor)
        {
            this.motor = motor;
            // The post-release wait is built here and again in SetSetting, so it always follows
            // the current setting's waitAfterRelease.
            this.steamReleaseYield = new WaitForSeconds(this.setting.waitAfterRelease);
        }

        public float GetValue()
        {
            return value;
        }

        public void SetValue(float amount)
        {
            value = Mathf.Clamp(amount, 0, 100);
            // The gauge angle follows the level, so 0 maps to minAngle and 100 to maxAngle. Only
            // the z of the cached rotation changes.
            indicator.tmpRotation.z = Converter.Remap(value, 0, 100, indicator.minAngle, indicator.maxAngle);
            indicator.transform.localEulerAngles = indicator.tmpRotation;
        }

        public VehicleMotorSteamSetting GetSetting()
        {
            return setting;
        }

        public void SetSetting(VehicleMotorSteamSetting setting)
        {
            this.setting = setting;
            this.steamReleaseYield = new WaitForSeconds(this.setting.waitAfterRelease);
        }

        public float GetReleaseTime()
        {
            return setting.releaseTime;
        }

        public bool InDamageRange()
        {
            return GetValue() >= setting.damageLimit;
        }

        /// <summary>
        /// Returns the would-be level without storing it. At or above damageLimit,
        /// accumulationForceInDamge replaces accumulationForce as the factor.
        /// </summary>
        public float CalcConsumption(float consumptionMultiplier)
        {
            if(InDamageRange())
            {
                return GetValue() + (consumptionMultiplier * setting.accumulationForceInDamge);
            }
            else
            {
                return GetValue() + (consumptionMultiplier * setting.accumulationForce);
            }
        }

        public void MakeDamage()
        {
            // Scaled by fixedDeltaTime, so damageMultiplier acts as a rate per second when called
            // once per physics step.
            motor.GetHealth().ReduceValue(1 * setting.damageMultiplier * Time.fixedDeltaTime, true);
        }

        public void ReleaseSteam(bool ignorePushForce = false)
        {
            // A new release cancels one in progress, including its post-release wait, and starts
            // over from the current level.
            if(_releaseSteam != null)
            {
                motor.StopCoroutine(_releaseSteam);
                _releaseSteam = null;
            }

            _releaseSteam = motor.StartCoroutine(IReleaseSteam(ignorePushForce));
        }

        IEnumerator IReleaseSteam(bool ignorePushForce)
        {
            var startSteam = value;
            // Push strength comes from the push curve read at the level as a 0..1 fraction, so a
            // release at 50 reads the curve at 0.5.
            var steamNormalized = setting.pushCurve.Evaluate(value / 100);
            var force = setting.accelerationForce * steamNormalized;

            if(onSteamPush != null)
            {
                onSteamPush(force);
            }

            this.onSteamSmall.Invoke(0f);

            if(force > 0f && ignorePushForce == false)
            {
                this.onSteamBig.Invoke(steamNormalized);
            }

            // Release time scales with the starting level: releaseTime 4 and 50 steam give 2 s. At
            // 0 steam the duration is 0, the step becomes infinite, and the loop runs once at t =
            // 0.
            var duration = (setting.releaseTime / 100) * startSteam;

            // Yielding for FixedUpdate makes Time.deltaTime read the fixed step, so pushes and the
            // falling level advance once per physics step.
            for(float t = 0; t < 1f; t += Time.deltaTime / duration)
            {
                if(force > 0 && ignorePushForce == false)
                {
                    this.motor.Move(force * setting.accelerationCurve.Evaluate(t));
                }

                SetValue(Mathf.Lerp(startSteam, 0f, t));
                yield return Waiter.waitForFixedUpdate;
            }

            SetValue(0f);

            // The handle stays set through this wait, so IsReleasingSteam reports true until the
            // cooldown ends.
            yield return this.steamReleaseYield;

            _releaseSteam = null;
        }

        public bool IsReleasingSteam()
        {
            if(_releaseSteam != null)
            {
                return true;
            }

            return false;
        }

        public void DecelerationSteam()
        {
            if(GetValue() >= setting.damageLimit)
            {
                SetValue(GetValue() - setting.decelerationForceOnLimit);
            }
            else
            {
                SetValue(GetValue() - setting.decelerationForce);
            }
        }

        public void CheckEvents()
        {
            // Edge-triggered: onSteamDangerState fires true once on reaching damageLimit and false
            // once on falling below it, not on every poll.
            if(isInDamageState == false)
            {
                if(GetValue() >= setting.damageLimit)
                {
                    isInDamageState = true;

                    if(onSteamDangerState != null)
                    {
                        onSteamDangerState(isInDamageState);
                    }
                }
            }
            if(isInDamageState == true)
            {
                if(GetValue() < setting.damageLimit)
                {
                    isInDamageState = false;

                    if(onSteamDangerState != null)
                    {
                        onSteamDangerState(isInDamageState);
                    }
                }
            }

            CheckBigDamage();
        }

        public void CheckBigDamage()
        {
            // At full pressure the steam vents without pushing the vehicle, explosion listeners
            // are told, and the engine button is reset.
            if(GetValue() >= 100)
            {
                ReleaseSteam(true);

                if(onSteamExplosion != null)
                {
                    onSteamExplosion();
                }

                motor.GetButtonEngine().Reset();
            }
        }

        public void AddOnSteamDangerStateListener(OnSteamDangerState method)
        {
            onSteamDangerState += method;
        }

        public void RemoveOnSteamDangerStateListener(OnSteamDangerState method)
        {
            onSteamDangerState -= method;
        }

        public void AddOnSteamExplosionListener(OnSteamExplosion method)
        {
            onSteamExplosion += method;
        }

        public void RemoveOnSteamExplosionListener(OnSteamExplosion method)
        {
            onSteamExplosion -= method;
        }

        public void AddOnSteamPushListener(OnSteamPush method)
        {
            onSteamPush += method;
        }

        public void RemoveOnSteamPushListener(OnSteamPush method)
        {
            onSteamPush -= method;
        }

        [Serializable]
        public class Indicator
        {
            public Transform transform;
            public float minAngle;
            public float maxAngle;
            /// <summary>
            /// Scratch euler angles reused by SetValue. Only z is written, and x and y keep
            /// whatever is stored.
            /// </summary>
            [HideInInspector] public Vector3 tmpRotation;
        }
    }
}
