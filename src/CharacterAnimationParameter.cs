/*
 * Caches the hash of each animator parameter name once, through Animator.StringToHash, so callers
 * can set parameters by int instead of hashing the string on every call.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public static class CharacterAnimationParameter
    {
        /// <summary>
        /// These fields are static but not readonly, so a change made anywhere applies to every
        /// user.
        /// </summary>
        public static int idle = Animator.StringToHash("idle");
        public static int idleVariation = Animator.StringToHash("idleVariation");
        public static int sit = Animator.StringToHash("sit");
        public static int wakeUp = Animator.StringToHash("wakeUp");
        public static int walk = Animator.StringToHash("walk");
        public static int jump = Animator.StringToHash("jump");
        public static int falling = Animator.StringToHash("falling");
        public static int parachute = Animator.StringToHash("parachute");
        public static int walkSpeed = Animator.StringToHash("walkSpeed");
        public static int windSpeed = Animator.StringToHash("windSpeed");
        public static int item = Animator.StringToHash("item");
    }
}
