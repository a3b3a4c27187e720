/*
 * Carries a raft platform toward a fixed local endPos once a winch rope is attached. StartRaft
 * works only from the idle state. It starts a coroutine that has the winch reel in, waits until
 * the winch's rope length reaches its minimum, fires a vehicle-in event once, starts the inherited
 * engine and waits for the position to equal endPos exactly. It then sets the end state and
 * detaches the rope. StopRaft cancels a move that is running and returns to idle.
 */
using System.Collections;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    public sealed class ConstructionRaft : ConstructionMovingPlatform
    {
        [Header("Raft Settings")]
        [SerializeField] private Vector3 endPos;
        [Header("Events")]
        [SerializeField] private UnityEvent onVehicleIn;
        [SerializeField] private UnityEvent onReachedEnd;

        [Header("References")]
        [SerializeField] private ConstructionWinch winch;

        private RaftState raftState;
        private Coroutine moveRoutine;
        private bool haveToGetVehicleIn = true;

        public void Start()
        {
        }


        /// <summary>
        /// MoveTowards moves at most moveSpeed * deltaTime per call, for example 2 * 0.02 = 0.04
        /// units, and never overshoots. That lets localPosition become exactly endPos, which the
        /// equality wait in IMove depends on. The returned vector is the step's direction scaled to
        /// moveSpeed, and it becomes zero once the raft has arrived.
        /// </summary>
        public override Vector3 MoveAction(float speed, float y)
        {
            var moveVector = Vector3.MoveTowards(transform.localPosition, endPos, moveSpeed * Time.deltaTime);
            
            var moveVectorDirection = MathTool.Normalize(moveVector - transform.localPosition) * moveSpeed;
            
            transform.localPosition = moveVector;

            return moveVectorDirection;
        }

        public void StartRaft()
        {
            // Only Idle is accepted. OnEnd is never reset, so once the raft has arrived, every
            // later StartRaft is ignored.
            if (raftState != RaftState.Idle)
            {
                return;
            }

            if (winch.GetState() == WinchState.RopeAttached)
            {
                if (moveRoutine != null)
                {
                    StopCoroutine(moveRoutine);
                }

                moveRoutine = StartCoroutine(IMove());
            }
            else
            {
                Debug.Log("no rope attached!");
            }
        }

        private IEnumerator IMove()
        {
            raftState = RaftState.Moving;

            // The winch returns 10000 as the rope length when it holds no rope, so the loop below
            // keeps waiting until a rope exists and has been reeled in.
            if (winch.GetRopeDistance() > winch.GetMinDistance())
            {
                winch.PullWinch();
            }

            while (winch.GetRopeDistance() > winch.GetMinDistance())
            {
                yield return Waiter.waitForFixedUpdate;
            }
            
            // The flag makes onVehicleIn fire only on the first run that gets past the winch wait,
            // even after StopRaft and a restart.
            if (haveToGetVehicleIn)
            {
                onVehicleIn.Invoke();
                haveToGetVehicleIn = false;
            }

            StartEngine();

            while (transform.localPosition != endPos)
            {
                yield return Waiter.waitForFixedUpdate;
            }

            raftState = RaftState.OnEnd;
            onReachedEnd.Invoke();
            // This uses the same teardown as a rope break, so the winch goes back to Idle and lets
            // go of the rope.
            winch.DetachRope();
        }

        public void StopRaft()
        {
            // Only a raft that is moving can be stopped. StopRaft leaves the winch's state and its
            // pulling as they are.
            if (raftState != RaftState.Moving)
            {
                return;
            }

            if (moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
            }

            raftState = RaftState.Idle;

            StopEngine();
        }
    }
}
