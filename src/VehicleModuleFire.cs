using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    ///     class <c>VehicleModuleFire</c>
    ///     holds the static values for fire.
    /// </summary>
    [System.Serializable]
    public sealed class VehicleModuleFire
    {
        /// <summary>
        ///     the delegate method of fire change action
        /// </summary>
        public delegate void OnFireChange(VehicleModuleEventType type, State state);

        /// <summary>
        ///     this enum gives information on whether there is on fire
        /// </summary>
        public enum State
        {
            Off,
            Fire,
            FireBig,
        }

        /// <summary>
        ///     class <c>FireAttractor</c>
        ///     holds the static values for other modules which get affected by fire.
        /// </summary>
        [System.Serializable]
        private class FireAttractor
        {
            /// <value>
            ///     Property <c>module</c> represents the name of the module which will start another module on fire
            /// </value>
            [Tooltip("which module should attract fire")]
            public VehicleModuleReference module;

            /// <value>
            ///     Property <c>attractorLimit</c> represents the the minimum limit of fire value for attracking the fire
            /// </value>
            [Tooltip("when does the fire start to set this module on fire?")] [Range(0, 100f)]
            public float attractorLimit = 100f;
        }

        /// <value>
        ///     Property <c>fireBigLimit</c> represents the fire value limit for initializing the bigger fire
        /// </value>
        [Tooltip("when does the big fire start")] [Range(0, 100f)] [SerializeField]
        float fireBigLimit = 50;

        /// <value>
        ///     Property <c>growSpeed</c> represents the grow speed of fire
        /// </value>
        [Tooltip("how fast is the fire growing")] [SerializeField]
        float growSpeed = 1f;

        /// <value>
        ///     Property <c>coolDownTime</c> represents the cooldown time after fire is extinguished
        /// </value>
        [Tooltip("the time it takes until the modul can catch fire again after it was extinguished")] [SerializeField]
        float coolDownTime = 20f;

        /// <value>
        ///     Property <c>damageFire</c> represents the amount of direct damage given by fire
        /// </value>
        [Header("Damage Settings")] [Tooltip("how much damage to health will occur")] [SerializeField]
        float damageFire = 1f;

        /// <value>
        ///     Property <c>damageFireBig</c> represents the amount of direct damage given by big fire
        /// </value>
        [Tooltip("how much damage to health will occur when fire is big")] [SerializeField]
        float damageFireBig = 2f;

        /// <value>
        ///     Property <c>state</c> represents the fire state
        /// </value>
        [Tooltip("current state of the fire")] [SerializeField, ShowOnly]
        State state;

        /// <value>
        ///     Property <c>value</c> represents the clamped value of fire between 0 - 100
        /// </value>
        [Tooltip("amount of fire")] [Range(0, 100f)] [SerializeField]
        float value;

        /// <value>
        ///     Property <c>attractors</c> represents the other modules which get affected by the fire
        /// </value>
        [Tooltip("which other modules are affected by the fire")] [SerializeField]
        FireAttractor[] attractors;

        /// <value>
        ///     Property <c>lastValue</c> represents the last fire value which was affected within a frame
        /// </value>
        float lastValue;

        /// <value>
        ///     Property <c>onFireChange</c> represents the on fire change action
        /// </value>
        event OnFireChange onFireChange;

        /// <value>
        ///     Property <c>coolDownLeft</c> represents the calculated time left after fire extinguishing
        /// </value>
        float coolDownLeft;

        /// <value>
        ///     Property <c>attractedModule</c> represents the vehicle module currently checked by an attractor
        /// </value>
        VehicleModule attractedModule;

        /// <summary>
        ///     The constructor of <c>VehicleModuleFire</c>
        ///     it handles the value
        /// </summary>
        public VehicleModuleFire() => lastValue = value;

        /// <summary>
        ///     This function is called when the script is loaded or a value is changed in the inspector (Called in the editor
        ///     only).
        /// </summary>
        public void OnValidate() => SetValue(GetValue());

        /// <summary>
        ///     The initialize function of Vehicle module fire. It subscribes the onFireChange event
        /// </summary>
        public void Init() => AddOnFireChangeListener(OnStateChange);

        /// <summary>
        /// Entering Off starts the cooldown. SetFire and SetFireBig require coolDownLeft to be
        /// exactly zero, which Update reaches through its clamp to 0.
        /// </summary>
        private void OnStateChange(VehicleModuleEventType type, State state)
        {
            //start the cooldown when the fire has been extinguished
            if (type == VehicleModuleEventType.Enter && state == State.Off) coolDownLeft = coolDownTime;
        }

        private void CheckStates()
        {
            // Outside play mode an unchanged value raises nothing, so OnValidate can run without
            // firing events. Each block below compares the band of lastValue (0, between 0 and
            // fireBigLimit, at or above fireBigLimit) with the band of value. At most one block
            // matches, and none matches when both values are in the same band.
            if (value == lastValue && !Application.isPlaying) return;

            //check if fire state is below 50 but below 0 in last frame
            if (value > 0 && value < fireBigLimit && lastValue <= 0)
            {
                state = State.Fire;

                // Listeners always get Exit of the old state before Enter of the new one.
                onFireChange?.Invoke(VehicleModuleEventType.Exit, State.Off);

                onFireChange?.Invoke(VehicleModuleEventType.Enter, State.Fire);
            }

            //check if fire state is above 50 but below 0 in last frame
            if (value > 0 && value >= fireBigLimit && lastValue <= 0)
            {
                state = State.FireBig;

                onFireChange?.Invoke(VehicleModuleEventType.Exit, State.Off);

                onFireChange?.Invoke(VehicleModuleEventType.Enter, State.FireBig);
            }

            //check if fire state is 0 but below 50 in last frame
            if (value <= 0f && lastValue > 0f && lastValue < fireBigLimit)
            {
                // Value has been clamped, so at or below 0 means exactly 0.
                state = State.Off;

                onFireChange?.Invoke(VehicleModuleEventType.Exit, State.Fire);

                onFireChange?.Invoke(VehicleModuleEventType.Enter, State.Off);
            }

            //check if fire state is 0 but above 50 in last frame
            if (value <= 0f && lastValue > 0f && lastValue >= fireBigLimit)
            {
                state = State.Off;

                onFireChange?.Invoke(VehicleModuleEventType.Exit, State.FireBig);

                onFireChange?.Invoke(VehicleModuleEventType.Enter, State.Off);
            }

            //check if fire state is above 50 but below 50 in last frame
            if (value >= fireBigLimit && lastValue > 0 && lastValue < fireBigLimit)
            {
                // Example with fireBigLimit 50: growing from 49.5 to 50.2 enters FireBig. A step
                // from 0 straight to 50 is handled by the Off-to-FireBig block instead.
                state = State.FireBig;

                onFireChange?.Invoke(VehicleModuleEventType.Exit, State.Fire);

                onFireChange?.Invoke(VehicleModuleEventType.Enter, State.FireBig);
            }

            //check if fire state is below 50 but above 50 in last frame
            if (value > 0 && value < fireBigLimit && lastValue > 0 && lastValue >= fireBigLimit)
            {
                state = State.Fire;

                onFireChange?.Invoke(VehicleModuleEventType.Exit, State.FireBig);

                onFireChange?.Invoke(VehicleModuleEventType.Enter, State.Fire);
            }
        }

        /// <summary>
        ///     This function returns current state of fire module if it is burning and/or with how many percentages.
        /// </summary>
        /// <returns>State</returns>
        public State GetState() => state;

        /// <summary>
        ///     This function returns clamped fire value between 0 and 100.
        /// </summary>
        /// <returns>float</returns>
        public float GetValue() => value;

        /// <summary>
        /// Clamp, then compare, then store. lastValue must still hold the previous value while
        /// CheckStates runs, otherwise no transition would ever be seen.
        /// </summary>
        private void SetValue(float amount)
        {
            // Example: 120 becomes 100, and -5 becomes 0, which counts as extinguished.
            value = Mathf.Clamp(amount, 0f, 100f);

            CheckStates();

            lastValue = value;
        }

        /// <summary>
        ///     This function sets the fire amount to 0 and stops the fire.
        /// </summary>
        public void StopFire() => SetValue(0f);

        /// <summary>
        ///     This function sets the module on fire with a given amont.
        ///     If the module already has fire or the cooldown has not ended, the function does nothing.
        /// </summary>
        public void SetFire()
        {
            //check if module is fired and is not on cooldown
            if (state == State.Off && coolDownLeft == 0f) SetValue(1);
        }

        /// <summary>
        ///     This function sets the module on fire with big burning intensity.
        ///     If the cooldown has not ended, the function does nothing.
        /// </summary>
        public void SetFireBig()
        {
            //check if module is not on cooldown
            if (coolDownLeft == 0f) SetValue(fireBigLimit);
        }

        /// <summary>
        ///     This function reduces the fire value of module by the given amount.
        /// </summary>
        /// <param name="amount">float</param>
        public void ReduceValue(float amount) => SetValue(value -= amount);

        /// <summary>
        ///     This function increases the fire value of module by the given amount.
        /// </summary>
        /// <param name="amount">float</param>
        public void IncreaseValue(float amount) => SetValue(value += amount);

        /// <summary>
        ///     This function adds a method to the onFireChangeListener.
        /// </summary>
        public void AddOnFireChangeListener(OnFireChange method) => onFireChange += method;

        /// <summary>
        ///     This function removes a method to the onFireChangeListener.
        /// </summary>
        public void RemoveOnFireChangeListener(OnFireChange method) => onFireChange -= method;

        /// <summary>
        ///     This function lets the fire grow, sets the damage to the vehicle module health and spreads the fire to the
        ///     attractors.
        /// </summary>
        /// <param name="health">VehicleModuleHealth</param>
        /// <param name="deltaTime">float</param>
        public void Update(VehicleModuleHealth health, float deltaTime)
        {
            //check if cooldown is still active
            if (coolDownLeft > 0) coolDownLeft = Mathf.Clamp(coolDownLeft - deltaTime, 0, coolDownTime);

            //check if health of module caused fire
            if (health.CausedFire()) SetFire();

            //check fire
            if (state != State.Off)
            {
                //check state FireBig, ReduceHealth because of fire
                if (state == State.FireBig)
                    health.ReduceValue(damageFireBig * deltaTime, false);
                else
                    health.ReduceValue(damageFire * deltaTime, false);

                //check fire amount of module and set other attractors to fire
                for (var i = 0; i < attractors.Length; i++)
                {
                    // This is checked on every Update while burning, so SetFire on the target is
                    // retried each frame. It only takes hold once that module is Off and off
                    // cooldown. With the default limit of 100, fire spreads only at full strength.
                    if (value >= attractors[i].attractorLimit)
                    {
                        // attractedModule is reused for every attractor and holds only the last
                        // one looked up.
                        attractedModule = API.Vehicle.GetControls(attractors[i].module);
                        // Inactive modules never catch fire from an attractor.
                        if (attractedModule.IsActive()) attractedModule.GetFire().SetFire();
                    }
                }

                //increase fire
                IncreaseValue(growSpeed * deltaTime);
            }
        }
    }
}
