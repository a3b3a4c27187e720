/*
 * A vehicle module that lets a nearby character take a rope from the station and plant it. While
 * the rope is planted and the motor has energy, it enables a repair collider that a trigger proxy
 * reports into. Each static collider that enters starts a coroutine that drains motor energy every
 * fixed step until that collider is disabled. It separately counts how many of its listed modules
 * are Damaged, Defect or Broken, and raises damage or no-damage events from those counts. A second
 * coroutine watches motor energy while the rope is planted, firing empty and restored events on
 * each change and repeating a no-energy warning.
 */
using UnityEngine;
using UnityEngine.Events;

using Alvitec;
using Alvitec.RopeSystem;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleRepairStation : VehicleModule, ITriggerProxyTarget
    {
        /// <summary>
        /// Only non-trigger colliders on these layers count as characters entering the station's
        /// own trigger.
        /// </summary>
        [SerializeField, Header("Settings")]
        private LayerMask actors;
        /// <summary>
        /// Scaled by Time.fixedDeltaTime in Repair, so 1 with a 0.02 s fixed step removes 0.02
        /// energy per step.
        /// </summary>
        [SerializeField, Tooltip("This amount of energy will be wasted per Second")]
        private float energyWaste = 1f;
        /// <summary>
        /// Written into the motor setting's damagedMaxSpeed on activation, and in Start unless the
        /// module starts deactivated.
        /// </summary>
        [SerializeField]
        private float maxVehicleSpeedOnDamage = 25f;
        /// <summary>
        /// Modules whose health states feed the damage counters; null entries are skipped.
        /// </summary>
        [SerializeField]
        private VehicleModule[] modules;

        [SerializeField, Header("Events")]
        private VehhicleRepairStationEvents events;

        [SerializeField, Header("References")]
        private Rope rope;
        /// <summary>
        /// Enabled only while the rope is planted and motor energy is above zero; Repair ends once
        /// its collider is disabled.
        /// </summary>
        [SerializeField]
        private Collider repairCollider;
        [SerializeField]
        private ParticleSystem repairIdleParticle;
        [SerializeField]
        private ParticleSystem repairParticle;
        /// <summary>
        /// When null or reporting a fire, TriggerDamageCheck raises no events.
        /// </summary>
        [SerializeField]
        private VehicleHydrant hydrant;

        /// <summary>
        /// Character currently inside the station trigger; only this one can plant the rope.
        /// </summary>
        private Character nearCharacter;
        /// <summary>
        /// Character holding the planted rope; cleared whenever the rope is taken away.
        /// </summary>
        private Character activeCharacter;
        private VehicleMotor motor;

        /// <summary>
        /// Number of listed modules in each state, raised on Enter and lowered on Exit, reset and
        /// recounted by RegisterOnHealthChangeListeners.
        /// </summary>
        private int damagedCounter = 0;
        private int defectCounter = 0;
        private int brokenCounter = 0;

        /// <summary>
        /// Coroutine handles are null when not running, which keeps each routine from being started
        /// twice.
        /// </summary>
        private Coroutine checkRepairUnitWasteRoutine;
        private Coroutine repairRoutine;
        private Coroutine indicateNoEnergyRoutine;
        private YieldInstruction indicateNoEnergyYield;

        /// <summary>
        /// Mirrors the idle particle state so Play and Stop run once per change rather than every
        /// fixed step.
        /// </summary>
        private bool particleRepairIsPlaying;

        /// <summary>
        /// Re-registering resets and recounts the damage counters before the speed cap is
        /// reapplied.
        /// </summary>
        public override void OnActivate()
        {
            RegisterOnHealthChangeListeners(true);
            motor = API.Vehicle.modules.motor;
            motor.GetSetting().damagedMaxSpeed = maxVehicleSpeedOnDamage;
        }

        public override void OnDeactivate()
        {
            RegisterOnHealthChangeListeners(false);
        }

        /// <summary>
        /// Only entering Defect matters here: the station takes its rope from the character holding
        /// it.
        /// </summary>
        void OnHealthChangeRepairStation(VehicleModuleEventType type, VehicleModuleHealth.State state)
        {
            if(state == VehicleModuleHealth.State.Defect && type == VehicleModuleEventType.Enter)
            {
                if(activeCharacter != null)
                {
                    RemoveRopeFromCharacter(activeCharacter);
                }
                
            }
        }

        private void Start()
        {
            // Created once and reused by every IndicateNoEnergy loop, giving a 3 s repeat.
            indicateNoEnergyYield = new WaitForSeconds(3f);
            motor = API.Vehicle.modules.motor;
            rope.onRopePlanted += OnRopePlanted;

            RegisterOnHealthChangeListeners(true);

            // A module that starts deactivated gets the speed cap later from OnActivate.
            if (!IsDeactivatedOnStart())
            {
                motor.GetSetting().damagedMaxSpeed = maxVehicleSpeedOnDamage;
            }

            GetHealth().AddOnHealthChangeListener(OnHealthChangeRepairStation);
        }

        public override void FixedUpdate()
        {
            // The base module update runs first; the rest only drives the repair collider and idle
            // particle.
            base.FixedUpdate();
            if (rope.IsPlanted())
            {
                // Empty energy disables the repair collider, which also ends any running Repair
                // loop on its next step.
                if (motor.GetEnergy().GetValue() <= 0)
                {
                    if (particleRepairIsPlaying)
                    {
                        repairIdleParticle.Stop();
                        particleRepairIsPlaying = false;
                    }
                    repairCollider.enabled = false;
                }
                else
                {
                    repairCollider.enabled = true;
                    if (!particleRepairIsPlaying)
                    {
                        repairIdleParticle.Play();
                        particleRepairIsPlaying = true;
                    }
                }
            }
            else if (particleRepairIsPlaying)
            {
                repairIdleParticle.Stop();
                particleRepairIsPlaying = false;
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            // Removing before adding keeps a character that re-enters from being subscribed twice.
            // Expects the collider's attached Rigidbody to carry a Character.
            if (!collider.isTrigger && LayerTool.IsInLayer(actors, collider.gameObject.layer))
            {
                nearCharacter = collider.attachedRigidbody.GetComponent<Character>();
                nearCharacter.RemoveOnTakeListener(OnCharacterTake);
                nearCharacter.AddOnTakeListener(OnCharacterTake);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            if (!collider.isTrigger && LayerTool.IsInLayer(actors, collider.gameObject.layer))
            {
                // While the rope is planted the take listener stays, so the holder can still press
                // take to drop the rope after walking away.
                if (!rope.IsPlanted() && nearCharacter != null)
                {
                    nearCharacter.RemoveOnTakeListener(OnCharacterTake);
                }
                nearCharacter = null;
            }
        }

        /// <summary>
        /// Colliders carrying a Rigidbody are ignored, so only static colliders start a repair. A
        /// running Repair is replaced, so at most one drains energy at a time.
        /// </summary>
        public void OnTriggerEnterProxy(Collider collider)
        {
            if (collider.GetComponent<Rigidbody>() != null)
            {
                return;
            }

            if (!repairParticle.isPlaying)
            {
                repairParticle.Play();
            }

            if (repairRoutine != null)
            {
                StopCoroutine(repairRoutine);
            }
            repairRoutine = StartCoroutine(Repair(collider));
        }

        public void OnTriggerExitProxy(Collider collider)
        {
            if (collider.GetComponent<Rigidbody>() != null)
            {
                return;
            }

            if (repairParticle.isPlaying)
            {
                repairParticle.Stop();
            }

            // onStopRepair fires only when a repair was running, so an exit with no repair raises
            // no stop event.
            if (repairRoutine != null)
            {
                StopCoroutine(repairRoutine);
                repairRoutine = null;
                events.onStopRepair.Invoke();
            }
        }

        /// <summary>
        /// Drains energy every fixed step while the collider stays enabled. The handle is cleared
        /// before OnTriggerExitProxy runs, so that call only stops the particle and onStopRepair
        /// fires once.
        /// </summary>
        private System.Collections.IEnumerator Repair(Collider collider)
        {
            events.onStartRepair.Invoke();
            while (collider.enabled)
            {
                motor.GetEnergy().ReduceValue(energyWaste * Time.fixedDeltaTime);
                yield return Waiter.waitForFixedUpdate;
            }
            repairRoutine = null;
            events.onStopRepair.Invoke();
            OnTriggerExitProxy(collider);
        }

        private void OnCharacterTake(Character character)
        {
            // A planted rope makes any subscribed character's take press release it, even one that
            // has left the trigger.
            if (rope.IsPlanted())
            {
                RemoveRopeFromCharacter(character);
                return;
            }
            // Planting needs the pressing character to be the one in the trigger and the station
            // to be neither Broken nor Defect.
            if (character == nearCharacter && GetHealth().GetState() != VehicleModuleHealth.State.Broken && GetHealth().GetState() != VehicleModuleHealth.State.Defect)
            {
                rope.PlantRope(character.transform, character.GetCharacterBody(), new Vector3(0, 0, 0.5f), new Vector3(1, 0, 0), character.GetLookDirection() + new Vector3(0, 180f, 0), false);
                character.SetRope(rope);
                activeCharacter = character;
            }
        }

        /// <summary>
        /// The rope is cleared first. The character is detached only if it holds this rope. A
        /// character still in the trigger keeps its listener so it can take the rope again.
        /// </summary>
        private void RemoveRopeFromCharacter(Character character)
        {
            BreakRope();
            if (character.GetRope() == rope)
            {
                character.RemoveRope(rope);
                if (character != nearCharacter)
                {
                    character.RemoveOnTakeListener(OnCharacterTake);
                }
            }
            activeCharacter = null;
        }

        /// <summary>
        /// Planting starts one energy watch and raises onTake. Releasing stops the watch, the
        /// repair particle and any no-energy warning. Either way, empty energy then raises
        /// onEnergyEmpty.
        /// </summary>
        private void OnRopePlanted(bool state)
        {
            if (state)
            {
                if (checkRepairUnitWasteRoutine == null)
                {
                    checkRepairUnitWasteRoutine = StartCoroutine(CheckRepairUnitWaste());
                }
                events.onTake.Invoke();
            }
            else
            {
                if (checkRepairUnitWasteRoutine != null)
                {
                    StopCoroutine(checkRepairUnitWasteRoutine);
                    checkRepairUnitWasteRoutine = null;
                    if (repairParticle.isPlaying)
                    {
                        repairParticle.Stop();
                    }
                }

                if (indicateNoEnergyRoutine != null)
                {
                    StopCoroutine(indicateNoEnergyRoutine);
                    indicateNoEnergyRoutine = null;
                }

                events.onRelease.Invoke();
            }

            if (motor.GetEnergy().GetValue() <= 0)
            {
                events.onEnergyEmpty.Invoke();
            }
        }

        /// <summary>
        /// Each Enter or Exit of the three tracked states adjusts one counter; the damage check
        /// runs after every change, tracked or not.
        /// </summary>
        private void OnHealthChange(VehicleModuleEventType type, VehicleModuleHealth.State state)
        {
            //DAMAGED
            if (state == VehicleModuleHealth.State.Damaged)
            {
                if (type == VehicleModuleEventType.Enter)
                {
                    damagedCounter++;
                }
                if (type == VehicleModuleEventType.Exit)
                {
                    damagedCounter--;
                }
            }

            //DEFECT
            if (state == VehicleModuleHealth.State.Defect)
            {
                if (type == VehicleModuleEventType.Enter)
                {
                    defectCounter++;
                }

                if (type == VehicleModuleEventType.Exit)
                {
                    defectCounter--;
                }
            }

            //BROKEN
            if (state == VehicleModuleHealth.State.Broken)
            {
                if (type == VehicleModuleEventType.Enter)
                {
                    brokenCounter++;
                }
                if (type == VehicleModuleEventType.Exit)
                {
                    brokenCounter--;
                }
            }

            TriggerDamageCheck();
        }

        /// <summary>
        /// Seeds the counters from each module's current state, since the listeners only report
        /// later transitions.
        /// </summary>
        public void StartUpDamageCheck(VehicleModuleHealth health)
        {
            if(health.GetState() == VehicleModuleHealth.State.Broken)
            {
                brokenCounter++;
            }
            if (health.GetState() == VehicleModuleHealth.State.Defect)
            {
                defectCounter++;
            }
            if(health.GetState() == VehicleModuleHealth.State.Damaged)
            {
                damagedCounter++;
            }
        }

        /// <summary>
        /// The hydrant check comes first, then the station must be enabled and its object active.
        /// Example: one Damaged and one Broken module give a sum of 2, so onMin1Damaged fires.
        /// </summary>
        public void TriggerDamageCheck()
        {
            if (hydrant == null || hydrant.IsSomethingOnFire())
            {
                return;
            }

            if (!enabled || !gameObject.activeSelf)
            {
                return;
            }

            if (damagedCounter + defectCounter + brokenCounter > 0)
            {
                events.onMin1Damaged.Invoke();
            }
            else
            {
                TriggerOnNoDamageLeft();
            }
        }

        /// <summary>
        /// Also gated on enabled and active, because it can be called from outside as well as from
        /// TriggerDamageCheck.
        /// </summary>
        public void TriggerOnNoDamageLeft()
        {
            if (!enabled || !gameObject.activeSelf)
            {
                return;
            }
            events.onNoDamagedLeft.Invoke();
        }

        private void RegisterOnHealthChangeListeners(bool state)
        {
            // Counters are zeroed in both branches, so registering recounts from scratch and
            // unregistering leaves them at zero.
            damagedCounter = defectCounter = brokenCounter = 0;
            for (int i = 0; i < modules.Length; i++)
            {
                if (modules[i] == null)
                {
                    continue;
                }

                if (state)
                {
                    StartUpDamageCheck(modules[i].GetHealth());
                    modules[i].GetHealth().AddOnHealthChangeListener(OnHealthChange);
                }
                else
                {
                    modules[i].GetHealth().RemoveOnHealthChangeListener(OnHealthChange);
                }
            }

            if (state)
            {
                TriggerDamageCheck();
            }
        }

        /// <summary>
        /// Fires events only on changes. hasEnergyLast starts true, so empty energy on the first
        /// step raises onEnergyEmpty, while starting with energy raises nothing. While empty it
        /// keeps one IndicateNoEnergy running and stops it once energy returns. The loop ends when
        /// the component is disabled.
        /// </summary>
        private System.Collections.IEnumerator CheckRepairUnitWaste()
        {
            bool hasEnergy = false;
            bool hasEnergyLast = true;

            while (enabled)
            {
                if (API.Vehicle.modules.motor.GetEnergy().GetValue() > 0)
                {
                    hasEnergy = true;
                }
                else
                {
                    hasEnergy = false;
                }

                if (hasEnergy && hasEnergy != hasEnergyLast)
                {
                    events.onEnergyRestored.Invoke();
                }

                if (!hasEnergy && hasEnergy != hasEnergyLast)
                {
                    if (repairParticle.isPlaying)
                    {
                        repairParticle.Stop();
                    }

                    events.onEnergyEmpty.Invoke();
                }

                if (hasEnergy)
                {
                    if (indicateNoEnergyRoutine != null)
                    {
                        StopCoroutine(indicateNoEnergyRoutine);
                        indicateNoEnergyRoutine = null;
                    }
                }
                else
                {
                    if (indicateNoEnergyRoutine == null)
                    {
                        indicateNoEnergyRoutine = StartCoroutine(IndicateNoEnergy());
                    }
                }

                hasEnergyLast = hasEnergy;
                yield return Waiter.waitForFixedUpdate;
            }

            checkRepairUnitWasteRoutine = null;
        }

        /// <summary>
        /// Warns at once, then again every 3 s, until stopped or the component is disabled.
        /// </summary>
        private System.Collections.IEnumerator IndicateNoEnergy()
        {
            while (enabled)
            {
                API.Vehicle.modules.motor.IndicateNoEnergy();
                events.onNoEnergy.Invoke();
                yield return indicateNoEnergyYield;
            }
        }

        /// <summary>
        /// Clearing the rope also ends the link to whichever character holds it.
        /// </summary>
        public void BreakRope()
        {
            rope.Clear();
        }
    }
}
