using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvitec.RigidbodyParentSystem
{
    /// <summary>
    /// A parent without rigidbody: passes the velocity of its moving transform to its children.
    /// </summary>
    public sealed class VelocityParent : MonoBehaviour, IParent
    {
        private readonly List<GameObject> children = new List<GameObject>();
        private Vector3 lastPosition;
        private Vector3 velocity;

        private void OnEnable()
        {
            lastPosition = transform.position;
        }

        private void FixedUpdate()
        {
            velocity = (transform.position - lastPosition) / Time.fixedDeltaTime;
            lastPosition = transform.position;

            for (int i = 0; i < children.Count; i++)
            {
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
