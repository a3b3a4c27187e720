/*
 * Central vehicle component that holds the front and back parts, the pivot, the health system and
 * every module, and hands them out through getters and an enum-based lookup. Awake freezes both
 * parts' physics and subscribes to save-game loading and to its own construction-hit event. Start
 * waits initDelay, then marks the vehicle ready and raises onVehicleReady; unless a save is
 * loading, it also unfreezes the parts and applies the start cover state. FixedUpdate turns motor
 * speed into start and stop events, and applies zoom input latched in Update to the front cover.
 * External moves, idle pushes and hit reactions feed forces into the part rigidbodies or the
 * motor.
 */
using Alvitec.AnimationSystem;
using UnityEngine;
using Alvitec.Toolset;
using Alvitec.RopeSystem;
using System.Collections;
using System;
using Alvitec.FarLoneSails.SaveGame;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    // Sealed class for grouping vehicle modules
    [Serializable] public sealed class VehicleModules
    {
        /// <summary>
        /// Filled in the inspector; GetControls maps each VehicleModuleReference value to one of
        /// these fields, and a field left empty comes back as null from that lookup.
        /// </summary>
        public VehicleMotor motor;
        public VehicleSail sail;

        public VehicleLift lift;
        public VehicleOven oven;
        public VehicleHydrant hydrant;

        public VehicleLeash leashBack;
        public VehicleLeash leashFront;
        public VehicleRamp ramp;

        public VehicleLight frontLight;
        public VehicleCabin cabin;
        public VehicleItemCollector itemCollector;
        public VehicleMotorUpgrade motorUpgrade;
        public VehicleRepairStation repairStation;
    }

    // Sealed class for containing in all aggregated modules
    public sealed class Vehicle : MonoBehaviour
    {
        public event OnVehicleReady     onVehicleReady;        // Invoked once after the initialisation delay
        public event OnHitConstruction  onHitConstruction;     // Invoked for checking if vehicle shuld be slow down
        public event OnVehicleMove      onVehicleMove;          // Invoked when the vehicle starts or stops moving
        /// <summary>
        /// Raised with the new state each time SetFrontCover actually applies a state to the parts,
        /// so not for calls held back while the zoom-out input is held.
        /// </summary>
        public event OnVehicleSetFrontCover onVehicleSetFrontCover;
        /// <summary>
        /// Raised from Move when horizontal force arrives while the motor brakes are on; it is
        /// private, so outside code subscribes through the listener methods at the end of the
        /// class.
        /// </summary>
        private event OnForceWithBrakesOn onForceWithBrakesOn;

        [SerializeField] private float initDelay = 0.1f;                 // Delay before initalisation the awake logic; 0.1 is recommended
        [Header("Settings")]
        [SerializeField] private bool frontCoverOnStart;

        [Header("Events")]
        [SerializeField] private UnityEvent onPostLoading;   // Invoked after post loading in save game loading processes

        [Header("References")]
        [SerializeField] private VehicleHealth health;             // Vehicle main health system; references all vehicle modules
        [SerializeField] private VehiclePartFront front;           // Reference to front vehicle part
        [SerializeField] private VehiclePartBack back;             // Reference to back vehicle part
        [SerializeField] private Transform pivot;                  // Pivot of the vehicle; useful for animations or rotations
        [SerializeField] private VehicleHitState[] hitStates;      // Reactions on hitting a construction, per speed range

        public VehicleModules modules;        // Aggregated vehicle modules

        private bool isReady;                                   // True as soon all awake logic was called for all vehicle modules
        /// <summary>
        /// Set in FixedUpdate with hysteresis: it becomes true above speed 1 and becomes false only
        /// below 0.2.
        /// </summary>
        private bool isMoving;
        /// <summary>
        /// True between a zoom-out press and its release; while set, ordinary SetFrontCover calls
        /// only record their state.
        /// </summary>
        private bool zoomTriggerOn;
        /// <summary>
        /// Latched in Update and cleared in ZoomOutHandling, so a press seen in a rendered frame is
        /// not lost when no physics step runs in that frame.
        /// </summary>
        private bool zoomOutWasPressed;
        private bool zoomOutWasReleased;
        /// <summary>
        /// Last cover state requested outside zoom handling; it is restored when the zoom-out input
        /// is released.
        /// </summary>
        private bool lastFrontCoverState;

        /// <summary>
        /// Each GetAllControls call allocates a new array here, so an array returned earlier is not
        /// changed by a later call.
        /// </summary>
        private VehicleModule[] _modules;

        public VehicleHealth GetHealth()
        {
            return health;
        }

        public VehiclePartFront GetFront()
        {
            return front;
        }

        public VehiclePartBack GetBack()
        {
            return back;
        }

        public Transform GetPivot()
        {
            return pivot;
        }

        /// <summary>
        /// Save-game load callback registered in Awake; only the PostLoading phase is handled,
        /// raising the inspector event and setting the front cover state to true.
        /// </summary>
        private void OnLoading(SaveManager.EventType type)
        {
            if(type == SaveGame.SaveManager.EventType.PostLoading)
            {
                onPostLoading.Invoke();
                SetFrontCover(true);
            }
        }


        private void OnDestroy()
        {
            // Unsubscribes only while a save manager exists, so destruction does not call into a
            // missing one.
            if(API.SaveManager != null)
            {
                API.SaveManager.RemoveOnLoadSaveGameListener(OnLoading);
            }
        }

        #region Activity methods

        // Called before the first frame update
        private void Awake()
        {
            // Both parts stay frozen until InitModules releases them, so nothing moves before the
            // modules are ready.
            front.FreezePhysics(true);
            back.FreezePhysics(true);

            API.SaveManager.AddOnLoadSaveGameListener(OnLoading);
            // Every construction hit starts its own OnHit coroutine; the force argument is not
            // used by this reaction.
            onHitConstruction += (force, stopWall) => StartCoroutine(OnHit(stopWall));
        }

        private void Start()
        {
            StartCoroutine(InitModules(initDelay));
        }

        private IEnumerator InitModules(float delay)
        {
            // Wait till every awake method is called
            yield return new WaitForSeconds(delay);

            // From here on IsReady returns true, which Move, FixedUpdate and modules that wait for
            // the vehicle depend on.
            isReady = true;

            if(onVehicleReady != null)
            {
                onVehicleReady.Invoke();
            }

            // While a save game is loading, the parts stay frozen and the start cover state is not
            // applied; the PostLoading callback sets the cover instead.
            if (API.SaveManager.GetState() != SaveGame.SaveManager.State.Loading)
            {
                front.FreezePhysics(false);
                back.FreezePhysics(false);

                SetFrontCover(frontCoverOnStart);
            }

            // One push in the positive direction is given when initialisation ends.
            OutOfIdlePush(1, gameObject);
        }

        private void Update()
        {
            // Update only latches the zoom-out edges; FixedUpdate consumes them through
            // ZoomOutHandling.
            if(!zoomOutWasPressed)
            {
                zoomOutWasPressed = InputHandler.GetControls().ZoomOut.WasPressed;
            }

            if(!zoomOutWasReleased)
            {
                zoomOutWasReleased = InputHandler.GetControls().ZoomOut.WasReleased;
            }
        }

        // Physic based update of the moving state and the zoom handling
        private void FixedUpdate()
        {
            if (isReady)
            {
                // Hysteresis on either sign of speed: moving starts above 1 and ends below 0.2.
                // For example, a speed of 0.5 after moving keeps isMoving true and raises no
                // event, while dropping to 0.1 raises onVehicleMove(false).
                if(MathTool.Abs(modules.motor.GetSpeed()) > 1f)
                {
                    if(!isMoving)
                    {
                        if(onVehicleMove != null)
                        {
                            onVehicleMove(true);
                        }
                        isMoving = true;
                    }
                }
                else if(MathTool.Abs(modules.motor.GetSpeed()) < 0.2f && isMoving == true)
                {
                    if(onVehicleMove != null)
                    {
                        onVehicleMove(false);
                    }
                    isMoving = false;
                }

                ZoomOutHandling();
            }
        }

        #endregion

        #region Vehicle methods

        // Vehicle module getter
        public VehicleModule GetControls(VehicleModuleReference reference)
        {
            // Values not listed return null, and GetAllControls stores that null in its array.
            switch (reference)
            {
                case VehicleModuleReference.Motor:          return modules.motor;
                case VehicleModuleReference.Sail:           return modules.sail;
                case VehicleModuleReference.Lift:           return modules.lift;
                case VehicleModuleReference.Oven:           return modules.oven;
                case VehicleModuleReference.Hydrant:        return modules.hydrant;
                case VehicleModuleReference.LeashBack:      return modules.leashBack;
                case VehicleModuleReference.LeashFront:     return modules.leashFront;
                case VehicleModuleReference.Ramp:           return modules.ramp;
                case VehicleModuleReference.FrontLight:     return modules.frontLight;
                case VehicleModuleReference.Cabine:         return modules.cabin;
                case VehicleModuleReference.ItemCollector:  return modules.itemCollector;
                case VehicleModuleReference.MotorUpgrade:   return modules.motorUpgrade;
                case VehicleModuleReference.RepairStation:  return modules.repairStation;
                default:                                    return null;
            }
        }

        // Aggregated module getter
        public VehicleModule[] GetAllControls()
        {
            // Each index from 0 up to the number of enum names minus one is cast to the enum, so
            // slot i holds the module for enum value i only while the enum values run from zero
            // without gaps.
            int length = Enum.GetNames(typeof(VehicleModuleReference)).Length;

            _modules = new VehicleModule[length];

            for(int i = 0; i < length; i++)
            {
                _modules[i] = GetControls((VehicleModuleReference)i);
            }

            return _modules;
        }

        // Ready state getter
        public bool IsReady()
        {
            return isReady;
        }

        public bool IsMoving()
        {
            return isMoving;
        }

        // Hit reaction of the speed range the vehicle is in: stop at a wall, brake for a while, rumble, shake and damage
        private IEnumerator OnHit(bool stopWall)
        {
            // StartCoroutine runs this body at once up to the first yield, so this is the motor
            // speed at the moment OnHitConstruction was called.
            float speed = MathTool.Abs(modules.motor.GetSpeed());
            // Picks the first hit state whose range contains the speed, with both ends inclusive:
            // with ranges 0–2 and 2–5, a speed of 2 selects the first. A speed outside every range
            // gives no reaction at all.
            VehicleHitState state = Array.Find(hitStates, h => speed >= h.GetSetting().Min() && speed <= h.GetSetting().Max());
            if (state == null)
            {
                yield break;
            }

            VehicleHitState.Setting setting = state.GetSetting();
            // Stopping at a wall clears both parts' velocity before the rumble force is added.
            if (stopWall)
            {
                front.ResetVelocity();
                back.ResetVelocity();
            }

            // Upward acceleration is applied to the front part only.
            front.rigidbody.AddForce(Vector3.up * setting.GetRumpleForce(), ForceMode.Acceleration);
            setting.GetCameraShake().Apply();
            setting.ApplyDamages();
            state.GetEvents().Invoke();

            if (state.HasAfterHitEvent())
            {
                StartCoroutine(state.InvokeAfterHitEvent());
            }

            // The motor is braked for the setting's brake time and then released; a later hit runs
            // its own coroutine with its own release.
            modules.motor.Break(setting.GetBrakeForce());
            yield return new WaitForSeconds(setting.GetBrakeTime());
            modules.motor.ReleaseBreak();
        }

        // On hit foreauce invoker
        public void OnHitConstruction(float force, bool stopWall = false)
        {
            // Raises the event for all subscribers, including the OnHit reaction added in Awake;
            // the force is passed through to them.
            if (onHitConstruction != null)
            {
                onHitConstruction(force, stopWall);
            }
        }

        // Physic based move logic
        // IgnoreGroundSpeed: Turn of the ground factor; external forces mostly will turn this of 
        public void Move(Vector3 moveDirection, bool ignoreGroundSpeed, GameObject source)
        {
            // Calls made before the vehicle is ready are ignored entirely.
            if (IsReady())
            {
                // Horizontal input of 0.015 or less does not raise the brake listener event.
                if (modules.motor.IsOnBrakes() && Mathf.Abs(moveDirection.x) > 0.015f)
                {
                    if (onForceWithBrakesOn != null)
                    {
                        onForceWithBrakesOn();
                    }
                }

                // A zero x component counts as negative and pushes in the -1 direction.
                if (moveDirection.x > 0)
                {
                    OutOfIdlePush(1, source);
                }
                else
                {
                    OutOfIdlePush(-1, source);
                }

                // Ground speed
                if (!ignoreGroundSpeed)
                {
                    // Scales by the front-left wheel's current surface; GetSpeed(true) gives 1 on
                    // surfaces that do not affect external forces. For example, direction (2,0,0)
                    // on a surface with speed 0.5 becomes (1,0,0).
                    float aggregatedSpeed = modules.motor.GetWheels().GetFrontLeft().GetSurfaceSettings().GetSpeed(true);

                    moveDirection *= aggregatedSpeed;
                }

                // Move vehicle
                front.rigidbody.AddForce(moveDirection, ForceMode.VelocityChange);
                // The same velocity change goes to both parts, so they move together.
                back.rigidbody.AddForce(moveDirection, ForceMode.VelocityChange);
            }
        }

        // Method for pushing the vehicle out of idle in the given direction
        public void OutOfIdlePush(float force, GameObject source)
        {
            // The given force is scaled by 0.00000001 before it reaches the motor; force 1 passes
            // 1e-8, and the sign carries the direction.
            modules.motor.MoveExternal(0.00000001f * force, false, source);
        }

        // This method will open the cover while zoomed out and restore it afterwards
        public void ZoomOutHandling()
        {
            // The press is handled before the release, so if both were latched in the same step,
            // the cover is set to true and then restored at once.
            if(zoomOutWasPressed)
            {
                zoomOutWasPressed = false;

                // Passing triggeredByZoom applies the state even though zoomTriggerOn is set, and
                // leaves lastFrontCoverState untouched.
                SetFrontCover(true, true);
                zoomTriggerOn = true;
            }

            if (zoomOutWasReleased)
            {
                zoomOutWasReleased = false;

                SetFrontCover(lastFrontCoverState, true);
                zoomTriggerOn = false;
            }
        }


        public void SetFrontCover(bool state)
        {
            SetFrontCover(state, false);
        }


        public void SetFrontCover(bool state, bool triggerdByZoom)
        {
            // While zoomed out, only zoom calls reach the parts; other calls are held back but
            // still recorded below. For example, after a zoom press, SetFrontCover(false) stores
            // false without applying it, and the release then applies false.
            if (!zoomTriggerOn || triggerdByZoom)
            {
                front.SetFrontCover(state);
                back.SetFrontCover(state);

                if (onVehicleSetFrontCover != null)
                {
                    onVehicleSetFrontCover(state);
                }
            }

            if (!triggerdByZoom)
            {
                lastFrontCoverState = state;
            }
        }

        public bool IsFrontCoverActive()
        {
            // True if either part reports an active cover.
            return front.IsFrontCoverActive() || back.IsFrontCoverActive();
        }

        // Calculate vehicle angle on the front vehicle component
        public float GetVehicleAngle()
        {
            // Read the Z rotation
            float angle = front.transform.rotation.eulerAngles.z;

            // Fix the euler transformation
            return angle > 180 ? angle - 360 : angle;
        }

        /// <summary>
        /// Pushes against the tilt when motor velocity is below 0.01 and the angle is beyond ±0.7
        /// degrees: a positive angle gets a -1 push and a negative angle a +1 push.
        /// </summary>
        [System.Obsolete]
        public void CheckIfVehicleNeedsHillPush()
        {
            if(modules.motor.GetVelocity() < 0.01)
            {
                if (GetVehicleAngle() > 0.7 || GetVehicleAngle() < -0.7)
                {
                    if (GetVehicleAngle() > 0)
                    {
                        OutOfIdlePush(-1, gameObject);
                    }
                    else
                    {
                        OutOfIdlePush(1, gameObject);
                    }
                }
            }
        }

        #endregion

        #region Listeners
        /// <summary>
        /// The only way to subscribe to the private onForceWithBrakesOn event.
        /// </summary>
        public void AddOnForceWithBrakesOnListener(OnForceWithBrakesOn listener)
        {
            onForceWithBrakesOn += listener;
        }

        public void RemoveOnForceWithBrakesOnListener(OnForceWithBrakesOn listener)
        {
            onForceWithBrakesOn -= listener;
        }
        #endregion
    }
}
