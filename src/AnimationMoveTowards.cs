/*
 * Legacy mover that slides its local position from the start position toward endPos. Move runs a
 * fixed-update coroutine whose speed is shaped by speedCurve over progress, and it can lock the
 * component once progress passes lockTriggersOnPosition, after which Move and Stop are ignored.
 * Push moves it for pushTime seconds by an amount proportional to the force, directly or through
 * the Rigidbody in world space, with one push at a time. onEndPos fires when either one reaches
 * the end.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;

using Alvitec.Toolset;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public class AnimationMoveTowards : MonoBehaviour
    {
        public float speed = 1;
        public AnimationCurve speedCurve = AnimationCurve.Linear(0, 1, 1, 1);

        public Vector3 endPos;
        public float pushTime = 1;
        public float pushMultiplier = 0.001f;

        /// <summary>
        /// Push does nothing inside this distance from endPos, and a finished push counts as
        /// arriving when it ends inside it.
        /// </summary>
        public float pushTolerance = 0.1f;

        /// <summary>
        /// Progress fraction from 0 to 1 beyond which Move locks; 0 or less never locks.
        /// </summary>
        public float lockTriggersOnPosition;

        public bool useRigidbody = false;

        public UnityEvent onEndPos;
        public UnityEvent onMoveStart;
        public UnityEvent onMoveStop;



        Vector3 startPos;
        Vector3 startPosWorld;
        /// <summary>
        /// Computed once in Start as the start world position plus the local offset endPos -
        /// startPos.
        /// </summary>
        Vector3 endPosWorld;

        Coroutine moveRoutine;
        Coroutine pushRoutine;



        bool locked = false;



        Transform transform;
        Rigidbody rigidbody;



        void Start()
        {
            transform = GetComponent<Transform>();
            startPos = transform.localPosition;

            if (useRigidbody)
            {
                rigidbody = GetComponent<Rigidbody>();
                startPosWorld = transform.position;
                endPosWorld = transform.position + (endPos - startPos);
            }
        }


        public void Move()
        {
            if (locked)
                return;

            if (moveRoutine != null)
                StopCoroutine(moveRoutine);

            moveRoutine = StartCoroutine(IMove());
        }


        IEnumerator IMove()
        {
            onMoveStart.Invoke();

            // MoveTowards lands exactly on endPos, so the equality test ends the loop.
            while (transform.localPosition != endPos)
            {
                //in case the line between startPOs and endPos is very small but distance between the vehicle and endPOs is big then, there can be a case that the vehicle can trigger unsettle while moving as an unplanned behaviour, but if the line between startPos and endPos is big this unplanned behaviour not happens since distance between vehicle and endPos can easily be inside the tolerated range
                float distance = Vector3.Distance(transform.localPosition, endPos);
                float maxDinstace = Vector3.Distance(startPos, endPos);
                // t is progress toward endPos: with 4 units from start to end and 1 unit left,
                // InverseLerp(4, 0, 1) = 0.75. That value picks the speed from speedCurve and is
                // compared with lockTriggersOnPosition.
                float t = Mathf.InverseLerp(maxDinstace, 0, distance);

                if (lockTriggersOnPosition > 0 && t >= lockTriggersOnPosition)
                    locked = true;

                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, speed * speedCurve.Evaluate(t) * Time.fixedDeltaTime);

                yield return Waiter.waitForFixedUpdate;
            }

            onEndPos.Invoke();
        }


        /// <summary>
        /// A new push is ignored while one is running or when already within pushTolerance of
        /// endPos.
        /// </summary>
        public void Push(Vector3 force)
        {
            if (Vector3.Distance(transform.localPosition, endPos) > pushTolerance)
                if (pushRoutine == null)
                    pushRoutine = StartCoroutine(IPush(force));
        }


        IEnumerator IPush(Vector3 force)
        {
            // Each step moves force magnitude times fixedDeltaTime times pushMultiplier, e.g. 500
            // * 0.02 * 0.001 = 0.01 units.
            yield return Waiter.WaitForFixedUpdate(this, pushTime, (t) =>
            {
                if (useRigidbody)
                    rigidbody.MovePosition(Vector3.MoveTowards(transform.position, endPosWorld, force.magnitude * Time.fixedDeltaTime * pushMultiplier));
                else
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, force.magnitude * Time.fixedDeltaTime * pushMultiplier);
            });

            // Arrival is judged on the local position, even in Rigidbody mode.
            if (Vector3.Distance(transform.localPosition, endPos) < pushTolerance)
                onEndPos.Invoke();

            pushRoutine = null;
        }


        /// <summary>
        /// A locked mover ignores Stop; otherwise onMoveStop fires even when no move is running.
        /// </summary>
        public void Stop()
        {
            if (locked)
                return;

            onMoveStop.Invoke();

            if (moveRoutine != null)
                StopCoroutine(moveRoutine);
        }
    }
}
