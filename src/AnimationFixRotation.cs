/*
 * Legacy animation that turns the target toward the Euler angles endRot while easing in, and back
 * toward the rotation captured in OnStart while easing out; the loop phase leaves it unchanged.
 */
using UnityEngine;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationFixRotation : AnimationEaseInOut
    {
        public Vector3 endRot;


        Quaternion startRot;



        public override void OnStart()
        {
            startRot = target.localRotation;
        }


        public override void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse)
        {
            // speed is the most degrees turned per call.
            if (state == AnimationStateType.EaseIn)
                target.localRotation = Quaternion.RotateTowards(target.localRotation, Quaternion.Euler(endRot), speed);

            // The Slerp fraction reads the curve backwards, at 1 - time.
            if (state == AnimationStateType.EaseOut)
                target.localRotation = Quaternion.Slerp(target.localRotation, startRot, curve.Evaluate(1 - time));
        }
    }
}
