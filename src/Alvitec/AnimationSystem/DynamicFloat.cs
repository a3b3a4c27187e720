using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// A float value that can change at runtime, e.g. the speed source of an animation.
    /// Derived classes read their value from the game; the base returns its serialized value.
    /// </summary>
    public class DynamicFloat : MonoBehaviour
    {
        [SerializeField]
        private float value = 1f;

        /// <returns>The current value.</returns>
        public virtual float GetValue()
        {
            return value;
        }
    }
}
