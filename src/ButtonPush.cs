/*
 * Shared settings for push buttons: the seconds and easing curves for moving the trigger in and
 * back out.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails {
    public abstract class ButtonPush : Button {
        public float inTime = 2f;
        [CurveProperty] public AnimationCurve easeInCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public float outTime = 2f;
        [CurveProperty] public AnimationCurve easeOutCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    }
}
