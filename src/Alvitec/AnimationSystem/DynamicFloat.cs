using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// A float value that can change at runtime; derived classes read it from the game.
    /// </summary>
    public abstract class DynamicFloat : MonoBehaviour
    {
        /// <returns>The current value.</returns>
        public abstract float GetValue();
    }
}
