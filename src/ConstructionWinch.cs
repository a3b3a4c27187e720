/*
 * Anchors a rope carried by a character to the holder transform and can reel it in. A trigger
 * proxy reports a character coming and going; entry subscribes to that character's take input and
 * locks its rope. Take while Idle moves the rope from the character to the holder, switches to
 * RopeAttached and registers the winch with any vehicle leash that owns that rope; take again
 * hands the rope back. PullWinch shortens the rope's maximum length on each fixed step down to
 * minDistance. DetachRope and a rope break both run one teardown, which returns to Idle.
 */
using System.Collections;
using Alvitec.RopeSystem;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    public sealed class ConstructionWinch : MonoBehaviour, ITriggerProxyRigidbodyTarget
    {
        [Header("Settings")]
        [SerializeField] private WinchState state;

        [SerializeField] private Transform holder;

        [SerializeField] private float minDistance = 2f;
        [SerializeField] private float speed;
        [SerializeField] private float force;

        [SerializeField] private float pushBackForceMultiplier = 1f;
        [SerializeField] private float forceMultiplier;

        [SerializeField] private bool allowPushBack;

        [SerializeField] private PushBackConstraints pushBackConstraints;

        [SerializeField] private bool debug;
        
        [Header("Events")]
        [SerializeField] private UnityEvent onAttach;
        [SerializeField] private UnityEvent onDetach;
        [SerializeField] private UnityEvent onReachMinDistance;

        [SerializeField] private UnityEventVector3 onRopePushBack;

        /// <summary>
        /// Null whenever no pull coroutine is running. PullWinch uses this to refuse a second pull.
        /// </summary>
        private Coroutine pullingRoutine;
        private bool isPulling;

        /// <summary>
        /// Only one character is tracked at a time. Others that enter while it is set are ignored.
        /// </summary>
        private Character nearCharacter;

        /// <summary>
        /// Set either from the entering character, locked only, or by take, which plants the rope
        /// at the holder. It is cleared on break, on detach, and on exit while Idle.
        /// </summary>
        private Rope rope;

        private void Start()
        {
        }

        public WinchState GetState()
        {
            return state;
        }

        public float GetMinDistance()
        {
            return minDistance;
        }

        private void SetState(WinchState newState)
        {
            state = newState;
        }

        public void PullWinch()
        {
            // Pulling starts only while a rope is attached and no pull is already running.
            // Repeated calls do nothing.
            if (!(state == WinchState.RopeAttached && pullingRoutine == null))
            {
                return;
            }

            pullingRoutine = StartCoroutine(IPullWinch());
        }

        public float GetForceMultiplier()
        {
            return forceMultiplier;
        }

        public bool IsPushBackAllowed()
        {
            return allowPushBack;
        }

        private IEnumerator IPullWinch()
        {
            isPulling = true;

            // The maximum length first snaps to the actual distance, so reeling starts from the
            // rope's real length rather than an older maximum.
            rope.SetMaxDistance(rope.GetDistance());

            // Reaching minDistance does not end the loop, so onReachMinDistance fires on every
            // step spent at the minimum. Only disabling the component or clearing the rope ends
            // it.
            while (enabled && rope != null)
            {
                // When the rope has been stretched past its maximum, the maximum is raised to just
                // above the distance. For example, a distance of 5.3 gives a maximum of 5.4.
                if (rope.GetMaxDistance() < rope.GetDistance())
                {
                    rope.SetMaxDistance(rope.GetDistance() + 0.1f);
                }

                // By this point the maximum is never below the distance, so the shortening step
                // runs on every iteration. With a maximum of 2.01, speed 1 and a step of 0.02, the
                // result is 1.99, which is clamped to 2.
                if (rope.GetMaxDistance() >= rope.GetDistance())
                {
                    var distance = Mathf.Clamp(rope.GetMaxDistance() - speed * Time.fixedDeltaTime, minDistance, float.MaxValue);
                    rope.SetMaxDistance(distance);
                    
                    if (distance <= minDistance)
                    {
                        onReachMinDistance.Invoke();
                    }
                }

                yield return Waiter.waitForFixedUpdate;
            }

            isPulling = false;
            pullingRoutine = null;
        }

        public void StopPullWinch()
        {
            if (pullingRoutine != null)
            {
                StopCoroutine(pullingRoutine);
                pullingRoutine = null;
            }

            isPulling = false;
        }

        public bool IsPulling()
        {
            return isPulling;
        }

        /// <summary>
        /// This returns the rope's maximum length, which the pull shortens, not the measured
        /// distance. The 10000 with no rope keeps the raft's wait on the minimum distance from
        /// passing.
        /// </summary>
        public float GetRopeDistance()
        {
            if (rope != null)
            {
                return rope.GetMaxDistance();
            }

            return 10000f;
        }

        private void OnPlayerPressTake(Character character)
        {
            if (debug)
            {
                Debug.Log(character.name + " pressed take");
            }

            if (state == WinchState.Idle)
            {
                // The winch takes over the rope's break and push-back events, and the rope is
                // removed from the character.
                if (character.GetRope() != null)
                {
                    rope = character.GetRope();
                    rope.onRopeBreak += OnRopeBreak;
                    rope.onRopePushBack += OnRopePushBack;
                    character.RemoveRope();
                }
                else
                {
                    if (debug)
                    {
                        Debug.Log("character has no rope!");
                    }

                    return;
                }
                
                if (debug)
                {
                    Debug.Log("planted new rope");
                }

                // force becomes the rope's push-back multiplier while it is on the winch. Both
                // detach paths call SetLastPushBackMultiplier.
                rope.SetPushBackMultiplier(force);
                rope.PlantRope(holder, holder, Vector3.zero, Vector3.zero, Vector3.zero, true);
                SetState(WinchState.RopeAttached);

                // Whichever vehicle leash owns this rope is pointed at the winch. Both the
                // hand-back path and the break path clear it again.
                if (API.Vehicle.modules.leashFront.GetRope() == rope)
                {
                    API.Vehicle.modules.leashFront.SetCurrentWinch(this);
                }

                if (API.Vehicle.modules.leashBack.GetRope() == rope)
                {
                    API.Vehicle.modules.leashBack.SetCurrentWinch(this);
                }

                onAttach.Invoke();
                
            }
            else if (state == WinchState.RopeAttached)
            {
                // Handing the rope back first unsubscribes its events, so a later break or
                // push-back no longer reaches this winch. The rope's maximum length is reset, and
                // the rope is planted on the character at a 0.5 z offset.
                rope.onRopeBreak -= OnRopeBreak;
                rope.onRopePushBack -= OnRopePushBack;
                
                rope.SetLastPushBackMultiplier();
                rope.ResetMaxDistance();
                rope.PlantRope(character.transform, character.GetCharacterBody(),
                    new Vector3(0f, 0f, 0.5f), new Vector3(1f, 0f, 0f), Vector3.zero, true);
                character.SetRope(rope);

                SetState(WinchState.Idle);

                if (API.Vehicle.modules.leashFront.GetRope() == rope)
                {
                    API.Vehicle.modules.leashFront.SetCurrentWinch(null);
                }

                if (API.Vehicle.modules.leashBack.GetRope() == rope)
                {
                    API.Vehicle.modules.leashBack.SetCurrentWinch(null);
                }

                onDetach.Invoke();
            }
        }

        public void DetachRope(bool unlock = false)
        {
            // This runs the same teardown as a rope break.
            OnRopeBreak();
        }

        public void SetAllowPushBack(bool state)
        {
            allowPushBack = state;
        }

        public void OnRopePushBack(Vector3 force)
        {
            if (!allowPushBack)
            {
                return;
            }
            
            // The force is reversed and scaled before the constraints apply. For example, (2,0,0)
            // with a multiplier of 1.5 gives (-3,0,0), which becomes zero if resetX is set.
            onRopePushBack.Invoke(pushBackConstraints.GetValue(-force * pushBackForceMultiplier));
        }

        public void OnRopeBreak()
        {
            // State and pulling are reset first. The steps after this are skipped when there is no
            // rope, so a repeated call only re-asserts Idle.
            SetState(WinchState.Idle);
            StopPullWinch();

            if (rope != null)
            {
                if (API.Vehicle.modules.leashFront.GetRope() == rope)
                {
                    API.Vehicle.modules.leashFront.SetCurrentWinch(null);
                }

                if (API.Vehicle.modules.leashBack.GetRope() == rope)
                {
                    API.Vehicle.modules.leashBack.SetCurrentWinch(null);
                }

                rope.SetLastPushBackMultiplier();
                rope.ResetMaxDistance();   
                rope.Lock(false);
                // The events are unsubscribed and the reference is dropped last, so this winch no
                // longer reacts to that rope.
                rope.Clear();
                rope.onRopeBreak -= OnRopeBreak;
                rope.onRopePushBack -= OnRopePushBack;
                rope = null;
            }
        }

        public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
        {
            if (nearCharacter != null) return;

            nearCharacter = rigidbody.GetComponent<Character>();
            nearCharacter.AddOnTakeListener(OnPlayerPressTake);

            // The character's rope is adopted only when the winch holds none, so an attached winch
            // keeps its own rope. Whichever rope results is locked.
            if (rope == null)
            {
                rope = nearCharacter.GetRope();
            }

            if (rope != null)
            {
                rope.Lock(true);
            }

            if (debug)
            {
                Debug.Log("added character: " + nearCharacter.name);
            }
        }

        public void OnRigidbodyExitProxy(Rigidbody rigidbody)
        {
            if (nearCharacter == null) return;

            nearCharacter.RemoveOnTakeListener(OnPlayerPressTake);

            // While Idle, the rope taken on entry is unlocked and forgotten, whether or not the
            // character still carries it. While RopeAttached, the winch keeps its rope and only
            // the listener is removed.
            if (nearCharacter.GetRope() != null && state == WinchState.Idle)
            {
                if (debug)
                {
                    Debug.Log("unlock rope: " + nearCharacter.name);
                }

                if (rope != null)
                {
                    rope.Lock(false);
                    rope.onRopeBreak -= OnRopeBreak;
                }

                rope = null;
            }
            else if (state == WinchState.Idle && rope != null)
            {
                rope.Lock(false);
                rope.onRopeBreak -= OnRopeBreak;
                rope = null;
            }

            if (debug)
            {
                Debug.Log("removed character: " + nearCharacter.name);
            }

            nearCharacter = null;
        }
    }
}
