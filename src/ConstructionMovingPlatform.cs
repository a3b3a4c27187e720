using Alvitec.RigidbodyParentSystem;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A platform that moves while its engine runs and carries the rigidbodies on it
    /// (the ones its trigger proxy reports) with its velocity, as a <see cref="VelocityParent"/>.
    /// </summary>
    public class ConstructionMovingPlatform : VelocityParent, ITriggerProxyRigidbodyTarget
    {
        [Header("Platform Settings")]
        [SerializeField] protected float moveSpeed = 1f;

        [Header("Platform Events")]
        [SerializeField] private UnityEvent onEngineStart;
        [SerializeField] private UnityEvent onEngineStop;

        private bool engineRunning;

        /// <summary>
        /// Moves the platform one step and returns its velocity (local to its parent).
        /// By default it moves along its parent's x axis with the given speed and along y with y.
        /// </summary>
        public virtual Vector3 MoveAction(float speed, float y)
        {
            var stepVelocity = new Vector3(speed, y, 0f);
            transform.localPosition += stepVelocity * Time.deltaTime;
            return stepVelocity;
        }

        public void StartEngine()
        {
            engineRunning = true;
            onEngineStart.Invoke();
        }

        public void StopEngine()
        {
            engineRunning = false;
            onEngineStop.Invoke();
        }

        private void FixedUpdate()
        {
            if (!engineRunning)
            {
                return;
            }

            Vector3 velocity = MoveAction(moveSpeed, 0f);

            if (transform.parent != null)
            {
                velocity = transform.parent.TransformDirection(velocity);
            }

            PassVelocity(velocity);
        }

        public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
        {
            AddChild(rigidbody.gameObject);
        }

        public void OnRigidbodyExitProxy(Rigidbody rigidbody)
        {
            RemoveChild(rigidbody.gameObject);
        }
    }
}
