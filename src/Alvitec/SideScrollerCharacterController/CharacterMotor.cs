using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.SideScrollerCharacterController
{
    /// <summary>
    /// Moves a side-scroller character's rigidbody from its <see cref="CharacterInput"/>:
    /// walking, jumping, falling (own gravity), parachute, ground and wall checks by raycasts,
    /// external forces and a stuck check. The transform's position is the character's feet.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public sealed class CharacterMotor : MonoBehaviour
    {
        #region Properties

        [SerializeField] private CharacterMotorSetting defaultSettings = new CharacterMotorSetting();
        [SerializeField] private CharacterRaycaster raycaster = new CharacterRaycaster();

        [Tooltip("The visible body; turned to the look direction. Items and ropes attach to it.")]
        [SerializeField] private Transform body;

        [SerializeField] private bool stuckCheck;

        private CharacterMotorSetting settings;
        private CharacterInput characterInput;
        private new Rigidbody rigidbody;

        private CharacterMotorState state = CharacterMotorState.Idle;
        private CharacterMotorState lastState = CharacterMotorState.Idle;
        private Vector3 lookDirection = Vector3.right;
        private Vector3 moveDir;
        private Vector3 lastPosition;
        private Vector3 lastLocalPosition;
        private Transform lastParent;
        private float walkSpeed;
        private float physicalWalkSpeed;
        private float verticalSpeed;
        private bool isGrounded;
        private bool parachuteMode;
        private GameObject currentGround;
        private float stuckTimer;

        private readonly List<Func<Vector3, Vector3, Vector3>> externalForces = new List<Func<Vector3, Vector3, Vector3>>();

        #endregion

        #region Fields

        private event Action onCharacterStuck;

        #endregion

        #region Getters

        public CharacterMotorState GetState()
        {
            return state;
        }

        /// <returns>The state before the current one.</returns>
        public CharacterMotorState GetLastState()
        {
            return lastState;
        }

        public bool IsGrounded()
        {
            return isGrounded;
        }

        /// <returns>The object of the ground collider below the feet, or null in the air.</returns>
        public GameObject GetCurrentGround()
        {
            return currentGround;
        }

        /// <returns>Vector3.left or Vector3.right.</returns>
        public Vector3 GetLookDirection()
        {
            return lookDirection;
        }

        public Transform GetBody()
        {
            return body;
        }

        public bool IsParachuteMode()
        {
            return parachuteMode;
        }

        /// <returns>The walk speed the motor wants (signed).</returns>
        public float GetWalkSpeed()
        {
            return walkSpeed;
        }

        /// <returns>The horizontal speed really moved in the last step, relative to the parent (signed).</returns>
        public float GetPhysicalWalkSpeed()
        {
            return physicalWalkSpeed;
        }

        /// <returns>Direction of the last step's movement (normalized, or zero).</returns>
        public Vector3 GetMoveDir()
        {
            return moveDir;
        }

        public Vector3 GetVelocity()
        {
            return rigidbody.velocity;
        }

        public CharacterMotorSetting GetSettings()
        {
            return settings;
        }

        public CharacterInput GetCharacterInput()
        {
            return characterInput;
        }

        public CharacterRaycaster GetRaycaster()
        {
            return raycaster;
        }

        public LayerMask GetWallCheckObjectsMask()
        {
            return raycaster.GetWallCheckMask();
        }

        #endregion

        #region Methods

        public void SetSettings(CharacterMotorSetting settings)
        {
            this.settings = settings;
        }

        public void SetDefaultSettings()
        {
            settings = defaultSettings;
        }

        public void ResetJump()
        {
            characterInput.ResetJump();
        }

        /// <summary>Turns the character (over the next frames) to look along the given direction's x.</summary>
        public void AnimateBodyToDir(Vector3 dir)
        {
            if (dir.x != 0)
            {
                lookDirection = dir.x < 0 ? Vector3.left : Vector3.right;
            }
        }

        /// <summary>Adds a force: called each physics step with (move direction, last position), returns an offset for this step.</summary>
        public void AddExternalForce(Func<Vector3, Vector3, Vector3> force)
        {
            externalForces.Add(force);
        }

        public void RemoveExternalForce(Func<Vector3, Vector3, Vector3> force)
        {
            externalForces.Remove(force);
        }

        public void AddOnCharacterStuckListener(Action listener)
        {
            onCharacterStuck += listener;
        }

        /// <summary>While enabled, a character that wants to move but does not for the settings' stuck time fires the stuck event.</summary>
        public void EnableStuckCheck(bool state)
        {
            stuckCheck = state;
            stuckTimer = 0f;
        }

        #endregion

        #region Unity Functions

        private void Awake()
        {
            rigidbody = GetComponent<Rigidbody>();
            rigidbody.useGravity = false;
            if (body == null)
            {
                body = transform;
            }
            characterInput = new CharacterInput();
            settings = defaultSettings;
            raycaster.Init(transform);
            StoreLastPosition();
        }

        private void Update()
        {
            characterInput.Update();
        }

        private void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            FollowParentAndMeasure(dt);

            if (rigidbody.isKinematic)
            {
                StoreLastPosition();
                return;
            }

            float horizontal = characterInput.GetHorizontal();
            bool jump = characterInput.GetJump();
            float jumpForce = characterInput.GetJumpForce();

            if (horizontal > 0.1f)
            {
                lookDirection = Vector3.right;
            }
            else if (horizontal < -0.1f)
            {
                lookDirection = Vector3.left;
            }

            // In the air the physics may have stopped the body (ceiling, objects outside the ground check)
            if (!isGrounded)
            {
                verticalSpeed = rigidbody.velocity.y;
            }

            // Ground
            isGrounded = false;
            currentGround = null;
            if (verticalSpeed <= 0f && raycaster.CheckGround(transform.position, out RaycastHit groundHit))
            {
                isGrounded = true;
                currentGround = groundHit.collider.gameObject;
                var feet = transform.position;
                feet.y = groundHit.point.y;
                transform.position = feet;
            }

            // Walk
            float targetSpeed = horizontal * settings.walkSpeed;
            float rate = Mathf.Abs(targetSpeed) > Mathf.Abs(walkSpeed) ? settings.acceleration : settings.deceleration;
            walkSpeed = Mathf.MoveTowards(walkSpeed, targetSpeed, rate * (isGrounded ? 1f : settings.airControl) * dt);
            if (walkSpeed != 0 && raycaster.CheckWall(transform.position, walkSpeed > 0 ? Vector3.right : Vector3.left))
            {
                walkSpeed = 0f;
            }

            // Jump, fall, parachute
            if (isGrounded)
            {
                parachuteMode = false;
                verticalSpeed = 0f;
                if (jump)
                {
                    verticalSpeed = settings.jumpSpeed;
                    isGrounded = false;
                    currentGround = null;
                }
            }
            else
            {
                if (jump && settings.canParachute && verticalSpeed <= 0f)
                {
                    parachuteMode = true;
                }
                if (jumpForce <= 0f)
                {
                    parachuteMode = false;
                }

                float gravity = settings.gravity;
                if (verticalSpeed > 0f && jumpForce > 0f && jumpForce < settings.jumpHoldTime)
                {
                    gravity *= settings.jumpHoldGravityFactor;
                }
                verticalSpeed -= gravity * dt;
                float maxFall = parachuteMode ? settings.parachuteFallSpeed : settings.maxFallSpeed;
                if (verticalSpeed < -maxFall)
                {
                    verticalSpeed = -maxFall;
                }
            }

            rigidbody.velocity = new Vector3(walkSpeed, verticalSpeed, 0f);

            // External forces (rope, parent) move the character by an offset per step
            if (externalForces.Count > 0)
            {
                var offset = Vector3.zero;
                for (int i = 0; i < externalForces.Count; i++)
                {
                    offset += externalForces[i](moveDir, lastPosition);
                }
                transform.position += offset;
            }

            UpdateState();
            CheckStuck(dt);
            body.localRotation = Quaternion.RotateTowards(body.localRotation, Quaternion.Euler(0f, 90f * lookDirection.x, 0f), settings.turnSpeed * dt);
            StoreLastPosition();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Carries the character with its parent (e.g. the vehicle it stands in) where the hierarchy does not:
        /// the character's simulated rigidbody follows a moved parent transform, but not the step of a simulated
        /// rigidbody above it. Then measures the character's own movement.
        /// </summary>
        private void FollowParentAndMeasure(float dt)
        {
            var carry = Vector3.zero;
            var body = MovingBody(transform.parent);
            if (transform.parent != null && transform.parent == lastParent)
            {
                carry = transform.parent.TransformPoint(lastLocalPosition) - lastPosition;
                if (body != null)
                {
                    transform.position += carry;
                }
            }
            else if (body != null)
            {
                // Set onto a new parent after the last step: carried by that body's velocity for this step
                carry = body.GetPointVelocity(lastPosition) * dt;
                transform.position += carry;
            }

            var delta = transform.position - lastPosition - carry;
            moveDir = delta.sqrMagnitude > 0.000001f ? delta.normalized : Vector3.zero;
            physicalWalkSpeed = delta.x / dt;
        }

        private static Rigidbody MovingBody(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var body = t.GetComponent<Rigidbody>();
                if (body != null && !body.isKinematic)
                {
                    return body;
                }
            }
            return null;
        }

        private void StoreLastPosition()
        {
            lastPosition = transform.position;
            lastLocalPosition = transform.localPosition;
            lastParent = transform.parent;
        }

        private void UpdateState()
        {
            CharacterMotorState newState;
            if (isGrounded)
            {
                if (walkSpeed > 0.1f)
                {
                    newState = CharacterMotorState.WalkingRight;
                }
                else if (walkSpeed < -0.1f)
                {
                    newState = CharacterMotorState.WalkingLeft;
                }
                else
                {
                    newState = CharacterMotorState.Idle;
                }
            }
            else
            {
                newState = verticalSpeed > 0f ? CharacterMotorState.Jumping : CharacterMotorState.Falling;
            }

            if (newState != state)
            {
                lastState = state;
                state = newState;
            }
        }

        private void CheckStuck(float dt)
        {
            if (!stuckCheck)
            {
                return;
            }
            // wants to walk but does not move
            if (Mathf.Abs(walkSpeed) > 0.5f && Mathf.Abs(physicalWalkSpeed) < 0.04f)
            {
                stuckTimer += dt;
                if (stuckTimer >= settings.stuckTime)
                {
                    stuckTimer = 0f;
                    onCharacterStuck?.Invoke();
                }
            }
            else
            {
                stuckTimer = 0f;
            }
        }

        #endregion
    }
}
