/*
 * Controls the player character. It tracks the items that enter its trigger and picks up or drops
 * the nearest one when Take is pressed. On each physics step it turns the motor's state into
 * animator parameters and parents the character to vehicle ground or back to its starting scene.
 * Movement itself is left to the CharacterMotor on the same object, and this class adds
 * external-force callbacks to it for a rope pull and for the parent's velocity. After a save is
 * loaded, input and collisions are switched off until WakeUpAfterLoading turns them back on. A
 * coroutine started in Start locks walking away from the vehicle pivot once the character is more
 * than maxVehicleDistance from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alvitec.FarLoneSails.SaveGame;
using Alvitec.RigidbodyParentSystem;
using Alvitec.RopeSystem;
using Alvitec.SideScrollerCharacterController;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// SelectionBase makes a click on any child of this object in the Scene view select this object
    /// instead.
    /// </summary>
    [SelectionBase]
    public sealed class Character : MonoBehaviour, IChild
    {
        #region Properties

        
        /// <summary>
        /// Becomes true when the first ground found while position is still Start is vehicle
        /// ground, or when SetInsideVehicle sets it. While it is true, AnimatorHandling forces the
        /// wind animation value to zero.
        /// </summary>
        [SerializeField, ShowOnly] private bool insideVehicle;
        /// <summary>
        /// Written only by CheckCameraDistance, so the inspector shows the horizontal lock that
        /// coroutine last applied.
        /// </summary>
        [SerializeField, ShowOnly] private CharacterWalkLock walkLock;
        
        
        [SerializeField] private PlayerNr pNr;

        /// <summary>
        /// SetPosition, SetOnDying, SetOnDeath and SetIsInWater raise these events. The in/out
        /// vehicle pair is only invoked when it has persistent listeners.
        /// </summary>
        [Header("Events")]
        [SerializeField] private UnityEngine.Events.UnityEvent onInVehicle;
        [SerializeField] private UnityEngine.Events.UnityEvent onOutVehicle;
        [SerializeField] private UnityEngine.Events.UnityEvent onDyingStart;
        [SerializeField] private UnityEngine.Events.UnityEvent onDyingStop;
        [SerializeField] private UnityEngine.Events.UnityEvent onDeathStart;
        [SerializeField] private UnityEngine.Events.UnityEvent onDeathStop;
        [SerializeField] private UnityEngine.Events.UnityEvent onEnterWater;
        [SerializeField] private UnityEngine.Events.UnityEvent onExitWater;

        [Header("References")]
        [SerializeField] private Renderer meshCharacter;
        [SerializeField] private Animator animator;
        [SerializeField] private Transform itemPosTransform;
        [SerializeField] private CharacterSound characterSound;
        [SerializeField] private Item holdingItem;

        /// <summary>
        /// A collider counts as a nearby item only when its object is on this layer. If the
        /// collider has an attached rigidbody, that rigidbody's object is checked instead.
        /// </summary>
        [SerializeField] private SingleUnityLayer itemLayer;
        /// <summary>
        /// When grounded on a layer in this mask, FixedUpdate makes the ground object the
        /// character's parent.
        /// </summary>
        [SerializeField] private LayerMask vehicleLayer;
        /// <summary>
        /// Ground on these layers does not detach the character from a vehicle it is already
        /// parented to.
        /// </summary>
        [SerializeField] private LayerMask ignoreLayer;
        [SerializeField] private LayerMask ghostLayer;

        /// <summary>
        /// The vehicle ground object the character is parented to, or null once it is back on the
        /// field.
        /// </summary>
        [SerializeField] private GameObject currentParent;

        /// <summary>
        /// Non-null while a rope is attached. CalcRopeForce reads it, and OnTake refuses to pick up
        /// items while it is set.
        /// </summary>
        private Rope rope;
        private CharacterMotor characterMotor;
        private GameObject currentGround;
        private CharacterGroundSurface surface;
        private float windSpeed;
        private Coroutine toWindLayerRoutine;
        /// <summary>
        /// Mirrors the last OnParentActive state.
        /// </summary>
        private bool isParentActive;

        /// <summary>
        /// The scene the character sat in at Awake. Parenting under vehicle ground can place it in
        /// another scene, so detaching moves it back here.
        /// </summary>
        private Scene startScene;
        private VelocityParent tmpCurrentParentVelocity;
        /// <summary>
        /// The last force reported by OnParentForce, already multiplied by fixedDeltaTime.
        /// ApplyParentForce hands it to the motor.
        /// </summary>
        private Vector3 tmpParentForce;
        private Vector3 tmpInterpolateRopePush;
        /// <summary>
        /// Animator blend values that ease toward their targets each call of AnimatorHandling
        /// instead of jumping.
        /// </summary>
        private float tmpInterpolateWalkPush;
        private float tmpInterpolateWindSpeed;
        private float tmpInterpolateTakeSpeed;
        private Item tmpNearestItem;
        private GameObject tmpCurrentCollider;
        private Item tmpItem;
        /// <summary>
        /// The look direction at the end of the previous AnimatorHandling call. When it differs
        /// from the current one, the wind value is snapped rather than eased.
        /// </summary>
        private Vector3 lastLookDir;
        /// <summary>
        /// Starts at 0 while idleTime starts at 10, so the first idle step already switches the
        /// idle variation. Afterwards a random 5 to 10 seconds is chosen each time.
        /// </summary>
        private float idleWaitTime;
        private float currentIdleVariation;
        /// <summary>
        /// Hides the inherited Component members with copies cached in Awake.
        /// </summary>
        private new Transform transform;
        private new Rigidbody rigidbody;
        
        /// <summary>
        /// Trigger enter adds to this list and trigger exit removes from it. Item lookups also drop
        /// null entries and items farther than 4 units.
        /// </summary>
        private List<Item> nearbyItems = new List<Item>();

        /// <summary>
        ///     Time the character has been idle since the last idle variation switch.
        /// </summary>
        private float idleTime = 10f;

        #endregion

        #region Fields

        /// <summary>
        /// Raised in Update before the character's own OnTake runs.
        /// </summary>
        private event OnCharacterTake onTake;

        #endregion

        #region Getters

        /// <summary>Gets the player number of the character.</summary>
        /// <returns>The player number of the character.</returns>
        public PlayerNr GetPlayerNr()
        {
            return pNr;
        }

        /// <summary>
        ///     Gets the item the character is currently holding.
        /// </summary>
        /// <returns> The item the character is currently holding. </returns>
        public Item GetHoldingItem()
        {
            return holdingItem;
        }

        /// <summary> Gets the look Direction of the character. </summary>
        /// <returns> The look direction of the character. </returns>
        public Vector3 GetLookDirection()
        {
            // The motor's look direction. Item filtering and wind flipping compare it against left
            // or right along x.
            return characterMotor.GetLookDirection();
        }

        /// <summary>
        /// The motor's body transform. Held items and their colliders are parented to it.
        /// </summary>
        public Transform GetCharacterBody()
        {
            return characterMotor.GetBody();
        }

        #endregion

        /// <summary>
        ///     Get the Closest Item from nearbyItems
        /// </summary>
        private Item GetClosestItem()
        {
            // Drops null entries first, then looks for the nearest item in the facing direction.
            // Only if that finds nothing does it search again in both directions.
            tmpNearestItem = null;
            for (int i = 0; i < nearbyItems.Count; i++)
            {
                if (nearbyItems[i] == null)
                {
                    nearbyItems.Remove(nearbyItems[i]);
                }
            }
            tmpNearestItem = FindCloseItemInList(false);
            if (tmpNearestItem == null)
            {
                tmpNearestItem = FindCloseItemInList(true);
            }
            return tmpNearestItem;
        }

        /// <summary>
        /// Get the closest Item in nearbyItems
        /// </summary>
        /// <param name="ignoreDirection">Direction is okey</param>
        /// <returns>The closest item</returns>
        private Item FindCloseItemInList(bool ignoreDirection)
        {
            // Items farther than 4 units are removed below, so the starting value of 100 is never
            // the winning distance. An index of -1 means no candidate was found.
            float smallestDistance = 100f;
            float currentDistance = 100f;
            int index = -1;
            for (int i = 0; i < nearbyItems.Count; i++)
            {
                if (nearbyItems[i] == null)
                {
                    continue;
                }
                if (nearbyItems[i].isActiveAndEnabled && !nearbyItems[i].IsTaken() && !nearbyItems[i].IsUsed())
                {
                    // With a single item in the list, the facing check is skipped and that item is
                    // a candidate from either side.
                    if (!ignoreDirection && nearbyItems.Count > 1)
                    {
                        //if there is more than one item in the list, skip items that are not in the look direction.
                        float direction = nearbyItems[i].GetPosition().x - transform.position.x;
                        // Only the sign of the x offset is kept. An item at exactly the
                        // character's x counts as lying to the right.
                        if (direction < 0) direction = -1f;
                        else direction = 1f;
                        if (direction != GetLookDirection().x)
                        {
                            continue;
                        }
                    }
                    // The value from Sqrt2 applied to the squared distance between the motor's
                    // body and the item.
                    currentDistance = (characterMotor.GetBody().position - nearbyItems[i].GetPosition()).sqrMagnitude.Sqrt2();
                    // Far items are removed on the spot, and i is stepped back so the entry that
                    // shifts into this slot is not skipped. Example: items at 1.5 behind, 3 ahead
                    // and 5 ahead while facing them leave the list as the first two and return the
                    // one at 3.
                    if (currentDistance > 4)
                    {
                        nearbyItems.Remove(nearbyItems[i]);
                        i--;
                    }
                    else if (currentDistance < smallestDistance)
                    {
                        smallestDistance = currentDistance;
                        index = i;
                    }
                }
            }
            if (index == -1)
            {
                return null;
            }
            return nearbyItems[index];
        }

        public LayerMask GetWallCheckObjectsLayerMask()
        {
            return characterMotor.GetWallCheckObjectsMask();
        }

        public Rope GetRope()
        {
            return rope;
        }

        /// <summary>
        /// Registers CalcRopeForce with the motor. RemoveRope unregisters it again before clearing
        /// the rope, because that callback dereferences the rope.
        /// </summary>
        public void SetRope(Rope rope)
        {
            this.rope = rope;
            characterMotor.AddExternalForce(CalcRopeForce);
        }

        /// <summary>
        /// The argument is not read; whatever rope is currently set is cleared.
        /// </summary>
        public void RemoveRope(Rope rope)
        {
            characterMotor.RemoveExternalForce(CalcRopeForce);
            this.rope = null;
        }

        #region Methods

        /// <summary>
        /// Returns the normalized rope push-back direction scaled by ropePushBackMultiplier times
        /// 60 times deltaTime. Example: 0.145 × 60 × 0.02 gives a step of 0.174 units.
        /// </summary>
        public Vector3 CalcRopeForce(Vector3 dir, Vector3 lastPos)
        {
            return MathTool.Normalize(this.rope.GetPushBackVector()) * (ropePushBackMultiplier * 60f) * Time.deltaTime;
        }

        public void RemoveRope()
        {
            RemoveRope(rope);
        }

        public void AnimateBodyToDir(Vector3 dir)
        {
            characterMotor.AnimateBodyToDir(dir);
        }

        public void SetOnDying(bool state)
        {
            if (state)
            {
                onDyingStart.Invoke();
            }
            else
            {
                onDyingStop.Invoke();
            }
        }

        /// <summary>
        /// Forwards the dying progress to the character sound as its dying speed.
        /// </summary>
        public void SetDyingProgress(float progress)
        {
            characterSound.SetDyingSpeed(progress);
        }

        public void SetOnDeath(bool state)
        {
            if (state)
            {
                onDeathStart.Invoke();
            }
            else
            {
                onDeathStop.Invoke();
            }
        }

        public void SetIsInWater(bool isInWater)
        {
            if (isInWater)
            {
                onEnterWater.Invoke();
            }
            else
            {
                onExitWater.Invoke();
            }
        }

        /// <summary>
        /// Runs when a save finishes loading. Input and collisions stay off until
        /// IWakeUpAfterLoading turns them back on.
        /// </summary>
        private void InitStateAfterLoading()
        {
            InputHandler.SetEnable(false);
            EnableCollisions(false);
        }

        public void StartAnimation()
        {
            StartCoroutine(IStartAnimation());
        }

        /// <summary>
        /// Fires the sit trigger. The following wait only delays the end of this coroutine.
        /// </summary>
        private IEnumerator IStartAnimation()
        {
            animator.SetTrigger(CharacterAnimationParameter.sit);
            yield return new WaitForSeconds(11.5f);
        }
        
        public void WakeUpFromBed()
        {
            animator.SetTrigger(CharacterAnimationParameter.wakeUp);
        }

        public void WakeUpAfterLoading()
        {
            StartCoroutine(IWakeUpAfterLoading());
        }

        /// <summary>
        /// Moves the character to the cabin respawn point, shows it facing left and plays the
        /// wake-up animation. It then waits 3 plus 1 seconds before restoring collisions and then
        /// input.
        /// </summary>
        private IEnumerator IWakeUpAfterLoading()
        {
            Teleport(API.Vehicle.modules.cabin.GetRespawnPoint());
            ShowMesh(true);
            AnimateBodyToDir(Vector3.left);
            WakeUpFromBed();
            yield return Waiter.waitFor3Second;
            yield return Waiter.waitFor1Second;
            EnableCollisions(true);
            InputHandler.SetEnable(true);
        }

        public void EnableCollisions(bool state)
        {
            // With detectCollisions off, the rigidbody neither collides nor fires the trigger
            // callbacks that fill nearbyItems.
            rigidbody.detectCollisions = state;
        }

        public bool GetInsideVehicle()
        {
            return insideVehicle;
        }

        public void SetInsideVehicle(bool state)
        {
            insideVehicle = state;
        }

        /// <summary>
        /// FixedUpdate calls this on each reparenting. Shadows are switched off on the vehicle and
        /// back on elsewhere.
        /// </summary>
        public void SetPosition(CharacterPosition newPos)
        {
            position = newPos;
            if (newPos == CharacterPosition.OnVehicle)
            {
                meshCharacter.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                if (onInVehicle.GetPersistentEventCount() > 0)
                {
                    onInVehicle.Invoke();
                }
            }
            else
            {
                meshCharacter.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                if (onOutVehicle.GetPersistentEventCount() > 0)
                {
                    onOutVehicle.Invoke();
                }
            }
        }

        public void ShowMesh(bool state)
        {
            meshCharacter.enabled = state;
        }

        public bool IsParentActive()
        {
            return isParentActive;
        }

        #endregion

        #region MonoCallbacks

        
        /// <summary>
        /// Called, when character has entered the trigger
        /// </summary>
        /// <param name="collider"></param>
        private void OnTriggerEnter(Collider collider)
        {
            // Resolving to the attached rigidbody's object makes an item with several child
            // colliders map to the single Item component on its root.
            tmpCurrentCollider = collider.gameObject;
            if (collider.attachedRigidbody != null)
            {
                tmpCurrentCollider = collider.attachedRigidbody.gameObject;
            }
            else
            {
                tmpCurrentCollider = collider.gameObject;
            }
            if (tmpCurrentCollider.layer == itemLayer.LayerIndex)
            {
                tmpItem = tmpCurrentCollider.GetComponent<Item>();
                // The Contains check keeps an item from being listed twice when several of its
                // colliders enter.
                if (tmpItem != null && !nearbyItems.Contains(tmpItem))
                {
                    nearbyItems.Add(tmpItem);
                }
            }
        }

        /// <summary>
        /// Called, when character leaves trigger
        /// </summary>
        /// <param name="collider"></param>
        private void OnTriggerExit(Collider collider)
        {
            // Mirrors OnTriggerEnter, so an item is removed by the same object it was added under.
            tmpCurrentCollider = collider.gameObject;
            if (collider.attachedRigidbody != null)
            {
                tmpCurrentCollider = collider.attachedRigidbody.gameObject;
            }
            else
            {
                tmpCurrentCollider = collider.gameObject;
            }
            if (tmpCurrentCollider.layer == itemLayer.LayerIndex)
            {
                tmpItem = tmpCurrentCollider.GetComponent<Item>();
                if (tmpItem != null && nearbyItems.Contains(tmpItem))
                {
                    nearbyItems.Remove(tmpItem);
                }
            }
        }

        /// <summary>
        /// While a parent is active, ApplyParentForce feeds the parent's motion to the motor.
        /// Deactivation unregisters it and zeroes the stored force so no stale push remains.
        /// </summary>
        public void OnParentActive(bool state, IParent parent)
        {
            if (state)
            {
                characterMotor.AddExternalForce(ApplyParentForce);
                isParentActive = true;
            }
            else
            {
                characterMotor.RemoveExternalForce(ApplyParentForce);
                OnParentForce(Vector3.zero, Vector3.zero, ForceType.Rigidbody);
                isParentActive = false;
            }
        }

        public void OnParentForce(Vector3 force, Vector3 angularVelocity, ForceType forceType)
        {
            tmpParentForce = force * Time.fixedDeltaTime;
        }

        /// <summary>
        /// Toggles between picking up and dropping. An empty hand takes the closest item unless a
        /// rope is attached; a full hand drops what it holds.
        /// </summary>
        public void OnTake(Character character)
        {
            if (holdingItem == null)
            {
                if (GetRope() != null)
                    return;

                if (nearbyItems.Count > 0)
                {
                    TakeItem(GetClosestItem());
                }
            }
            else
            {
                ReleaseItem(holdingItem);
            }
        }

        /// <summary>
        /// Called by the motor when the character is stuck; it switches to ghost mode, and
        /// EnableStuckCheck(false) switches ghost mode off.
        /// </summary>
        public void OnStuck()
        {
            EnableGhostMode(true);
        }

        /// <summary>
        ///     Called when the save game has been loaded.
        /// </summary>
        /// <param name="type">type event</param>
        private void OnPostLoading(SaveManager.EventType type)
        {
            // Other save-manager events are ignored.
            if (type == SaveManager.EventType.PostLoading)
            {
                InitStateAfterLoading();
            }
        }

        #endregion

        #region Unity Functions

        private void OnDestroy()
        {
            if (API.SaveManager != null)
            {
                API.SaveManager.RemoveOnLoadSaveGameListener(OnPostLoading);
            }
        }

        /// <summary>
        /// Caches components before anything else uses characterMotor, so the methods that rely on
        /// it need Awake to have run. The save-load listener added here is removed in OnDestroy.
        /// </summary>
        private void Awake()
        {
            transform = GetComponent<Transform>();
            rigidbody = GetComponent<Rigidbody>();
            characterMotor = GetComponent<CharacterMotor>();
            currentParent = null;

            CharacterAnimationLayer.Set(animator);
            // Recorded before any reparenting can move the object into another scene.
            startScene = gameObject.scene;

            characterMotor.AddOnCharacterStuckListener(OnStuck);
            API.SaveManager.AddOnLoadSaveGameListener(OnPostLoading);
        }

        private void Start()
        {
            StartCoroutine(CheckCameraDistance());
        }

        private void Update()
        {
            // Input is polled here, but the pickup itself runs immediately rather than on the
            // physics step.
            if (InputHandler.GetControls().Take.WasPressed)
            {
                onTake?.Invoke(this);
                OnTake(this);
            }
        }

        private void FixedUpdate()
        {
            // The animator is updated before the parenting, using the motor state from this step.
            AnimatorHandling(characterMotor.GetState(), characterMotor.GetLastState());

            if (characterMotor.IsGrounded())
            {
                currentGround = characterMotor.GetCurrentGround();

                // Parenting is only reconsidered when grounded on ground that is not already the
                // parent.
                if (currentGround != null && transform.parent != currentGround.transform)
                {
                    if (LayerTool.IsInLayer(vehicleLayer, currentGround.layer))
                    {
                        transform.SetParent(currentGround.transform);
                        currentParent = currentGround;
                        // Only the first landing, while position is still Start, marks the
                        // character as inside the vehicle.
                        if (position == CharacterPosition.Start)
                        {
                            SetInsideVehicle(true);
                        }
                        SetPosition(CharacterPosition.OnVehicle);
                    }
                    else if ((transform.parent != null && !LayerTool.IsInLayer(ignoreLayer, currentGround.layer)) || position == CharacterPosition.Start)
                    {
                        transform.SetParent(null);
                        // Unity only moves root objects between scenes, so this has to follow
                        // SetParent(null).
                        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(gameObject, startScene);

                        currentParent = null;
                        SetPosition(CharacterPosition.OnField);
                    }
                }
            }
        }

        /// <summary>
        /// Freezes movement if player is too far away from the wagon.
        /// </summary>
        private IEnumerator CheckCameraDistance()
        {
            // One WaitForSeconds is reused for every check, so the locks refresh once per second.
            var frequency = new WaitForSeconds(1f);
            while (enabled)
            {
                // When the vehicle pivot is not active, both horizontal locks are released.
                if (!API.CameraEngine.IsVehiclePivotActive())
                {
                    walkLock = CharacterWalkLock.None;
                    characterMotor.GetCharacterInput().SetLockHorizontalRight(false);
                    characterMotor.GetCharacterInput().SetLockHorizontalLeft(false);
                }
                else
                {
                    // The signed x offset from the vehicle pivot. Example: with maxVehicleDistance
                    // 300, an offset of -350 locks leftward input, +350 locks rightward input, and
                    // 200 unlocks both.
                    var actualDist = transform.position.x - API.Vehicle.GetPivot().position.x;
                    var actualDistNormalized = actualDist.Abs();

                    if (actualDistNormalized > maxVehicleDistance && actualDist < 0)
                    {
                        walkLock = CharacterWalkLock.Left;
                        characterMotor.GetCharacterInput().SetLockHorizontalRight(false);
                        characterMotor.GetCharacterInput().SetLockHorizontalLeft(true);
                    }
                    else if (actualDistNormalized > maxVehicleDistance && actualDist > 0)
                    {
                        walkLock = CharacterWalkLock.Right;
                        characterMotor.GetCharacterInput().SetLockHorizontalRight(true);
                        characterMotor.GetCharacterInput().SetLockHorizontalLeft(false);
                    }
                    else
                    {
                        walkLock = CharacterWalkLock.None;
                        characterMotor.GetCharacterInput().SetLockHorizontalRight(false);
                        characterMotor.GetCharacterInput().SetLockHorizontalLeft(false);
                    }
                }

                yield return frequency;
            }
        }

        #endregion

        #region Methods

        public void AnimatorHandling(CharacterMotorState state, CharacterMotorState lastState)
        {
            //Handle Item
            if (holdingItem != null && !ReferenceEquals(holdingItem, null))
            {
                // The item blend rises at 10 per second and falls at 5 per second, so raising the
                // arms takes about 0.1 s and lowering them about 0.2 s.
                tmpInterpolateTakeSpeed = Mathf.MoveTowards(tmpInterpolateTakeSpeed, 1f, Time.deltaTime * 10f);
                animator.SetFloat(CharacterAnimationParameter.item, tmpInterpolateTakeSpeed);
            }
            else
            {
                tmpInterpolateTakeSpeed = Mathf.MoveTowards(tmpInterpolateTakeSpeed, 0f, Time.deltaTime * 5f);
                animator.SetFloat(CharacterAnimationParameter.item, tmpInterpolateTakeSpeed);
            }

            //Handle wind
            if (!GetInsideVehicle())
            {
                // The negated wind speed is mapped from the -7..7 range to -10..10 and flipped
                // when facing left, so the value is relative to the facing direction.
                windSpeed = Converter.Remap(-API.WeatherSystem.GetWindSpeed(), -7f, 7f, -10f, 10f, true);

                if (GetLookDirection() == Vector3.left)
                {
                    windSpeed *= -1;
                }
            }
            else
            {
                windSpeed = 0;
            }

            // After a turn the wind value snaps to its new sign; otherwise it moves toward the
            // target at 20 per second.
            if (lastLookDir != GetLookDirection())
            {
                tmpInterpolateWindSpeed = windSpeed;
            }
            else
            {
                tmpInterpolateWindSpeed = Mathf.MoveTowards(tmpInterpolateWindSpeed, windSpeed, Time.deltaTime * 20f);
            }

            animator.SetFloat(CharacterAnimationParameter.windSpeed, tmpInterpolateWindSpeed);

            //Handle state
            //Jumping
            if (state == CharacterMotorState.Jumping)
            {
                animator.SetBool(CharacterAnimationParameter.jump, true);
            }
            else
            {
                animator.SetBool(CharacterAnimationParameter.jump, false);
            }

            //Falling
            if (state == CharacterMotorState.Falling)
            {
                // Parachute and falling are mutually exclusive while falling. Both are cleared in
                // any other state.
                if (characterMotor.IsParachuteMode())
                {
                    animator.SetBool(CharacterAnimationParameter.parachute, true);
                }
                else
                {
                    animator.SetBool(CharacterAnimationParameter.falling, true);
                }
            }
            else
            {
                animator.SetBool(CharacterAnimationParameter.falling, false);
                animator.SetBool(CharacterAnimationParameter.parachute, false);
            }

            //Walk
            if (state == CharacterMotorState.WalkingLeft || state == CharacterMotorState.WalkingRight)
            {
                animator.SetBool(CharacterAnimationParameter.walk, true);

                // trueSpeed is the speed the body actually moves at, and calcSpeed is the speed
                // the motor is asking for.
                var trueSpeed = characterMotor.GetPhysicalWalkSpeed().Abs();
                var calcSpeed = characterMotor.GetWalkSpeed().Abs();

                //Animator is out of sync and cannot move again
                if (trueSpeed.InRangeOf(0, 0.04f) && calcSpeed > 0.5f)
                {
                    tmpInterpolateWalkPush = Mathf.MoveTowards(tmpInterpolateWalkPush, -1, Time.deltaTime * 1.25f);
                }
                //Finally keep animator and physical walk in sync
                else if (tmpInterpolateWalkPush > 0)
                {
                    tmpInterpolateWalkPush = trueSpeed;
                }
                else
                {
                    tmpInterpolateWalkPush = Mathf.MoveTowards(tmpInterpolateWalkPush, trueSpeed, Time.deltaTime * 2f);
                }

                animator.SetFloat(CharacterAnimationParameter.walkSpeed, tmpInterpolateWalkPush);
            }
            else
            {
                animator.SetBool(CharacterAnimationParameter.walk, false);
                tmpInterpolateWalkPush = Mathf.MoveTowards(tmpInterpolateWalkPush, 0, Time.deltaTime * 2f);
                animator.SetFloat(CharacterAnimationParameter.walkSpeed, tmpInterpolateWalkPush);
            }

            //Idle
            if (state != CharacterMotorState.Idle)
            {
                animator.SetBool(CharacterAnimationParameter.idle, false);
            }

            if (lastState == CharacterMotorState.WalkingLeft || lastState == CharacterMotorState.WalkingRight)
            {
                if (state == CharacterMotorState.Idle)
                {
                    animator.SetBool(CharacterAnimationParameter.idle, true);
                }
            }

            //turn to idle after falling
            if (lastState == CharacterMotorState.Falling && state == CharacterMotorState.Idle)
            {
                animator.SetBool(CharacterAnimationParameter.idle, true);
            }

            if (state == CharacterMotorState.Idle)
            {
                // Counts time in idle; any other state resets the count. Each time the count
                // passes idleWaitTime, a variation switch starts and a new wait of 5 to 10 seconds
                // is drawn.
                idleTime += Time.deltaTime;
                if (idleTime > idleWaitTime)
                {
                    StartCoroutine(SwitchIdleAnimation());
                    idleWaitTime = UnityEngine.Random.Range(5f, 10f);
                    idleTime = 0;
                }
            }
            else
            {
                idleTime = 0;
            }

            lastLookDir = GetLookDirection();
        }

        private IEnumerator SwitchIdleAnimation()
        {
            // Blends idleVariation to the other end over about 1.5 seconds, one step per fixed
            // update, and records the new end only once the blend finishes.
            if (currentIdleVariation == 0)
            {
                for (float i = 0; i < 1; i += Time.deltaTime / 1.5f)
                {
                    animator.SetFloat(CharacterAnimationParameter.idleVariation, i);
                    yield return Waiter.waitForFixedUpdate;
                }
                currentIdleVariation = 1;
            }
            else
            {
                for (float i = 1; i > 0; i -= Time.deltaTime / 1.5f)
                {
                    animator.SetFloat(CharacterAnimationParameter.idleVariation, i);
                    yield return Waiter.waitForFixedUpdate;
                }
                currentIdleVariation = 0;
            }
        }

        /// <returns> Gets the current motor state.</returns>
        public CharacterMotorState GetMotorState()
        {
            return characterMotor.GetState();
        }

        public bool IsParachuteMode()
        {
            return characterMotor.IsParachuteMode();
        }

        /// <param name="item"> Item the character will take.</param>
        public void TakeItem(Item item)
        {
            // Only takeable items that are not used can be picked up. Physics is turned off before
            // the item is parented to the body so the item does not simulate while it is carried.
            if (item != null && item.IsTakeable() && !item.IsUsed())
            {
                item.SetTaken(true);

                item.EnablePhysics(false, null);
                item.SetParent(characterMotor.GetBody(), true);
                // The hold point's local z is kept, and only the item's take offset in x and y is
                // added.
                var posInOffset = itemPosTransform.localPosition;
                var offset = item.GetTakeOffset();

                posInOffset.x += offset.x;
                posInOffset.y += offset.y;

                item.MoveToLocal(posInOffset);
                item.GetTransform().localRotation = Quaternion.identity;
                // The colliders move with the body, and ReleaseItem returns them to the item's own
                // transform.
                item.SetCollidersParentTo(characterMotor.GetBody());
                holdingItem = item;
            }
        }

        /// <summary>
        /// The item must be non-null. It is given the character's current parent, so a dropped item
        /// stays with the vehicle, or at root on the field.
        /// </summary>
        public void ReleaseItem(Item item)
        {
            item.SetCollidersParentTo(item.GetTransform());
            item.SetParent(transform.parent);

            var posOut = item.GetTransform().localPosition;

            // Flattens z to 0 so the dropped item lies in the side-scrolling plane.
            posOut.z = 0;

            item.GetTransform().localPosition = posOut;

            item.GetTransform().localRotation = Quaternion.identity;

            holdingItem = null;

            item.EnablePhysics(true, null);

            item.SetTaken(false);
            // A release in mid-air throws the item. Example: a move direction of (1, 0.5, 0)
            // becomes an impulse of (30, 5, 0), since y is set to 5 when moving up with some x,
            // and a torque of (0, 0, -6).
            if (!characterMotor.IsGrounded())
            {
                var torqueAngle = characterMotor.GetMoveDir();
                torqueAngle.x *= 30f;
                torqueAngle.z = 0f;
                if (torqueAngle.y > 0f && torqueAngle.x != 0f)
                {
                    torqueAngle.y = 5f;
                }
                else
                {
                    torqueAngle.y = 0f;
                }
                item.GetRigidbody().AddForce(torqueAngle, ForceMode.Impulse);

                var outwardAngularVel = -torqueAngle.x;
                torqueAngle.Set(0f, 0f, outwardAngularVel / 5f);
                item.GetRigidbody().AddTorque(torqueAngle, ForceMode.Impulse);
            }
        }

        /// <summary> Apply the given ground surface settings to the current settings. </summary>
        /// <param name="surface"> Surface properties that will be set. </param>
        public void ApplyGroundSurface(CharacterGroundSurface surface)
        {
            // Motor settings change only when the surface provides them, but the walk sound
            // settings are always replaced.
            if (surface.settings != null)
            {
                characterMotor.SetSettings(surface.settings);
            }

            characterSound.SetWalkSoundSettings(surface.walkSoundSetting);
        }

        /// <summary> Applies the default settings. </summary>
        public void ApplyDefaultGroundSurface()
        {
            characterMotor.SetDefaultSettings();
            characterSound.SetDefaultWalkSoundSettings();
        }

        public Vector3 ApplyParentForce(Vector3 dir, Vector3 lastPos)
        {
            // On the vehicle the character is already a child of the moving parent, so adding the
            // parent force would count its motion twice.
            if (position == CharacterPosition.OnVehicle)
                return Vector3.zero;
            return tmpParentForce;
        }

        public void FreezePhysics(bool state)
        {
            rigidbody.isKinematic = state;
        }

        public void Teleport(Vector3 position, Quaternion? rotation = null)
        {
            transform.position = position;
            // Without a rotation argument, the rotation is reset to identity.
            transform.rotation = rotation ?? Quaternion.identity;
        }

        /// <summary> Add a object to character on take event. </summary>
        /// <param name="listener"> Object with the character take interface. </param>
        public void AddOnTakeListener(OnCharacterTake listener)
        {
            onTake += listener;
        }

        /// <summary> Remove a object from character on take event. </summary>
        /// <param name="listener"> Object with the character take interface. </param>
        public void RemoveOnTakeListener(OnCharacterTake listener)
        {
            onTake -= listener;
        }

        public CharacterMotorSetting GetMotorSetting()
        {
            return characterMotor.GetSettings();
        }

        public Vector3 GetVelocity()
        {
            return characterMotor.GetVelocity();
        }

        public float GetWalkSpeed()
        {
            return characterMotor.GetWalkSpeed();
        }

        public float GetPhysicalWalkSpeed()
        {
            return characterMotor.GetPhysicalWalkSpeed();
        }

        public void EnableStuckCheck(bool state)
        {
            // Turning the stuck check off also leaves ghost mode, so the character does not stay
            // on the ghost layer.
            if (!state) EnableGhostMode(false);
            characterMotor.EnableStuckCheck(state);
        }

        public void ResetJump()
        {
            characterMotor.ResetJump();
        }

        public void EnableGhostMode(bool state)
        {
            if (state)
            {
                // Ghost mode makes the fakeVehicle layer invisible to ground and wall checks and
                // puts the body on the characterGhost layer. Turning it off restores both checks
                // and the character layer.
                characterMotor.GetRaycaster().RemoveLayerToGroundCheck(API.Settings.GetLayerConfig().fakeVehicle.LayerIndex);
                characterMotor.GetRaycaster().RemoveLayerToWallCheck(API.Settings.GetLayerConfig().fakeVehicle.LayerIndex);
                GetCharacterBody().gameObject.layer = API.Settings.GetLayerConfig().characterGhost.LayerIndex;
            }
            else
            {
                characterMotor.GetRaycaster().AddLayerToGroundCheck(API.Settings.GetLayerConfig().fakeVehicle.LayerIndex);
                characterMotor.GetRaycaster().AddLayerToWallCheck(API.Settings.GetLayerConfig().fakeVehicle.LayerIndex);
                GetCharacterBody().gameObject.layer = API.Settings.GetLayerConfig().character.LayerIndex;
            }
        }

        #endregion
        
        #region DebugSettings

        /// <summary>
        /// Stays Start until FixedUpdate's first reparenting calls SetPosition.
        /// </summary>
        [Header("Settings")]
        [SerializeField, ShowOnly] private CharacterPosition position = CharacterPosition.Start;

        /// <summary>
        ///     The maximum distance the player is allowed to go far away from the vehicle.
        /// </summary>
        [SerializeField] private float maxVehicleDistance = 300f;

        /// <summary>
        /// Scales the rope push in CalcRopeForce.
        /// </summary>
        [SerializeField] private float ropePushBackMultiplier = 0.145f;

        #endregion

        /// <summary>
        /// Reparents without updating currentParent or position. The next grounded step on
        /// different ground can reparent the character again.
        /// </summary>
        public void SetParent(Transform target)
        {
            transform.SetParent(target);
        }
    }
}
