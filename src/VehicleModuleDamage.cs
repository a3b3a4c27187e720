using System;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    ///     class <c>VehicleModuleDamage</c>
    ///     holds the static values for the damaged module
    ///     damage & fire
    /// </summary>
    [Serializable]
    public sealed class VehicleModuleDamage
    {
        /// <summary>
        ///     this <c>enum</c> gives information on how the health should be damaged
        /// </summary>
        public enum DamgeMode
        {
            ReduceHealth,
            SetToDamaged,
            SetToDefect,
            Disabled
        }

        /// <summary>
        ///     this <c>enum</c> gives information on who the spark should act
        /// </summary>
        public enum FireMode
        {
            StartFire,
            StartBigFire,
            Disabled
        }

        
        /// <value>
        ///     Property <c>module</c> represents the reference of the damaged vehicle module
        /// </value>
        public VehicleModuleReference module;

        /// <value>
        ///     Property <c>damageAmount</c> represents the damage amount of the damaged vehicle module
        /// </value>
        [FormerlySerializedAs("amount")] public float damageAmount;

        /// <value>
        ///     Property <c>fire</c> represents the stiate of the damaged vehicle module
        /// </value>
        public FireMode fireMode = FireMode.Disabled;

        /// <value>
        ///     Property <c>mode</c> represents the damage mode of the vehicle module
        /// </value>
        [FormerlySerializedAs("mode")] public DamgeMode damageMode = DamgeMode.Disabled;

        /// <summary>
        ///     This function handles damages for the controller
        /// </summary>
        public void ApplyDamage()
        {
            // Without a vehicle nothing is applied, neither the damage nor the fire.
            if (API.Vehicle == null) return;

            // Disabled has no case, so health is left unchanged; the fire mode below is still
            // handled.
            switch (damageMode)
            {
                case DamgeMode.ReduceHealth:
                    // ReduceValue runs with its default causeFire, so this damage can also roll a
                    // fire that the module's fire picks up on its next Update.
                    API.Vehicle.GetControls(module).GetHealth().ReduceValue(damageAmount);
                    break;
                case DamgeMode.SetToDamaged:
                    API.Vehicle.GetControls(module).GetHealth().SetDamaged();
                    break;
                case DamgeMode.SetToDefect:
                    API.Vehicle.GetControls(module).GetHealth().SetDefect();
                    break;
            }

            // SetFire does nothing while the module already burns or is on cooldown; SetFireBig
            // only checks the cooldown.
            switch (fireMode)
            {
                case FireMode.StartFire:
                    API.Vehicle.GetControls(module).GetFire().SetFire();
                    break;
                case FireMode.StartBigFire:
                    API.Vehicle.GetControls(module).GetFire().SetFireBig();
                    break;
            }
        }
    }
}
