/*
 * Holds a radio's music event, its play and stop fade times and its Transform for callers to
 * query, and draws a blue gizmo of its collider in the editor.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Provides a music source and its fade times for radios.
    /// </summary>
    public class TriggerRadioSource : MonoBehaviour
    {
        [SerializeField] private FmodEvent musicSource;
        /// <summary>
        /// This field hides the inherited transform property. It is filled in Awake, so
        /// GetTransform returns null if called earlier.
        /// </summary>
        private Transform transform;
        [SerializeField] private float playFadeTime = 1;
        [SerializeField] private float stopFadeTime = 1;

        private void Awake()
        {
            transform = GetComponent<Transform>();
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public FmodEvent GetMusic()
        {
            return musicSource;
        }

        public float GetPlayFadeTime()
        {
            return playFadeTime;
        }

        public float GetStopFadeTime()
        {
            return stopFadeTime;
        }

        /// <summary>
        /// Draws a debug shape in case of a collider component
        /// </summary>
        private void OnDrawGizmos()
        {
            if (GetComponent<Collider>() != null) 
            {
                var transform = GetComponent<Transform>();
                var collider = GetComponent<Collider>();

                Gizmos.color = Color.blue;

                // If the collider is a sphere, draw a wire sphere
                if (collider.GetType() == typeof(SphereCollider))
                {
                    var scale = transform.lossyScale;
                    float absoluteScale = Mathf.Max(new float[] { 
                    Mathf.Abs(scale.x), 
                    Mathf.Abs(scale.y), 
                    Mathf.Abs(scale.z) });

                    // The radius is scaled by the largest absolute lossyScale axis, as Unity does
                    // for sphere colliders. Scale (1, -3, 2) with radius 0.5 draws 1.5.
                    Gizmos.DrawWireSphere(GetComponent<SphereCollider>().bounds.center, GetComponent<SphereCollider>().radius * absoluteScale);
                }
                else
                {
                    // Other colliders are drawn as an axis-aligned box of the bounds size,
                    // centered on the transform position rather than the bounds center.
                    Gizmos.DrawWireCube(transform.position, collider.bounds.size);
                }
            }
        }

    }
}
