using Alvitec.RigidbodyParentSystem;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A platform that moves while its engine runs and carries the rigidbodies on it
    /// (the ones its trigger proxy reports) with its velocity, as a <see cref="VelocityParent"/>.
    /// </summary>
    public abstract class ConstructionMovingPlatform : VelocityParent, ITriggerProxyRigidbodyTarget
    {
        [Header("Platform Settings")]
        [SerializeField] protected float moveSpeed = 1f;

        private bool engineRunning;

        /// <summary>
        /// Moves the platform one step and returns its velocity (local to its parent).
        /// </summary>
        public abstract Vector3 MoveAction(float speed, float y);

        public void StartEngine()
        {
            engineRunning = true;
        }

        public void StopEngine()
        {
            engineRunning = false;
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
