/*
 * Caches the Animator hash IDs of three ox parameters once, when the class loads, so callers can
 * set them by integer instead of by string.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public static class OxAnimationParameter
    {
        public static int WalkAlert = Animator.StringToHash("WalkAlert");
        public static int Speed = Animator.StringToHash("Speed");
        public static int IdleOffset = Animator.StringToHash("IdleOffset");
    }
}
