using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Receives the trigger messages of colliders forwarded by a <see cref="TriggerProxy"/>.
    /// </summary>
    public interface ITriggerProxyTarget
    {
        void OnTriggerEnterProxy(Collider collider);
        void OnTriggerExitProxy(Collider collider);
    }

    /// <summary>
    /// Receives a rigidbody once when its first collider enters a <see cref="TriggerProxy"/> and once when its last one leaves.
    /// </summary>
    public interface ITriggerProxyRigidbodyTarget
    {
        void OnRigidbodyEnterProxy(Rigidbody rigidbody);
        void OnRigidbodyExitProxy(Rigidbody rigidbody);
    }

    /// <summary>
    /// Sits on a trigger collider's game object and forwards its trigger messages to a target
    /// (the serialized one, else the nearest behaviour in the parents that implements a proxy interface).
    /// </summary>
    [AddComponentMenu("Alvitec/Toolset/Trigger Proxy")]
    public sealed class TriggerProxy : MonoBehaviour
    {
        [Tooltip("receiver (ITriggerProxyTarget and/or ITriggerProxyRigidbodyTarget); empty: searched in the parents")]
        [SerializeField] private MonoBehaviour target;
        [Tooltip("only colliders in these layers are forwarded")]
        [SerializeField] private LayerMask layers = ~0;

        /// <summary>
        /// Each rigidbody maps to its colliders now inside. Its enter and exit are handed on when
        /// this list becomes non-empty and empty again.
        /// </summary>
        private readonly Dictionary<Rigidbody, List<Collider>> rigidbodies = new Dictionary<Rigidbody, List<Collider>>();
        /// <summary>
        /// Colliders whose enter was handed on; only these get an exit.
        /// </summary>
        private readonly HashSet<Collider> handedOn = new HashSet<Collider>();

        private void FixedUpdate()
        {
            // Unity sends no exit for a collider disabled inside: forget it, so its next enter is handed on;
            // a rigidbody left without colliders inside is handed on as gone
            handedOn.RemoveWhere(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
            // The keys are copied because entries are removed inside the loop, and changing a
            // Dictionary while enumerating it throws.
            foreach (var body in new List<Rigidbody>(rigidbodies.Keys))
            {
                var inside = rigidbodies[body];
                inside.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
                if (inside.Count == 0)
                {
                    rigidbodies.Remove(body);
                    var bodyTarget = GetTarget<ITriggerProxyRigidbodyTarget>();
                    if (bodyTarget != null)
                    {
                        bodyTarget.OnRigidbodyExitProxy(body);
                    }
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!LayerTool.IsInLayer(layers, other.gameObject.layer))
            {
                return;
            }

            // A repeated enter is handed on again, but the set still holds the collider once.
            handedOn.Add(other);
            var colliderTarget = GetTarget<ITriggerProxyTarget>();
            if (colliderTarget != null)
            {
                colliderTarget.OnTriggerEnterProxy(other);
            }

            var body = other.attachedRigidbody;
            if (body == null)
            {
                return;
            }

            List<Collider> inside;
            if (!rigidbodies.TryGetValue(body, out inside))
            {
                inside = new List<Collider>();
                rigidbodies[body] = inside;
            }

            // Read before adding, so only the rigidbody's first collider inside sends the
            // rigidbody enter.
            bool first = inside.Count == 0;
            // A repeated enter must not add the collider twice, or the rigidbody would never be
            // seen to leave.
            if (!inside.Contains(other))
            {
                inside.Add(other);
            }

            var bodyTarget = GetTarget<ITriggerProxyRigidbodyTarget>();
            if (first && bodyTarget != null)
            {
                bodyTarget.OnRigidbodyEnterProxy(body);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // a collider handed on at its enter is handed on at its exit, whatever its layer is by then
            if (!handedOn.Remove(other))
            {
                return;
            }

            var colliderTarget = GetTarget<ITriggerProxyTarget>();
            if (colliderTarget != null)
            {
                colliderTarget.OnTriggerExitProxy(other);
            }

            var body = other.attachedRigidbody;
            List<Collider> inside;
            // Also ends here when FixedUpdate has already dropped the rigidbody or the collider
            // has no rigidbody.
            if (body == null || !rigidbodies.TryGetValue(body, out inside))
            {
                return;
            }

            // Unity sends no exit for colliders disabled or destroyed inside: drop those too
            inside.Remove(other);
            inside.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
            if (inside.Count > 0)
            {
                return;
            }

            rigidbodies.Remove(body);

            var bodyTarget = GetTarget<ITriggerProxyRigidbodyTarget>();
            if (bodyTarget != null)
            {
                bodyTarget.OnRigidbodyExitProxy(body);
            }
        }

        private T GetTarget<T>() where T : class
        {
            // A destroyed target compares equal to null, so the search runs again.
            if (target == null)
            {
                target = FindTarget();
            }

            // Null if the target lacks this interface; that kind of message is dropped.
            return target as T;
        }

        private MonoBehaviour FindTarget()
        {
            // The search starts at this object. The first behaviour with either interface wins,
            // even if it implements only one.
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var behaviour in t.GetComponents<MonoBehaviour>())
                {
                    if (behaviour is ITriggerProxyTarget || behaviour is ITriggerProxyRigidbodyTarget)
                    {
                        return behaviour;
                    }
                }
            }

            return null;
        }
    }
}
