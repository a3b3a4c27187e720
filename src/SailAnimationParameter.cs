/*
 * Caches the Animator hash for the sailOn parameter, avoiding repeated string hashing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvitec.FarLoneSails
{
    public static class SailAnimationParameter
    {
        public static int sailOn = Animator.StringToHash("sailOn");
    }
}
