/*
 * Drives the vehicle each physics step from the engine lever. Once the vehicle reports ready,
 * FixedUpdate reads the lever's push force, spends energy by the consumption curve, feeds the
 * steam from what was spent and sets one torque on all three wheels. That torque is zero at or
 * above the max speed, without energy or without a push. Steam, energy and damage checks run every
 * step, and pushing with no energy runs the hiccup timer. Move and MoveExternal add forces
 * straight to the front and back rigidbodies, and the brakes set brake torque on the same three
 * wheels.
 */
using System.Collections;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The vehicle's motor module: turns the engine lever's force and the energy into wheel torque,
    /// builds and releases steam, brakes, hiccups without energy and pushes the vehicle for external forces.
    /// </summary>
    public sealed class VehicleMotor : VehicleModule
    {
        public delegate void OnIndicateNoEnergy();

        [Header("Settings")]
        [SerializeField] private VehicleMotorSetting setting;
        [SerializeField] private VehicleMotorEnergy energy;
        [SerializeField] private VehicleMotorSteam steam;
        [Tooltip("how long the wheels hiccup when the motor runs without energy")]
        [SerializeField] private float hiccupDuration = 0.3f;

        [Header("References")]
        [SerializeField] private VehicleMotorWheels wheels;
        [SerializeField] private ButtonForce buttonEngine;
        [SerializeField] private ButtonBreak buttonBreak;
        [SerializeField] private VehicleTacho tacho;

        /// <summary>
        /// Raised through IndicateNoEnergy, which the hiccup timer calls on each expiry; listeners
        /// join through AddOnIndicateNoEnergyListener.
        /// </summary>
        private event OnIndicateNoEnergy onIndicateNoEnergy;

        private bool isOnBrakes;
        /// <summary>
        /// Push force of the previous step, used to spot a fresh push of the lever.
        /// </summary>
        private float lastPushForce;
        /// <summary>
        /// Seconds until the next no-energy hiccup; at 0 the next empty push hiccups at once.
        /// </summary>
        private float hiccupTimer;
        private Coroutine hiccupRoutine;
        private YieldInstruction hiccupYield;

        public override void Awake()
        {
            steam.SetMotor(this);
            hiccupYield = new WaitForSeconds(hiccupDuration);
            base.Awake();
        }

        public override void OnActivate()
        {
        }

        public override void OnDeactivate()
        {
            // Clears the torque the last step left on the wheels.
            SetMotorTorque(0f);
        }

        #region Physics step

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Returns before any torque, energy, steam or hiccup update, so the wheels keep their
            // last torque.
            if (!API.Vehicle.IsReady())
            {
                return;
            }

            float pushForce = buttonEngine.GetPushForce();
            bool pushing = pushForce > 0f;
            float torque = 0f;

            // A new push on the lever starts the acceleration curve again
            if (pushing && lastPushForce <= 0f)
            {
                setting.ResetAcceleration();
            }

            lastPushForce = pushForce;

            // Energy at exactly 0 counts as empty: torque stays 0, and the steam branch below runs
            // unless a release is on.
            if (pushing && energy.GetValue() > 0f)
            {
                // Example: energyConsumption 2, a curve value of 0.5 and a 0.02 s step spend 0.02
                // energy.
                float consumption = setting.energyConsumption * EvaluateConsumption(pushForce) * Time.fixedDeltaTime;
                energy.ReduceValue(consumption);

                if (!steam.IsReleasingSteam())
                {
                    steam.SetValue(steam.CalcConsumption(consumption));
                }

                float acceleration = setting.GetAcceleration();

                // Speed is signed, so rolling backwards always counts as below max. At or above
                // max the torque drops to 0 for that step rather than tapering.
                if (GetSpeed() < GetMaxSpeed())
                {
                    // Example: moveForce 100, acceleration 0.5, push 1, health 1, head wind 0.8
                    // and surface 1 give a torque of 40.
                    torque = setting.moveForce * acceleration * pushForce * GetHealthMultiplier() * GetHeadWindMultiplier() * GetSurface().GetSpeed(false);
                }
            }
            else if (!steam.IsReleasingSteam())
            {
                steam.DecelerationSteam();
            }

            SetMotorTorque(torque);
            // The wheels follow the lever even when no torque is given.
            wheels.PositionWheels(pushForce);

            energy.CheckEvents();

            // While a burst release starts the value is still 100: do not burst again
            if (!(steam.IsReleasingSteam() && steam.GetValue() >= 100f))
            {
                steam.CheckEvents();
            }

            // Damage is applied on every step the steam stays in its damage range.
            if (steam.InDamageRange())
            {
                steam.MakeDamage();
            }

            UpdateHiccup(pushing && energy.GetValue() <= 0f);
        }

        private float EvaluateConsumption(float pushForce)
        {
            // With no curve or an empty one, consumption is linear in the push force.
            if (setting.consumptionCurve == null || setting.consumptionCurve.length == 0)
            {
                return pushForce;
            }

            return setting.consumptionCurve.Evaluate(pushForce);
        }

        // Damaged and defect motors are slower, a broken one gives no force
        private float GetHealthMultiplier()
        {
            // Working and any other unlisted state give full force.
            switch (GetHealth().GetState())
            {
                case VehicleModuleHealth.State.Broken:
                    return 0f;
                case VehicleModuleHealth.State.Damaged:
                case VehicleModuleHealth.State.Defect:
                    return setting.damagedSpeedMultiplier;
                default:
                    return 1f;
            }
        }

        // Head wind (wind speed < 0) lowers the force down to headWindMinMax.x at -10
        private float GetHeadWindMultiplier()
        {
            // Without a weather system the wind counts as 0, so there is no penalty.
            float wind = API.WeatherSystem != null ? API.WeatherSystem.GetWindSpeed() : 0f;

            if (wind >= 0f)
            {
                return 1f;
            }

            // A wind of 0 maps to headWindMinMax.y and a wind of -10 to headWindMinMax.x.
            return Converter.Remap(wind, -10f, 0f, setting.headWindMinMax.x, setting.headWindMinMax.y, true);
        }

        private void SetMotorTorque(float torque)
        {
            wheels.GetFrontLeft().SetMotorTorque(torque);
            wheels.GetFrontRight().SetMotorTorque(torque);
            wheels.GetBack().SetMotorTorque(torque);
        }

        private void SetBreakTorque(float torque)
        {
            wheels.GetFrontLeft().SetBreakTorque(torque);
            wheels.GetFrontRight().SetBreakTorque(torque);
            wheels.GetBack().SetBreakTorque(torque);
        }

        #endregion

        #region Hiccup

        // Pushing the lever without energy: the motor hiccups at once and then at random intervals
        private void UpdateHiccup(bool noEnergyPush)
        {
            if (!noEnergyPush)
            {
                // Letting go of the lever or having energy resets the timer, so the next empty
                // push hiccups on its first step.
                hiccupTimer = 0f;
                return;
            }

            hiccupTimer -= Time.fixedDeltaTime;

            if (hiccupTimer > 0f)
            {
                return;
            }

            // Example: a median of 2 and a delta of 0.5 put the next hiccup 1.5 to 2.5 seconds
            // away.
            hiccupTimer = Random.Range(setting.hiccupIntervalMedian - setting.hiccupIntervalDelta,
                                       setting.hiccupIntervalMedian + setting.hiccupIntervalDelta);

            IndicateNoEnergy();

            // The indication fires on every timer expiry, but a hiccup only starts when none is
            // running, so hiccups never overlap.
            if (hiccupRoutine == null)
            {
                hiccupRoutine = StartCoroutine(IHiccup());
            }
        }

        private IEnumerator IHiccup()
        {
            SetHiccup(true);
            // WaitForSeconds runs on scaled time, so with the game paused the wheels stay in the
            // hiccup.
            yield return hiccupYield;
            SetHiccup(false);
            hiccupRoutine = null;
        }

        private void SetHiccup(bool state)
        {
            wheels.GetFrontLeft().OnHiccup(state);
            wheels.GetFrontRight().OnHiccup(state);
            wheels.GetBack().OnHiccup(state);
        }

        #endregion

        #region Moving

        /// <summary>
        /// Pushes the vehicle with a force of the motor itself (e.g. released steam) without spending energy.
        /// </summary>
        public void Move(float force, bool ignoreGroundSpeed = false, GameObject source = null)
        {
            // Move reads the surface speed with false and MoveExternal with true;
            // ignoreGroundSpeed uses 1 instead.
            Push(force, ignoreGroundSpeed ? 1f : GetSurface().GetSpeed(false));
        }

        /// <summary>
        /// Pushes the vehicle with an external force (e.g. the sail) without spending energy.
        /// </summary>
        public void MoveExternal(float force, bool ignoreGroundSpeed, GameObject source)
        {
            Push(force, ignoreGroundSpeed ? 1f : GetSurface().GetSpeed(true));
        }

        // One unit of force pushes each vehicle part as hard as moveForce
        private void Push(float force, float groundSpeed)
        {
            // Example: force 0.5, ground speed 1 and moveForce 100 give 50 along world x on each
            // part, 100 in all.
            Vector3 push = Vector3.right * (force * groundSpeed * setting.moveForce);

            Rigidbody front = API.Vehicle.GetFront().rigidbody;
            Rigidbody back = API.Vehicle.GetBack().rigidbody;

            // A part without a rigidbody is skipped; the other part is still pushed.
            if (front != null)
            {
                front.AddForce(push, ForceMode.Force);
            }

            if (back != null)
            {
                back.AddForce(push, ForceMode.Force);
            }
        }

        private GroundSurfaceSettings GetSurface()
        {
            // The surface under the front left wheel stands for the whole vehicle.
            return wheels.GetFrontLeft().GetSurfaceSettings();
        }

        #endregion

        #region Brakes

        public void Break()
        {
            // Uses the brake button's current force as the brake torque.
            Break(buttonBreak.GetForce());
        }

        public void Break(float force)
        {
            // isOnBrakes only records the calls. The torque stays on all three wheels until
            // ReleaseBreak or another Break call changes it.
            isOnBrakes = true;
            SetBreakTorque(force);
        }

        public void ReleaseBreak()
        {
            isOnBrakes = false;
            SetBreakTorque(0f);
        }

        public bool IsOnBrakes()
        {
            return isOnBrakes;
        }

        #endregion

        #region Steam and energy

        public void ReleaseSteam()
        {
            steam.ReleaseSteam(false);
        }

        public void IndicateNoEnergy()
        {
            onIndicateNoEnergy?.Invoke();
        }

        public void AddOnIndicateNoEnergyListener(OnIndicateNoEnergy listener)
        {
            onIndicateNoEnergy += listener;
        }

        #endregion

        #region Getters

        /// <summary>
        /// Speed in km/h along x (negative when rolling backwards).
        /// </summary>
        public float GetSpeed()
        {
            // Converts m/s to km/h by multiplying by 3.6: 5 m/s gives 18 km/h.
            return GetVelocity() * 3.6f;
        }

        public int GetSpeedInt()
        {
            // The sign is dropped before rounding: -2.6 km/h gives 3.
            return Mathf.RoundToInt(Mathf.Abs(GetSpeed()));
        }

        /// <summary>
        /// Velocity in m/s along x of the front part.
        /// </summary>
        public float GetVelocity()
        {
            Rigidbody front = API.Vehicle.GetFront().rigidbody;
            return front != null ? front.velocity.x : 0f;
        }

        /// <summary>
        /// Max speed in km/h; lower while the motor is not working well.
        /// </summary>
        public float GetMaxSpeed()
        {
            // Every state other than Working uses damagedMaxSpeed.
            return GetHealth().GetState() == VehicleModuleHealth.State.Working ? setting.maxSpeed : setting.damagedMaxSpeed;
        }

        public VehicleMotorWheels GetWheels()
        {
            return wheels;
        }

        public VehicleMotorEnergy GetEnergy()
        {
            return energy;
        }

        public VehicleMotorSteam GetSteam()
        {
            return steam;
        }

        public VehicleMotorSetting GetSetting()
        {
            return setting;
        }

        public void SetSetting(VehicleMotorSetting setting)
        {
            // Swaps the whole setting; the next step reads its forces, curves and limits.
            this.setting = setting;
        }

        public VehicleTacho GetTacho()
        {
            return tacho;
        }

        public ButtonForce GetButtonEngine()
        {
            return buttonEngine;
        }

        public ButtonBreak GetButtonBreak()
        {
            return buttonBreak;
        }

        #endregion
    }
}
