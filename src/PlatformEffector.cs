using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Colliders the character walks on (the ones on this object). They are off on the vehicle itself and switched on
    /// in its visual copy (<see cref="VehiclePartCopy"/>), which the character collides with.
    /// </summary>
    public sealed class PlatformEffector : MonoBehaviour
    {
        private bool isActive;

        private void Awake()
        {
            SetActive(isActive);
        }

        public void SetActive(bool state)
        {
            isActive = state;

            Collider[] colliders = GetComponents<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = state;
            }
        }
    }
}
