using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public static class CharacterAnimationLayer
    {
        /// <summary>
        /// normal layer of character animation state machine.
        /// </summary>
        public static int normal;

        /// <summary>
        /// Sets the layers of the character animation state machine.
        /// </summary>
        /// <param name="animator">Animator state machine object.</param>
        public static void Set(
            Animator animator)
        {
            // Must run before normal is read, which stays 0 until then. It becomes -1 if the
            // animator has no "Normal" layer.
            normal = animator.GetLayerIndex("Normal");
        }
    }
}
