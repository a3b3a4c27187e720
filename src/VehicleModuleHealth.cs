using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    ///     class <c>VehicleModuleHealth</c>
    ///     holds the static values for health.
    /// </summary>
    [System.Serializable]
    public sealed class VehicleModuleHealth
    {
        /// <summary>
        /// Raised with Exit of the old state, then Enter of the new one. It is also raised with
        /// Full when health reaches or leaves 100.
        /// </summary>
        public delegate void OnHealthChange(VehicleModuleEventType type, State state);

        /// <summary>
        /// Enter when health rises to exactly 100, Exit when it drops below 100.
        /// </summary>
        public delegate void OnHealthFull(VehicleModuleEventType type);

        /// <summary>
        /// Receives the amount passed to ReduceValue, even when the clamp made the actual drop
        /// smaller.
        /// </summary>
        public delegate void OnHealthReduce(float amount);

        /// <summary>
        ///     this <c>enum</c> gives information on the health state. The states are damaged, defect, working, broken, full.
        /// </summary>
        public enum State
        {
            Damaged,
            Defect,
            Working,
            Broken,
            /// <summary>
            /// Full is reported only through events; the state field is never set to it.
            /// </summary>
            Full,
        }

        /// <value>
        ///     Property <c>valueClamp</c> represents the limit of health to which will be clamped.
        /// </value>
        [Tooltip("value clamp")] [SerializeField, Range(0, 100f)]
        float valueClamp;

        /// <value>
        ///     Property <c>brokenLimit</c> represents the limit which will put a module to broken state.
        /// </value>
        [Tooltip("when is the module STATE broken")] [Range(0, 100f)] [SerializeField]
        float brokenLimit;

        /// <value>
        ///     Property <c>value</c> represents the health value of module.
        /// </value>
        [Tooltip("health value of vehcle module")] [Range(0, 100f)] [SerializeField]
        float value = 100f;

        /// <value>
        ///     Property <c>defectLimit</c> represents the limit which will put a module to defect state.
        /// </value>
        [Tooltip("when is the module STATE defect")] [Range(0, 100f)] [SerializeField]
        float defectLimit = 30f;

        /// <value>
        ///     Property <c>chanceOfFire</c> represents the chance of fire when health is reduced.
        /// </value>
        [Tooltip("the chance of fire when health is reduced by 1%")] [Range(0, 100f)] [SerializeField]
        float chanceOfFire = 1;

        /// <value>
        ///     Property <c>damagedLimit</c> represents the limit which will put a module to damaged state.
        /// </value>
        [Tooltip("when is the module STATE damaged")] [Range(0, 100f)] [SerializeField]
        float damagedLimit = 60f;

        /// <value>
        ///     Property <c>state</c> is the current state of health.
        /// </value>
        [Tooltip("current state of the health")] [SerializeField, ShowOnly]
        State state = State.Working;

        /// <value>
        ///     Property <c>bar</c> represnts the visual indicator of the health attribute.
        /// </value>
        [Tooltip("healthbar-indicator")] [SerializeField]
        VehicleModuleHealthBar bar;

        /// <value>
        ///     Property <c>lastValue</c> represents the health value of the module in last frame.
        /// </value>
        float lastValue;

        /// <value>
        ///     Property <c>fire</c> represents the status of fire causing boolean.
        /// </value>
        bool fire;

        /// <value>
        ///     Property <c>onHealthChange</c> is an event invoked when health state changes.
        /// </value>
        event OnHealthChange onHealthChange;

        /// <value>
        ///     Property <c>onHealthFull</c> is an event invoked when module health is full.
        /// </value>
        event OnHealthFull onHealthFull;

        /// <value>
        ///     Property <c>onHealthReduce</c> is an event invoked when module health is reduced.
        /// </value>
        event OnHealthReduce onHealthReduce;

        /// <summary>
        ///     Init method for <c>VehicleModuleHealth</c>
        ///     This method sets lastValue.
        /// </summary>
        public void Init() => lastValue = value;

        /// <summary>
        ///     This function is called when the script is loaded or a value is changed in the inspector (Called in the editor
        ///     only).
        /// </summary>
        public void OnValidate() => SetValue(GetValue());

        /// <summary>
        /// These are the bands, assuming brokenLimit &lt; defectLimit &lt; damagedLimit. Working is
        /// above damagedLimit, Damaged is above defectLimit up to damagedLimit, Defect is above
        /// brokenLimit up to defectLimit, and Broken is at or below brokenLimit. Each block handles
        /// one pair of bands between lastValue and value, so a move within a band raises nothing
        /// and a jump skips the bands in between. With limits 0, 30 and 60, a drop from 65 to 20
        /// raises Exit Working and Enter Defect, never Damaged.
        /// </summary>
        private void CheckStates()
        {
            // Outside play mode an unchanged value raises nothing, so OnValidate stays quiet.
            if (value == lastValue && !Application.isPlaying) return;

            //if health < 60 & >= 40 & > 30 -> healthState = Damaged
            if (lastValue > damagedLimit && value <= damagedLimit && value > defectLimit)
            {
                state = State.Damaged;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Working);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Damaged);
            }

            //if health < 60 & >= 40 & <= 30 & > 0 -> healthState = Defect
            if (lastValue > damagedLimit && value <= defectLimit && value > brokenLimit)
            {
                state = State.Defect;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Working);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Defect);
            }

            //if health < 60 & >= 40 & <= 0 -> healthState = Broken
            if (lastValue > damagedLimit && value <= brokenLimit)
            {
                state = State.Broken;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Working);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Broken);
            }

            //if health <= 60 & > 30 & < 40 -> healthState = Working
            if (lastValue > defectLimit && lastValue <= damagedLimit && value > damagedLimit)
            {
                state = State.Working;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Damaged);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Working);
            }

            //if health <= 60 & > 30 & < 40 -> healthState = Defect
            if (lastValue > defectLimit && lastValue <= damagedLimit && value <= defectLimit && value > brokenLimit)
            {
                state = State.Defect;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Damaged);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Defect);
            }

            //if health <= 60 & > 30 & < 40 & < 0 -> healthState = Broken
            if (lastValue > defectLimit && lastValue <= damagedLimit && value <= brokenLimit)
            {
                state = State.Broken;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Damaged);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Broken);
            }

            //if health < 30 & > 0 & > 60 -> healthState = Working
            if (lastValue <= defectLimit && lastValue > brokenLimit && value > damagedLimit)
            {
                state = State.Working;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Defect);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Working);
            }

            //if health < 30 & > 0 & <= 50 & > 30 -> healthState = Damaged
            if (lastValue <= defectLimit && lastValue > brokenLimit && value <= damagedLimit &&
                value > defectLimit)
            {
                state = State.Damaged;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Defect);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Damaged);
            }

            //if health < 30 & > 0 & <= 30 & > 0 -> healthState = Broken
            if (lastValue <= defectLimit && lastValue > brokenLimit && value <= brokenLimit)
            {
                state = State.Broken;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Defect);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Broken);
            }

            //if health <= 0 & > 60 -> healthState = Working
            if (lastValue <= brokenLimit && value > damagedLimit)
            {
                state = State.Working;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Broken);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Working);
            }

            //if health <= 0 & > 30 & <= 60 -> healthState = Damage
            if (lastValue <= brokenLimit && value > defectLimit && value <= damagedLimit)
            {
                state = State.Damaged;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Broken);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Damaged);
            }

            //if health <= 0 & <= 30 & > 0 -> healthState = Defect
            if (lastValue <= brokenLimit && value <= defectLimit && value > brokenLimit)
            {
                state = State.Defect;

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Broken);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Defect);
            }

            //if health < 100 & = 100 -> healthState = Full
            if (lastValue < 100f && value == 100)
            {
                // The Full checks are independent of the band blocks, so they can follow a band
                // change in the same call. A rise from 20 to 100 raises Exit Defect, Enter
                // Working, then Enter Full. The exact comparison holds because the clamp returns
                // exactly 100 for anything above it.
                onHealthFull?.Invoke(VehicleModuleEventType.Enter);

                onHealthChange?.Invoke(VehicleModuleEventType.Enter, State.Full);
            }

            //if health = 100 & < 100 -> healthState = NOT Full
            if (lastValue == 100 && value < 100)
            {
                onHealthFull?.Invoke(VehicleModuleEventType.Exit);

                onHealthChange?.Invoke(VehicleModuleEventType.Exit, State.Full);
            }
        }

        /// <summary>
        ///     This function returns the current health state.
        /// </summary>
        /// <returns>State</returns>
        public State GetState() => state;

        /// <summary>
        ///     This function returns the current health value with a clamp between 0 and 100
        /// </summary>
        /// <returns>float</returns>
        public float GetValue() => value;

        /// <summary>
        ///     This function sets the health value of a module to a wanted value.
        /// </summary>
        /// <param name="newValue">float</param>
        /// <param name="resetLastValue">boolean</param>
        public void SetValue(float newValue, bool resetLastValue = false)
        {
            // The lower bound is valueClamp, not 0. With valueClamp 10, SetValue(-5) gives 10, and
            // if valueClamp is above brokenLimit, Broken can no longer be reached.
            value = Mathf.Clamp(newValue, valueClamp, 100f);

            // Compares from full health instead of the real previous value. SetValue(20, true)
            // raises Exit Working, Enter Defect and Exit Full whatever the health was before.
            if (resetLastValue) lastValue = 100f;

            CheckStates();

            if (bar != null) bar.SetValue(GetValue());

            // Stored only after CheckStates so the next call compares against this value.
            lastValue = value;
        }

        /// <summary>
        ///     This function increases the module's health by a wanted amount.
        /// </summary>
        /// <param name="amount">float</param>
        public void IncreaseValue(float amount) => SetValue(GetValue() + amount);

        /// <summary>
        ///     This function reduces the module's health by a wanted amount, and if spesified the damge can cause fire.
        ///     The chance of fire is based on how much damage is received.
        ///     for example, damageBaseAmount = 50, chanceOfFire = 1%, 50 / 100 = 0.5, 0.5 * 1 = 0.5%
        /// </summary>
        /// <param name="amount">float , by default causeFire is true</param>
        public void ReduceValue(float amount, bool causeFire = true)
        {
            // State events are raised before the bar blinks and before reduce listeners run.
            SetValue(GetValue() - amount);

            //check if bar is not null, and then blink it
            if (bar != null) bar.Blink();

            //check if OnHealthReduce is not null, then invoke the action
            if (onHealthReduce != null) onHealthReduce(amount);

            // Example: amount 1 and chanceOfFire 1 give 0.01. At health 80 the roll lies between 0
            // and 0.8, so the chance is about 1.25%. Lower health makes fire likelier, and at
            // health 0 any positive chance always hits. Fire damage passes false, so burning never
            // rolls further fires here. The flag stays set until CausedFire reads it.
            if (causeFire)
            {
                //calculate new increase in chance of fire
                var increaseInChanceOfFire = amount / 100f * chanceOfFire;

                //calculate chance of fire
                var fireCheckAmount = Random.Range(0f, GetValue() / 100f);

                //if chance is more than the randomised value, module will catch fire!
                if (fireCheckAmount < increaseInChanceOfFire) fire = true;
            }
        }

        /// <summary>
        ///     This function sets the health of module to defect state by the given limit.
        /// </summary>
        public void SetDefect()
        {
            // Only lowers health; at or below defectLimit the call does nothing. Exactly
            // defectLimit lies in the Defect band.
            if (GetValue() > defectLimit) SetValue(defectLimit);
        }

        /// <summary>
        ///     This function sets the health of module to damaged state by the given limit.
        /// </summary>
        public void SetDamaged()
        {
            // Only lowers health; exactly damagedLimit lies in the Damaged band.
            if (GetValue() > damagedLimit) SetValue(damagedLimit);
        }

        /// <summary>
        ///     This function returns if module caused a fire with the wanted chance set in editor.
        /// </summary>
        /// <returns>bool</returns>
        public bool CausedFire()
        {
            // Reading consumes the flag, so several successful rolls before one read count as a
            // single fire.
            if (fire)
            {
                fire = false;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     This function gives possibility to add callbacks when NORMAL health state changes.
        /// </summary>
        public void AddOnHealthChangeListener(OnHealthChange method) => onHealthChange += method;

        /// <summary>
        ///     This function gives possibility to remove analyser for noarmal health state change.
        /// </summary>
        public void RemoveOnHealthChangeListener(OnHealthChange method) => onHealthChange -= method;

        /// <summary>
        ///     This function gives possibility to add callbacks when FULL health state changes.
        /// </summary>
        public void AddOnHealthFullListener(OnHealthFull method) => onHealthFull += method;

        /// <summary>
        ///     This function gives possibility to remove analyser for health state full change.
        /// </summary>
        public void RemoveOnHealthFullListener(OnHealthFull method) => onHealthFull -= method;

        /// <summary>
        ///     This function gives possibility to add callbacks when health is reduced.
        /// </summary>
        public void AddOnHealthReduceListener(OnHealthReduce method) => onHealthReduce += method;

        /// <summary>
        ///     This function gives possibility to remove callbacks for health reduction.
        /// </summary>
        public void RemoveOnHealthReduceListener(OnHealthReduce method) => onHealthReduce -= method;

        /// <summary>
        ///     This function returns the module's health damage limit.
        /// </summary>
        public float GetDamagedLimit() => damagedLimit;

        /// <summary>
        ///     This function shows or hides the module's health bar.
        /// </summary>
        public void SetBar(bool state)
        {
            if (bar != null)
            {
                bar.gameObject.SetActive(state);
                // The bar is refreshed to the current health when shown.
                if (state) bar.SetValue(GetValue());
            }
        }

        /// <summary>
        ///     This function sets the chance of fire which increases by reducing the module's health.
        /// </summary>
        public void SetChanceOfFire(float value) => chanceOfFire = value;

        /// <summary>
        ///     This function sets the clamp of a module.
        /// </summary>
        public void SetValueClamp(float newValue) => valueClamp = newValue;
    }
}
