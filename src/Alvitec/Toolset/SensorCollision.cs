using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Sensor on a collider that keeps the colliders touching it (by trigger or collision messages); triggers are not counted.
    /// </summary>
    [AddComponentMenu("Alvitec/Toolset/Sensor Collision")]
    public sealed class SensorCollision : MonoBehaviour
    {
        [Tooltip("only colliders in these layers are counted")]
        [SerializeField] private LayerMask layers = ~0;

        private readonly List<Collider> hits = new List<Collider>();

        /// <summary>
        /// True while at least one collider touches the sensor.
        /// </summary>
        public bool HasHit()
        {
            hits.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
            return hits.Count > 0;
        }

        private void OnTriggerEnter(Collider other)
        {
            Add(other);
        }

        private void OnTriggerExit(Collider other)
        {
            hits.Remove(other);
        }

        private void OnCollisionEnter(Collision collision)
        {
            Add(collision.collider);
        }

        private void OnCollisionExit(Collision collision)
        {
            hits.Remove(collision.collider);
        }

        private void Add(Collider other)
        {
            if (other == null || other.isTrigger || !LayerTool.IsInLayer(layers, other.gameObject.layer))
            {
                return;
            }

            if (!hits.Contains(other))
            {
                hits.Add(other);
            }
        }
    }
}
