/*
 * Hose module: a character inside its trigger presses take to have the rope planted on them, and
 * pressing again or a rope break releases it. While the rope is planted and the motor has energy,
 * each physics step drains motor energy and sprays water particles in the active player's look
 * direction. CheckWaterWaste watches motor energy while the rope is planted, raising waste start
 * and stop events on changes and a repeated no-energy indication while energy is empty. Once the
 * vehicle is ready, the module subscribes to the fire changes of every vehicle module and counts
 * burning modules to raise fire events.
 */
using UnityEngine;
using Alvitec.Toolset;
using Alvitec.RopeSystem;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleHydrant : VehicleModule
    {
        public Rope                                     rope;               // Reference to the vehicle's hydrant rope
        public LayerMask                                actors;             // Layer of players and rescue animals
        public float reduceEnergyMultiplier = 1f;     // How many water is wasted when the hydrant is in use

        public ParticleSystem                           waterParticle;      // Particle reference
        [FormerlySerializedAs("moduleCriticalStart")]
        public UnityEvent                               onMin1FireStarted;  // Vehicle event: fire found
        [FormerlySerializedAs("moduleCriticalStop")] public UnityEvent onNoFireLeft;     // Vehicle event: fire module is healthy
        public UnityEvent                               onWaterWaste;       // Vehicle event: starts to waste water
        public UnityEvent                               onWaterWasteStop;   // Vehicle event: stops wasting water
        public UnityEvent                               onNoEnergy;         // Vehicle event: no energy left

        private Character                               nearCharacter;      // Player that triggered the collider
        private Character                               activePlayer;       // Player curently using the module
        private VehicleMotor                            motor;              // Reference tot the motor module
        private VehicleModule[]                         modules;            // All aggregated vehicle modules

        private int                                     fireCounter;        // How many vehicle small fire modules are on fire
        private int                                     fireBigCounter;     // How many vehicle big fire modules are on fire

        /// <summary>
        /// Runs while the rope is planted; it is stopped and cleared in OnRopePlanted(false).
        /// </summary>
        private Coroutine                               checkWaterWasteRoutine;
        /// <summary>
        /// Runs only while the rope is planted and the motor has no energy.
        /// </summary>
        private Coroutine                               indicateNoEnergyRoutine;
        private YieldInstruction                        indicateNoEnergyYield;

        private bool                                    particleWaterIsPlaying;

        /// <summary>
        /// Particle module handle; assigning its z curve changes the velocity of the live water
        /// particle system.
        /// </summary>
        private ParticleSystem.VelocityOverLifetimeModule   velocityLeft;
        /// <summary>
        /// Constant-mode curve reused every step, with min and max set to the same value.
        /// </summary>
        private ParticleSystem.MinMaxCurve                  velocityRate    = new ParticleSystem.MinMaxCurve();


        #region Activity methods

        //Initializing proceeses
        private void Start()
        {
            // Interval between repeated no-energy indications.
            indicateNoEnergyYield = new WaitForSeconds(3);

            velocityLeft = waterParticle.velocityOverLifetime;
            velocityRate.mode = ParticleSystemCurveMode.Constant;

            // References
            motor = API.Vehicle.modules.motor;

            // Eventsubscribe
            rope.onRopePlanted += OnRopePlanted;
            // The rope events drive the water waste checks and the release on rope break.
            rope.onRopeBreak += OnRopeBreak;

            // Activate other modules
            StartCoroutine(GetAllModuleControls());
        }

        // Water spraying
        public override void FixedUpdate()
        {
            // Spraying runs only while the rope is planted; otherwise the particle is stopped
            // once.
            base.FixedUpdate();

            if (rope.IsPlanted())
            {
                // Water energy reducing
                if (motor.GetEnergy().GetValue() <= 0)
                {
                    if (particleWaterIsPlaying)
                    {
                        waterParticle.Stop();
                        particleWaterIsPlaying = false;
                    }
                }
                else
                {
                    // Drains reduceEnergyMultiplier units of energy per second from the motor;
                    // inside FixedUpdate, Time.deltaTime is the fixed step, so with multiplier 1
                    // and a 0.02 step, each step removes 0.02.
                    motor.GetEnergy().ReduceValue(reduceEnergyMultiplier * Time.deltaTime);
                    

                    // The spray velocity follows the active player's look direction: with motor
                    // velocity 2, looking left gives -(2-5) = 3 and looking right gives 2+5 = 7.
                    if (activePlayer.GetLookDirection().x < 0)
                    {
                        velocityRate.constantMin = -(API.Vehicle.modules.motor.GetVelocity() -5);
                        velocityRate.constantMax = velocityRate.constantMin;
                    }
                    else
                    {
                        velocityRate.constantMin = API.Vehicle.modules.motor.GetVelocity() + 5;
                        velocityRate.constantMax = velocityRate.constantMin;
                    }

                    velocityLeft.z = velocityRate;

                    // Play and Stop are called only on a change, tracked by
                    // particleWaterIsPlaying.
                    if (!particleWaterIsPlaying)
                    {
                        waterParticle.Play();
                        particleWaterIsPlaying = true;
                    }
                }
            }
            else
            {
                if (particleWaterIsPlaying)
                {
                    waterParticle.Stop();
                    particleWaterIsPlaying = false;
                }
            }

        }

        // Player detection
        private void OnTriggerEnter(Collider collider)
        {
            // Only solid colliders on the actors layers count; the Character is taken from the
            // collider's attached rigidbody.
            if (!collider.isTrigger && LayerTool.IsInLayer(actors, collider.gameObject.layer))
            {
                nearCharacter = collider.attachedRigidbody.GetComponent<Character>();

                // Removing before adding keeps a character from being subscribed twice when it
                // re-enters.
                nearCharacter.RemoveOnTakeListener(OnPressTake);
                nearCharacter.AddOnTakeListener(OnPressTake);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            if (!collider.isTrigger && LayerTool.IsInLayer(actors, collider.gameObject.layer))
            {
                // While the rope is planted, the listener stays, so the character carrying the
                // hose can still press take to release it after walking away.
                if (!rope.IsPlanted())
                {
                    nearCharacter.RemoveOnTakeListener(OnPressTake);
                }

                nearCharacter = null;
            }
        }
        #endregion

        public override void OnActivate()
        {
            // Before the module list is fetched, fetching also subscribes; afterwards only the
            // fire listeners are added again.
            if(modules == null)
            {
                StartCoroutine(GetAllModuleControls());
            }
            else
            {
                SetListener(true);
            }
        }

        public override void OnDeactivate()
        {
            StartCoroutine(IOnDeactivate());
        }


        private System.Collections.IEnumerator IOnDeactivate()
        {
            // Waits for the module list so SetListener has an array to walk, then removes the
            // listeners and clears the rope.
            while(modules == null)
            {
                yield return Waiter.waitForFixedUpdate;
            }

            SetListener(false);
            BreakRope();
        }

        #region Player spawning methods
        private void OnPressTake(Character character) 
        {
            // Pressing take while the rope is planted always clears it; the rope is taken off the
            // character only if that character holds this rope.
            if (rope.IsPlanted())
            {
                BreakRope();

                if (character.GetRope() == rope)
                {
                    character.RemoveRope(rope);

                    // A character that has left the trigger loses its listener here, because
                    // OnTriggerExit kept it while the rope was planted.
                    if (character != nearCharacter)
                    {
                        character.RemoveOnTakeListener(OnPressTake);
                    }
                    activePlayer = null;
                }
            }
            else if (character == nearCharacter)
            {
                // Plants the rope on the character with a fixed local offset and axis and the
                // character's current look direction, then marks the character as the active
                // player who steers the spray.
                rope.PlantRope(character.transform, character.GetCharacterBody(),
                    new Vector3(0F, 0F, 0.5f), new Vector3(1f, 0f, 0f), character.GetLookDirection(), false);
                character.SetRope(rope);
                activePlayer = character;
            }
        }

        #endregion     

        #region Rope methods
        // Clears the planted rope
        public void BreakRope()
        {
            rope.Clear();
        }

        #endregion

        #region Module controlling
        private System.Collections.IEnumerator GetAllModuleControls()
        {
            // Polls each physics step until the vehicle reports ready, so the module list is taken
            // only after the vehicle's start delay.
            while (!API.Vehicle.IsReady())
            {
                yield return Waiter.waitForFixedUpdate;
            }

            modules = API.Vehicle.GetAllControls();

            SetListener(true);
        }

        private void SetListener(bool state)
        {
            for (int i = 0; i < modules.Length; i++)
            {
                // Module fields left empty in VehicleModules come back as null and are skipped.
                if (modules[i] == null)
                {
                    continue;
                }

                if (state)
                {
                    modules[i].GetFire().AddOnFireChangeListener(OnFireChange);
                }
                else
                {
                    modules[i].GetFire().RemoveOnFireChangeListener(OnFireChange);
                }
            }
        }

        // What to do after a modules catch fire
        private void OnFireChange(VehicleModuleEventType type, VehicleModuleFire.State state)
        {
            // Only the Fire and FireBig states change the counts: Enter adds one and Exit removes
            // one. Other states change no count but still lead to one of the two events below.
            if (state == VehicleModuleFire.State.Fire)
            {
                if (type == VehicleModuleEventType.Enter)
                {
                    fireCounter++;
                }

                if (type == VehicleModuleEventType.Exit)
                {
                    fireCounter--;
                }
            }

            if (state == VehicleModuleFire.State.FireBig)
            {
                if (type == VehicleModuleEventType.Enter)
                {
                    fireBigCounter++;
                }

                if (type == VehicleModuleEventType.Exit)
                {
                    fireBigCounter--;
                }
            }

            // Light for fires
            if (fireCounter + fireBigCounter > 0)
            {
                // One of the two events fires on every callback, not only when the total crosses
                // zero; for example, a second fire entering raises onMin1FireStarted again.
                onMin1FireStarted.Invoke();
            }
            else
            {
                onNoFireLeft.Invoke();
            }
        }

        public bool IsSomethingOnFire()
        {
            return fireCounter + fireBigCounter > 0;
        }
        #endregion

        #region Water wast methods
        private void OnRopeBreak()
        {
            // Releasing through OnPressTake takes the same path as a manual release and takes the
            // rope off the active player.
            if (activePlayer != null)
            {
                OnPressTake(activePlayer);
            }
        }

        // Callback wheter or not the rope is planted
        private void OnRopePlanted(bool state)
        {
            if (state)
            {
                checkWaterWasteRoutine = StartCoroutine(CheckWaterWaste());
            }
            else
            {
                // Water wast stop
                if (checkWaterWasteRoutine != null)
                {
                    StopCoroutine(checkWaterWasteRoutine);
                    checkWaterWasteRoutine = null;
                }

                // Water waste stop is raised on every unplant, whether or not waste had started.
                onWaterWasteStop.Invoke();

                // No energy light
                if (indicateNoEnergyRoutine != null)
                {
                    StopCoroutine(indicateNoEnergyRoutine);
                    indicateNoEnergyRoutine = null;
                }
            }
        }


        // Check if the module is wasting water
        private System.Collections.IEnumerator CheckWaterWaste()
        {
            // hasEnergyLast starts false, so the first check with energy raises onWaterWaste, and
            // the first check without energy raises nothing.
            bool hasEnergy = false;
            bool hasEnergyLast = false;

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
                    onWaterWaste.Invoke();
                }

                if (!hasEnergy && hasEnergy != hasEnergyLast)
                {
                    onWaterWasteStop.Invoke();
                }

                // No energy light indicator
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
                    // Starts the repeated indication only once per empty period; energy returning
                    // stops it.
                    if (indicateNoEnergyRoutine == null)
                    {
                        indicateNoEnergyRoutine = StartCoroutine(IndicateNoEnergy());
                    }
                }

                hasEnergyLast = hasEnergy;

                yield return Waiter.waitForFixedUpdate;
            }
        }

        private System.Collections.IEnumerator IndicateNoEnergy()
        {
            // The first indication is immediate, and then it repeats every three seconds.
            while (enabled)
            {
                API.Vehicle.modules.motor.IndicateNoEnergy();
                onNoEnergy.Invoke();
                yield return indicateNoEnergyYield;
            }
        }
        #endregion
    }
}
