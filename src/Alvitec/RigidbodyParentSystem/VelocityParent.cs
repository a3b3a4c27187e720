using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvitec.RigidbodyParentSystem
{
    /// <summary>
    /// A parent without rigidbody: passes the velocity of its moving transform to its children.
    /// </summary>
    public class VelocityParent : MonoBehaviour, IParent
    {
        private readonly List<GameObject> children = new List<GameObject>();

        /// <summary>
        /// Passes the velocity (world space) to the children; destroyed children are dropped.
        /// </summary>
        protected void PassVelocity(Vector3 velocity)
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i] == null)
                {
                    children.RemoveAt(i);
                    continue;
                }

                ExecuteEvents.Execute<IChild>(children[i], null, (x, y) => x.OnParentForce(velocity, Vector3.zero, ForceType.Velocity));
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
    }
}
