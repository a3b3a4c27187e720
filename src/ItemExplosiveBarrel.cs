using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// An item that blows up when it burns in the oven.
    /// </summary>
    [RequireComponent(typeof(Item))]
    public sealed class ItemExplosiveBarrel : MonoBehaviour
    {
        [Header("Events")]
        [SerializeField] private UnityEvent onBlowUp;

        private bool blownUp;

        /// <summary>
        /// Blows the barrel up once.
        /// </summary>
        public void BlowUp()
        {
            if (blownUp)
            {
                return;
            }

            blownUp = true;
            onBlowUp.Invoke();
        }
    }
}
