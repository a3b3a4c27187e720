/*
 * Relays a rigidbody's motion to registered child objects without making them real transform
 * children. AddChild and RemoveChild keep a list with no duplicates and tell each child's IChild
 * handlers whether this proxy is active for them. Every physics step, each listed child is sent
 * the parent's velocity at its position and the parent's angular velocity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvitec.RigidbodyParentSystem
{
    /// <summary>
    /// Note that this is just a proxy, not a real parent.
    /// This prevents strange interactions between the parent and child.
    /// </summary>
    public sealed class ParentProxy : MonoBehaviour, IParent
    {
        /// <summary>
        /// When left unassigned, Start falls back to the Rigidbody on this object.
        /// </summary>
        [SerializeField()]
        private Rigidbody parent = null;

        /// <summary>
        /// Scratch values, overwritten for each child just before its event is sent synchronously.
        /// </summary>
        private Vector3 velocity;
        private Vector3 angularVelocity;

        private List<GameObject> children = new List<GameObject>();

        private void Start()
        {
            if (parent == null)
            {
                parent = this.GetComponent<Rigidbody>();
            }
        }

        private void FixedUpdate()
        {
            if (children.Count > 0)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    // Point velocity includes rotation, so when the parent spins, a child far from
                    // the centre of mass gets more speed than a near one.
                    velocity = parent.GetPointVelocity(children[i].transform.position);
                    angularVelocity = parent.angularVelocity;

                    ExecuteEvents.Execute<IChild>
                    (
                        target: children[i],
                        eventData: null,
                        functor: (x, y) =>
                        {
                            // Rigidbody isn't moved properly if we use the parent's rigidbody momentum directly
                            x.OnParentForce(velocity, angularVelocity, ForceType.Rigidbody);
                        }
                    );
                }
            }
        }

        public void AddChild(GameObject child)
        {
            // Skips a child already in the list, so it is never added or notified twice.
            if (!children.Contains(child))
            {
                children.Add(child);

                ExecuteEvents.Execute<IChild>
                (
                    target: child,
                    eventData: null,
                    functor: (x, y) =>
                    {
                        x.OnParentActive(true, this);
                    }
                );
            }
        }

        public void RemoveChild(GameObject child)
        {
            // An unknown child is ignored and gets no notification.
            if (children.Contains(child))
            {
                children.Remove(child);

                ExecuteEvents.Execute<IChild>
                (
                    target: child,
                    eventData: null,
                    functor: (x, y) =>
                    {
                        x.OnParentActive(false, this);
                    }
                );
            }
        }
    }
}
