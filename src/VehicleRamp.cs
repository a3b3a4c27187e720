/*
 * Controls a ramp hinged to the vehicle. While the vehicle moves faster than a threshold, the ramp
 * is tweened to its open angle when the player is near and to its closed angle otherwise; when the
 * vehicle is slow, it is anchored, meaning handed to physics. Player proximity calls and a
 * periodic CheckMovement poll both apply these rules, and EndClose opens the ramp and freezes
 * every later change. A separate CheckStuck loop casts rays down from five points along the ramp
 * and, between grounded points, looks for a character to report as stuck. Stuck-trigger contacts
 * are counted so their events fire only on first enter and last exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleRamp : VehicleModule, ITriggerProxyTarget
    {
        /// <summary>
        /// Euler z angles in degrees, written into rampCase's world rotation by Move.
        /// </summary>
        [SerializeField]
        private float closedAngle;

        [SerializeField]
        private float openAngle;

        [Header("Settings Ramp")]
        [SerializeField]
        private float time = 2f;

        /// <summary>
        /// Absolute motor speed above which the ramp is tweened open or closed instead of anchored.
        /// </summary>
        [SerializeField]
        private float minSpeedThreshold = 0.2f;

        [SerializeField]
        private VehicleRampState state = VehicleRampState.Closed;

        [Header("Settings Stuck Detection")]
        [SerializeField]
        private float rayLenght = 1.5f;

        /// <summary>
        /// Distances of the five CheckStuck sample points from the ramp's position, measured toward
        /// -transform.right.
        /// </summary>
        [SerializeField]
        private float offSetPos1 = 0f;

        [SerializeField]
        private float offSetPos2 = 9.5f;

        [SerializeField]
        private float offSetPos3 = 19f;

        [SerializeField]
        private float offSetPos4 = 32.5f;

        [SerializeField]
        private float offSetPos5 = 45f;

        /// <summary>
        /// Seconds between stuck checks, also how long debug rays stay drawn.
        /// </summary>
        [SerializeField]
        private float checkFrequency = 1f;

        [SerializeField]
        private LayerMask groundLayers;

        [SerializeField]
        private LayerMask characterLayer;

        [SerializeField]
        private bool debug = false;

        [Header("References")]
        [SerializeField]
        private Transform rampCase;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onStuckTriggerEnter;
        [SerializeField]
        private UnityEvent onStuckTriggerExit;
        [SerializeField]
        private UnityEvent onRampOpen;
        [SerializeField]
        private UnityEvent onRampClose;

        private bool playerIsClose = false;
        private VehicleMotor motor;
        private Coroutine movement;
        private Vector3 _actualRot;
        private Vector3 _targetRot;

        private Collider[] allColliders;
        /// <summary>
        /// Counts overlapping player contacts so that only the first enter and the last exit call
        /// Toggle.
        /// </summary>
        private int inColliderCount;
        private Rigidbody rampRigidbody;
        private WaitForSeconds yieldCheckFrequency;
        /// <summary>
        /// Single-slot buffer shared by both raycasts; only the hit count is used.
        /// </summary>
        private RaycastHit[] rayHits = new RaycastHit[1];
        private Coroutine checkStuckRoutine;
        private int enterCounts = 0;
        /// <summary>
        /// Set by EndClose; afterwards Toggle returns at once and CheckMovement exits.
        /// </summary>
        private bool endClose = false;

        private void Start()
        {
            motor = API.Vehicle.modules.motor;
            rampRigidbody = rampCase.GetComponent<Rigidbody>();
            allColliders = GetComponentsInChildren<Collider>();
            yieldCheckFrequency = new WaitForSeconds(checkFrequency);

            InitState();

            // CheckMovement starts only once the vehicle reports it is ready.
            API.Vehicle.onVehicleReady += delegate { StartCoroutine(CheckMovement()); };
        }

        /// <summary>
        /// Passes the bypass flag so the serialized starting state is applied even though state
        /// already equals it.
        /// </summary>
        public void InitState()
        {
            switch (state)
            {
                case VehicleRampState.Closed:
                    Close(true);
                    break;
                case VehicleRampState.Open:
                    Open(true);
                    break;
                case VehicleRampState.Anchor:
                    Anchor(true);
                    break;
            }
        }

        public void Close(bool bypassCheck = false)
        {
            if (!bypassCheck)
            {
                if (state == VehicleRampState.Closed)
                {
                    return;
                }
            }

            // A running tween is stopped first, so the latest request wins; the new tween starts
            // from the ramp's current rotation.
            if (movement != null)
            {
                StopCoroutine(movement);
            }

            onRampClose.Invoke();
            movement = StartCoroutine(Move(VehicleRampState.Closed, closedAngle));
        }

        public void Open(bool bypassCheck = false)
        {
            if (!bypassCheck)
            {
                if (state == VehicleRampState.Open)
                {
                    return;
                }
            }

            if (movement != null)
            {
                StopCoroutine(movement);
            }

            onRampOpen.Invoke();
           movement = StartCoroutine(Move(VehicleRampState.Open, openAngle));
        }

        public void Anchor(bool bypassCheck = false)
        {
            if (!bypassCheck)
            {
                if (state == VehicleRampState.Anchor)
                {
                    return;
                }
            }

            if (movement != null)
            {
                StopCoroutine(movement);
            }

            // Anchoring fires the open event too, then lets the ramp body move under gravity
            // instead of tweening it.
            onRampOpen.Invoke();
            state = VehicleRampState.Anchor;

            EnableRampPhysics();
        }

        /// <summary>
        /// state is Moving during the tween and becomes the target state only after the final snap,
        /// so a tween that is stopped part way leaves it Moving.
        /// </summary>
        private IEnumerator Move(VehicleRampState state, float angle)
        {
            // The body is made kinematic so the tween sets the rotation without physics pushing
            // back.
            DisableRampPhysics();

            this.state = VehicleRampState.Moving;

            _actualRot = rampCase.rotation.eulerAngles;
            _targetRot = _actualRot;
            _targetRot.z = angle;
            // Euler vectors are interpolated linearly; since t can end just below 1, the rotation
            // is snapped to the target after the loop.
            for (float t = 0f; t < 1f; t += Time.deltaTime / time)
            {
                rampCase.rotation = Quaternion.Euler(Vector3.Lerp(_actualRot, _targetRot, t));
                yield return null;
            }

            rampCase.rotation = Quaternion.Euler(_targetRot);
            this.state = state;
        }

        void EnableRampPhysics()
        {
            // Velocity is zeroed before the body is released to physics.
            rampRigidbody.velocity = Vector3.zero;

            rampRigidbody.isKinematic = false;
            rampRigidbody.useGravity = true;
        }

        void DisableRampPhysics()
        {
            rampRigidbody.isKinematic = true;
            rampRigidbody.useGravity = false;
        }

        public void PlayerEnter()
        {
            inColliderCount += 1;
            if (inColliderCount == 1)
            {
                playerIsClose = true;
                Toggle();
            }
        }

        public void PlayerExit()
        {
            inColliderCount -= 1;
            if (inColliderCount == 0)
            {
                playerIsClose = false;
                Toggle();
            }
        }

        private bool ReachedThreshold()
        {
            // Uses the absolute speed, so driving in either direction counts.
            return MathTool.Abs(motor.GetSpeed()) > minSpeedThreshold;
        }

        /// <summary>
        /// Fast vehicle: open when the player is near, close otherwise. Slow vehicle: anchor
        /// regardless of the player.
        /// </summary>
        public void Toggle()
        {
            if (endClose)
            {
                return;
            }

            if (ReachedThreshold())
            {
                if (playerIsClose)
                {
                    Open();
                }
                else
                {
                    Close();
                }
                return;
            }
            Anchor();
        }

        public void EndClose()
        {
            // The bypass restarts the open tween even if the ramp is already Open; endClose then
            // stops Toggle and CheckMovement from changing it.
            Open(true);
            endClose = true;
        }

        private IEnumerator CheckMovement()
        {
            // The poll runs every 0.75 s.
            YieldInstruction _loop = new WaitForSeconds(0.75f);
            while (enabled)
            {
                if (endClose)
                {
                    yield break;
                }

                // Closes the ramp of a fast vehicle when no player is near, but never interrupts a
                // running tween.
                if (!playerIsClose && ReachedThreshold() && state != VehicleRampState.Moving)
                {
                    if (state != VehicleRampState.Closed)
                    {
                        Close();
                    }
                }

                // Anchors when the player is near and the vehicle is slow; Anchor returns early if
                // the ramp is already anchored.
                if (playerIsClose && !ReachedThreshold())
                {
                    Anchor();
                }
                yield return _loop;
            }
        }

        public Collider[] GetAllColliders()
        {
            return allColliders;
        }

        public override void OnActivate()
        {
            StartCoroutine(CheckMovement());
            if (state == VehicleRampState.Moving)
            {
                // If deactivation cut a tween short, Move restarts toward the stored target angle;
                // the target state is inferred by comparing that angle with closedAngle.
                movement = StartCoroutine(Move(_targetRot.z == closedAngle ? VehicleRampState.Closed : VehicleRampState.Open, _targetRot.z));
            }
            if (checkStuckRoutine != null)
            {
                checkStuckRoutine = StartCoroutine(CheckStuck());
            }
        }

        public override void OnDeactivate()
        {
            // Stops every coroutine on this component, the polling, any tween and the stuck check
            // alike.
            StopAllCoroutines();
        }

        private IEnumerator CheckStuck()
        {
            if (debug)
            {
                Debug.Log("VechileRamp: CheckStuck: Start");
            }

            while (enabled)
            {
                // With the default offsets the points sit 0, 9.5, 19, 32.5 and 45 units along the
                // ramp.
                Vector3 pos1 = transform.position - transform.right * offSetPos1;
                Vector3 pos2 = transform.position - transform.right * offSetPos2;
                Vector3 pos3 = transform.position - transform.right * offSetPos3;
                Vector3 pos4 = transform.position - transform.right * offSetPos4;
                Vector3 pos5 = transform.position - transform.right * offSetPos5;

                bool pos1touch = TouchGround(pos1);
                bool pos2touch = TouchGround(pos2);
                bool pos3touch = TouchGround(pos3);
                bool pos4touch = TouchGround(pos4);
                bool pos5touch = TouchGround(pos5);

                // Within each else-if chain a grounded point is paired with the nearest grounded
                // point after it, and a character on that span reports stuck. Example: if only
                // points 1, 3 and 5 touch ground, the spans 1–3 and 3–5 are checked. OnStuck can
                // fire more than once in one pass.
                if (pos1touch && pos2touch)
                {
                    if (SearchCharacter(pos1, pos2, -transform.up))
                    {
                        OnStuck();
                    }
                }
                else if (pos1touch && pos3touch)
                {
                    if (SearchCharacter(pos1, pos3, -transform.up))
                    {
                        OnStuck();
                    }
                }
                else if (pos1touch && pos4touch)
                {
                    if (SearchCharacter(pos1, pos4, -transform.up))
                    {
                        OnStuck();
                    }
                }
                else if (pos1touch && pos5touch)
                {
                    if (SearchCharacter(pos1, pos5, -transform.up))
                    {
                        OnStuck();
                    }
                }

                if (pos2touch && pos3touch)
                {
                    if (SearchCharacter(pos2, pos3, -transform.up))
                    {
                        OnStuck();
                    }
                }
                else if (pos2touch && pos4touch)
                {
                    if (SearchCharacter(pos2, pos4, -transform.up))
                    {
                        OnStuck();
                    }
                }
                else if (pos2touch && pos5touch)
                {
                    if (SearchCharacter(pos2, pos5, -transform.up))
                    {
                        OnStuck();
                    }
                }

                if (pos3touch && pos4touch)
                {
                    if (SearchCharacter(pos3, pos4, -transform.up))
                    {
                        OnStuck();
                    }
                }
                else if (pos3touch && pos5touch)
                {
                    if (SearchCharacter(pos3, pos5, -transform.up))
                    {
                        OnStuck();
                    }
                }

                if (pos4touch && pos5touch)
                {
                    if (SearchCharacter(pos4, pos5, -transform.up))
                    {
                        OnStuck();
                    }
                }

                yield return yieldCheckFrequency;
            }
        }

        private bool TouchGround(Vector3 position)
        {
            // Casts straight down from the ramp, ignoring triggers; any hit on groundLayers counts
            // as touching ground.
            int countRay = Physics.RaycastNonAlloc(position, -transform.up, rayHits, rayLenght, groundLayers, QueryTriggerInteraction.Ignore);
            if (debug && countRay > 0)
            {
                Debug.DrawRay(position, -transform.up * rayLenght, Color.red, checkFrequency);
            }
            return countRay > 0;
        }

        /// <summary>
        /// Both points are moved half a ray length along dir, below the ramp, then one ray is cast
        /// from the first point toward the second, its length computed by MathTool.Sqrt2 from the
        /// squared span. With ray length 1.5 both points drop 0.75 units.
        /// </summary>
        private bool SearchCharacter(Vector3 startPos, Vector3 endPos, Vector3 dir)
        {
            dir *= rayLenght / 2f;
            startPos += dir;
            endPos += dir;
            dir = endPos - startPos;

            int countRay = Physics.RaycastNonAlloc(startPos, dir, rayHits, MathTool.Sqrt2(dir.sqrMagnitude), characterLayer, QueryTriggerInteraction.Ignore);
            bool state = countRay > 0;

            if (debug)
            {
                Debug.DrawLine(startPos, endPos, state ? Color.magenta : Color.blue, checkFrequency);
            }

            return state;
        }

        /// <summary>
        /// Starting twice has no effect thanks to the null check; stopping clears the reference so
        /// a later call can start the check again.
        /// </summary>
        public void EnableStuckCheck(bool state)
        {
            if (state)
            {
                if (checkStuckRoutine == null)
                {
                    checkStuckRoutine = StartCoroutine(CheckStuck());
                }
            }
            else
            {
                if (checkStuckRoutine != null)
                {
                    StopCoroutine(checkStuckRoutine);
                    checkStuckRoutine = null;
                }
            }
        }

        private void OnStuck()
        {
            API.Character.OnStuck();
        }

        public void OnTriggerEnterProxy(Collider collider)
        {
            // Counts contacts so overlapping colliders fire the enter event only once.
            ++enterCounts;
            if (enterCounts == 1)
            {
                onStuckTriggerEnter.Invoke();
            }
        }

        public void OnTriggerExitProxy(Collider collider)
        {
            --enterCounts;
            if (enterCounts == 0)
            {
                onStuckTriggerExit.Invoke();
            }
        }
    }
}
