using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Colliders the character walks on. They are off on the vehicle itself and switched on
    /// in its visual copy (<see cref="VehiclePartCopy"/>), which the character collides with.
    /// </summary>
    public sealed class PlatformEffector : MonoBehaviour
    {
        [Tooltip("platform colliders; empty: the colliders on this object")]
        [SerializeField] private Collider[] colliders;

        private bool isActive;

        private void Awake()
        {
            if (colliders == null || colliders.Length == 0)
            {
                colliders = GetComponents<Collider>();
            }

            SetActive(isActive);
        }

        public void SetActive(bool state)
        {
            isActive = state;

            if (colliders == null)
            {
                return;
            }

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != null)
                {
                    colliders[i].enabled = state;
                }
            }
        }
    }
}
