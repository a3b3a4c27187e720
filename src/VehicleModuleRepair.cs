using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;
using Alvitec.Toolset.UnitySerializables;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    ///     This class <c>VehicleModuleRepair</c> provides functionality to repair modules with certain triggers
    /// </summary>
    public sealed class VehicleModuleRepair : MonoBehaviour, ITriggerProxyTarget, IParticleCollisionProxy
    {
        /// <value>
        ///     Property <c>repairUnit</c> represents the amount of points that should be repaired per second.
        /// </value>
        [Header("Settings"), Tooltip("each repair particle will add health to the modul with this value / second")]
        [SerializeField]
        float repairUnit = 10;

        /// <value>
        ///     Property <c>extinguishUnit</c> represents the amount of points that should be extinguished from the fire.
        /// </value>
        [Tooltip(
            "each water particle will reduce fire by this value (30particle / seconds = 0.0333 | 0.333 = 10sek for 100%)")]
        [SerializeField]
        float extinguishUnit = 0.33333f;

        /// <value>
        ///     Property <c>onWaterHit</c> represents the event system of unity which is triggered when water hits the module
        ///     object.
        /// </value>
        [Header("Events"), Tooltip("trigger event if water hits smoke or fire")] [SerializeField]
        UnityEvent onWaterHit;

        /// <value>
        ///     Property <c>moduleReference</c> represents the vehicle module reference.
        /// </value>
        [Header("Settings"), Tooltip("which vehicle module should be affected?")] [SerializeField]
        VehicleModuleReference moduleReference;

        /// <value>
        ///     Property <c>hitboxesWater</c> represents an array of collider which triggers the water hit event.
        /// </value>
        [Header("References"), Tooltip("collider hitboxes for water particles")] [SerializeField]
        Collider[] hitboxesWater;

        /// <value>
        ///     Property <c>hitboxesRepair</c> represents array of collider which triggers the repairs on the module object.
        /// </value>
        [Tooltip("collider hitboxes for repair interaction")]
        [SerializeField] Collider[] hitboxesRepair;

        /// <value>
        ///     Property <c>smokeParticle</c> represents the smoke particle of this module damage object.
        /// </value>
        [Tooltip("smoke particle system")] [FormerlySerializedAs("smoke")] [SerializeField]
        ParticleSystem smokeParticle;

        /// <value>
        ///     Property <c>fireParticle</c> represents the flame particle object of this module damage object.
        /// </value>
        [Tooltip("fire particle system")] [FormerlySerializedAs("fire")] [SerializeField]
        ParticleSystem fireParticle;

        /// <value>
        ///     Property <c>fireBigParticle</c> represents the big flame particle object of this module damage object.
        /// </value>
        [Tooltip("bigFire particle system")] [SerializeField]
        ParticleSystem fireBigParticle;

        /// <value>
        ///     Property <c>damagedParticle</c> represents the particle object which is played when the module damage object
        ///     is damaged.
        /// </value>
        [Tooltip("damaged particle system")] [SerializeField]
        ParticleSystem damagedParticle;

        /// <value>
        ///     Property <c>defectParticle</c> represents the particle object which is played when the module damage object
        ///     is defect.
        /// </value>
        [Tooltip("defect particle system")] [SerializeField]
        ParticleSystem defectParticle;

        /// <value>
        ///     Property <c>onHealthReduceParticle</c> represents particle system which is emitted everytime tha module on
        ///     healthReduce
        /// </value>
        [Tooltip("when health get reduced emit this particle")] [SerializeField]
        ParticleSystem onHealthReduceParticle;

        /// <value>
        ///     Property <c>onHealthReduceMultiplier</c> represents the emitted amount when module on healthReduce
        /// </value>
        [Tooltip("each water particle will reduce fire by this value (30particle / seconds = 0.0333 | 0.333 = 10sek for 100%)")]
        [SerializeField]
        float onHealthReduceMultiplier = 1f;

        /// <value>
        ///     Property <c>module</c> represents the data of the damaged vehicle module
        /// </value>
        VehicleModule module;

        /// <value>
        ///     Property <c>reduceHealthAmountCounter</c> represents counter for module healthReduce for accumulating amount
        /// </value>
        float reduceHealthAmountCounter;

        /// <value>
        ///     Property <c>repairRoutine</c> represents repair coroutine
        /// </value>
        Coroutine repairRoutine;

        /// <summary>
        /// Both hitbox sets start disabled. Water hitboxes are switched by fire changes, and repair
        /// hitboxes by leaving or reaching full health.
        /// </summary>
        void Awake()
        {
            //disable not needed hitboxes
            SetHitboxesActive(hitboxesWater, false);
            // Repair hitboxes stay off until the full event raises Exit, that is until health
            // drops below 100 after being at 100.
            SetHitboxesActive(hitboxesRepair, false);

            //Ignore hitboxes collisions
            IgnoreHitboxTypes();
        }

        void Start()
        {
            // OnParticleCollisionProxy and Repair dereference module, so they rely on Start having
            // run.
            module = API.Vehicle.GetControls(moduleReference);

            //register the handlers with the module's health and fire state changes
            module.GetHealth().AddOnHealthFullListener(OnHealthFull);
            module.GetHealth().AddOnHealthReduceListener(OnHealthReduce);
            module.GetHealth().AddOnHealthChangeListener(OnHealthChange);
            module.GetFire().AddOnFireChangeListener(OnFireChange);
        }

        /// <summary>
        /// Only Damaged and Defect drive particles; Working, Broken and Full are ignored.
        /// </summary>
        void OnHealthChange(VehicleModuleEventType type, VehicleModuleHealth.State state)
        {
            if (state == VehicleModuleHealth.State.Damaged) SetDamaged(type == VehicleModuleEventType.Enter);
            if (state == VehicleModuleHealth.State.Defect) SetDefect(type == VehicleModuleEventType.Enter);
        }

        void OnFireChange(VehicleModuleEventType type, VehicleModuleFire.State state)
        {
            // Smoke plays when the fire leaves Off and stops when it returns to Off.
            if (state == VehicleModuleFire.State.Off) SetSmoke(type == VehicleModuleEventType.Exit);
            if (state == VehicleModuleFire.State.Fire) SetFire(type == VehicleModuleEventType.Enter);
            if (state == VehicleModuleFire.State.FireBig) SetFireBig(type == VehicleModuleEventType.Enter);
        }


        #region Trigger Events

        /// <summary>
        ///     Unity event function which is used to trigger the repairs of the vehicle module with the player interaction.
        /// </summary>
        /// <param name="collider">the collider of the player interaction for the vehicle module</param>
        public void OnTriggerEnterProxy(Collider collider)
        {
            //stop current repairRoutine
            if (repairRoutine != null) StopCoroutine(repairRoutine);

            //trigger the routine repair
            repairRoutine = StartCoroutine(Repair(collider));
        }

        /// <summary>
        ///     Unity event function which is used to stop the repairs of the vehicle module with the player interaction.
        /// </summary>
        /// <param name="collider">the collider of the player interaction for the vehicle module</param>
        public void OnTriggerExitProxy(Collider collider)
        {
            //stop current repairRoutine
            if (repairRoutine != null) StopCoroutine(repairRoutine);
        }

        /// <summary>
        ///     Unity event function which is used to reduce the fire of the vehicle module when water particles hit it.
        /// </summary>
        /// <param name="other">the game object of the colliding particle system</param>
        public void OnParticleCollisionProxy(GameObject other)
        {
            //check if module has fire and then reduce the fire value
            if (module.GetFire().GetState() != VehicleModuleFire.State.Off)
            {
                // Example with the default 0.33333 and 30 hitting particles per second: this
                // removes about 10 per second, so a full fire of 100 takes around 10 seconds. It
                // takes longer while the fire keeps growing by growSpeed.
                module.GetFire().ReduceValue(extinguishUnit);

                //invoke onWaterhitEvent
                onWaterHit.Invoke();
            }
        }

        #endregion

        /// <summary>
        ///     This function ignores the collistions of water hitbox and repair box.
        /// </summary>
        void IgnoreHitboxTypes()
        {
            //iterate through all the repair hitboxes
            for (var x = 0; x < hitboxesRepair.Length; x++)
            {
                //iterate through all the water hitboxes
                for (var y = 0; y < hitboxesWater.Length; y++)
                {
                    //ignore collision and rigibody collisions too
                    Physics.IgnoreCollision(hitboxesRepair[x], hitboxesWater[y]);
                }
            }
        }

        /// <summary>
        ///     This IEnumerator function will update the health status of the damaged module if repiaring is inprogress.
        /// </summary>
        IEnumerator Repair(Collider collider)
        {
            //repair module -> while collider && hitboxComponent is enabled
            while (hitboxesRepair[0].enabled && collider.enabled)
            {
                //check if the vehicle module is currently not caused by any fires
                if (module.GetFire().GetState() == VehicleModuleFire.State.Off)
                {
                    // Health is only restored while the module is not burning, but the loop keeps
                    // running meanwhile.
                    var currentValue = module.GetHealth().GetValue();
                    // fixedDeltaTime matches the per-physics-step wait below. repairUnit 10 with a
                    // 0.02 step adds 0.2 per step, or 10 per second.
                    var repairStep = repairUnit * Time.fixedDeltaTime;

                    //snap get-health to 100 once the damaged limit is reached
                    if (currentValue + repairStep >= module.GetHealth().GetDamagedLimit())
                    {
                        // Once the next step would reach damagedLimit, repair pauses and then
                        // jumps straight to 100 instead of climbing further.
                        yield return Waiter.waitFor2Second;
                        // Reaching 100 raises Enter on the full event, which disables the repair
                        // hitboxes and so ends this loop.
                        module.GetHealth().SetValue(100f);
                    }
                    else
                    {
                        //normal repairs
                        module.GetHealth().IncreaseValue(repairUnit * Time.fixedDeltaTime);
                    }
                }

                // Runs once per physics step. The loop ends when the first repair hitbox or the
                // touching collider is disabled, so at least one repair hitbox is required.
                yield return Waiter.waitForFixedUpdate;
            }

            OnTriggerExitProxy(collider);
        }

        /// <summary>
        ///     This function handles the action when onHealth becomes full. It disables the hitboxes of repair when health is
        ///     already full.
        /// </summary>
        public void OnHealthFull(VehicleModuleEventType type)
        {
            //enable repair if full health is not reached
            if (type == VehicleModuleEventType.Exit) SetHitboxesActive(hitboxesRepair, true);

            //disable repair if full health has been reached
            if (type == VehicleModuleEventType.Enter) SetHitboxesActive(hitboxesRepair, false);
        }

        /// <summary>
        ///     This function handles emitionon reduce module health particles.
        ///     The particle amount to emit depents from amount param, modified by onHealthReduceMultiplier.
        ///     Special case for amounts below 1: amounts are accumulated, once the accumulation reaches 1, emit with an
        ///     amount of 1
        /// </summary>
        public void OnHealthReduce(float amount)
        {
            if (onHealthReduceParticle != null)
            {
                //accumulating module emitting for amounts<1
                if (amount < 1f)
                {
                    // Amounts below 1 only accumulate until the counter reaches 1; the call after
                    // that emits exactly 1 and drops its own amount. Example: 0.4 three times
                    // reaches 1.2 without emitting, and a fourth call emits 1 and resets. Amounts
                    // of 1 or more emit directly and leave the counter untouched.
                    if (reduceHealthAmountCounter < 1f)
                    {
                        reduceHealthAmountCounter += amount;
                        return;
                    }
                    amount = 1f;
                    reduceHealthAmountCounter = 0f;
                }
            
                // Mathf.RoundToInt rounds halves to even, so 2.5 emits 2 and 3.5 emits 4. A
                // product below 0.5 emits nothing.
                onHealthReduceParticle.Emit(Mathf.RoundToInt(amount * onHealthReduceMultiplier));
            }
        }

        /// <summary>
        ///     This function handles the play/stop of the module's smoke particle.
        /// </summary>
        public void SetSmoke(bool state)
        {
            if (state)
                smokeParticle.Play();
            else
                smokeParticle.Stop();
        }

        /// <summary>
        ///     This function handles the play/stop of the module's fire particle.
        /// </summary>
        public void SetFire(bool state)
        {
            if (state)
                fireParticle.Play();
            else
                fireParticle.Stop();

            // The fire sets its new state before raising events, so GetState here already reflects
            // the change.
            HandleHitboxesWater();
        }

        /// <summary>
        ///     This function handles the play/stop of the module's big fire particle.
        /// </summary>
        public void SetFireBig(bool state)
        {
            if (state)
                fireBigParticle.Play();
            else
                fireBigParticle.Stop();

            HandleHitboxesWater();
        }

        /// <summary>
        ///     This function handles the play/stop of the module's damage particle.
        /// </summary>
        public void SetDamaged(bool state)
        {
            if (state)
                damagedParticle.Play();
            else
                damagedParticle.Stop();
        }

        /// <summary>
        ///     This function handles the play/stop of the module's defect particle.
        /// </summary>
        public void SetDefect(bool state)
        {
            if (state)
                defectParticle.Play();
            else
                defectParticle.Stop();
        }

        /// <summary>
        ///     Sets all the colliders to be enabled or disabled depending on the state of boolean.
        /// </summary>
        /// <param name="hitboxes">Array of colliders to be enabled or disabled</param>
        void SetHitboxesActive(Collider[] hitboxes, bool state)
        {
            for (var i = 0; i < hitboxes.Length; i++) hitboxes[i].enabled = state;
        }

        /// <summary>
        ///     This function checks the fire state and enable or disable the hitboxes of water hit.
        /// </summary>
        void HandleHitboxesWater()
        {
            // Water hitboxes are on for both Fire and FireBig.
            if (module.GetFire().GetState() == VehicleModuleFire.State.Off)
                SetHitboxesActive(hitboxesWater, false);
            else
                SetHitboxesActive(hitboxesWater, true);
        }
    }
}
