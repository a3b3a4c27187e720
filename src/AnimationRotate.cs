/*
 * Legacy animation that rotates the target by axis degrees times speed times deltaTime * 60 times
 * the curve value, e.g. 1.2 degrees per step at speed 1, deltaTime 0.02 and curve 1.
 */
using UnityEngine;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationRotate : AnimationEaseInOut
    {
        public Vector3 axis;



        public override void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse)
        {
            target.Rotate(axis * ((reverse ? -speed : speed) * (Time.deltaTime * 60)) * curve.Evaluate(time));
        }
    }
}
