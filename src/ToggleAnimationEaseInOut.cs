/*
 * Alternates easing in two animations: the first call, or any call after second, eases in first,
 * and the next call eases in second. Calls do nothing while the component is disabled.
 */
using UnityEngine;
using System;

namespace Alvitec.FarLoneSails {
    [Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class ToggleAnimationEaseInOut : MonoBehaviour {
        #pragma warning disable 618
        public AnimationEaseInOut first;
        public AnimationEaseInOut second;
        AnimationEaseInOut last;

        public void Start() {
        }

        public void ToggleEaseIn() {
            if(!enabled) return;
            if(last == null || last == second) {
                first.EaseIn();
                last = first;
            } else if (last == first) {
                second.EaseIn();
                last = second;
            }
        }

    }
}
