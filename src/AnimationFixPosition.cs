/*
 * Legacy animation that moves the target's local position toward endPos at a constant rate. With
 * pongBehaviour it heads back to the start position, switching direction whenever it sits exactly
 * on either end.
 */
using UnityEngine;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationFixPosition : AnimationEaseInOut
    {
        public Vector3 endPos;

        public bool pongBehaviour = true;


        Vector3 startPos;
        Vector3 _endPos;



        public override void OnStart()
        {
            startPos = target.localPosition;
            _endPos = endPos;
        }


        /// <summary>
        /// All three phases move the same way, and time, curve and reverse are ignored. Each call
        /// moves speed times deltaTime, e.g. speed 2 and deltaTime 0.02 move 0.04 units.
        /// </summary>
        public override void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse)
        {
            if (target.localPosition == startPos)
                _endPos = endPos;

            if (pongBehaviour && target.localPosition == endPos)
                _endPos = startPos;

            if (state == AnimationStateType.EaseIn)
                target.localPosition = Vector3.MoveTowards(target.localPosition, _endPos, speed * Time.deltaTime);

            if (state == AnimationStateType.Loop)
                target.localPosition = Vector3.MoveTowards(target.localPosition, _endPos, speed * Time.deltaTime);

            if (state == AnimationStateType.EaseOut)
                target.localPosition = Vector3.MoveTowards(target.localPosition, _endPos, speed * Time.deltaTime);
        }
    }
}
