using System.Collections.Generic;
using Alvitec.RigidbodyParentSystem;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A platform that moves while its engine runs and carries the rigidbodies on it
    /// (the ones its trigger proxy reports) with its velocity, as an <see cref="IParent"/>.
    /// </summary>
    public class ConstructionMovingPlatform : MonoBehaviour, IParent, ITriggerProxyRigidbodyTarget
    {
        [Header("Platform Settings")]
        [SerializeField] protected float moveSpeed = 1f;

        [Header("Platform Events")]
        [SerializeField] private UnityEvent onEngineStart;
        [SerializeField] private UnityEvent onEngineStop;

        private readonly List<GameObject> children = new List<GameObject>();
        private bool engineRunning;
        private Vector3 velocity;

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

            velocity = MoveAction(moveSpeed, 0f);

            if (transform.parent != null)
            {
                velocity = transform.parent.TransformDirection(velocity);
            }

            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i] == null)
                {
                    children.RemoveAt(i);
                    continue;
                }

                ExecuteEvents.Execute<IChild>
                (
                    target: children[i],
                    eventData: null,
                    functor: (x, y) => x.OnParentForce(velocity, Vector3.zero, ForceType.Velocity)
                );
            }
        }

        public void AddChild(GameObject child)
        {
            if (!children.Contains(child))
            {
                children.Add(child);
                ExecuteEvents.Execute<IChild>(child, null, (x, y) => x.OnParentActive(true, this));
            }
        }

        public void RemoveChild(GameObject child)
        {
            if (children.Remove(child))
            {
                ExecuteEvents.Execute<IChild>(child, null, (x, y) => x.OnParentActive(false, this));
            }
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
