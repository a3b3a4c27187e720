/*
 * Legacy animation that scales the transform between its start scale and start plus axis times
 * scale. With a speed source the blend comes from the remapped speed, as in the rotation-angle
 * variant. Without one it follows the phase time along the curve, starting from the start scale
 * or, with dynamicStartScale, from the scale captured just before the phase. reverse heads back to
 * the start scale.
 */
using UnityEngine;

using Alvitec.Toolset;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationFixScaling : AnimationEaseInOut
    {
        public Vector3 axis;
        public float scale;

        public bool dynamicStartScale = false;

        public float maxSpeed = 100;


        Vector3 startScale;

        Vector3 dynamicScale;

        Transform transform;



        public override void OnStart()
        {
            transform = GetComponent<Transform>();
            startScale = transform.localScale;
        }


        /// <summary>
        /// Runs before each phase's steps, so a phase that was cut off continues from wherever the
        /// previous one left the scale.
        /// </summary>
        public override void BeforeAction()
        {
            if (dynamicStartScale)
                dynamicScale = transform.localScale;
        }


        public override void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse)
        {
            if (speedSource)
            {
                speed = Converter.Remap(speed, 0, maxSpeed, 0, 1);
                transform.localScale = Vector3.Lerp(startScale, startScale + axis * scale, curve.Evaluate(speed));
            }
            else
            {
                Vector3 s;
                if (dynamicStartScale)
                    s = dynamicScale;
                else
                    s = startScale;

                if (reverse)
                    transform.localScale = Vector3.Lerp(s, startScale, curve.Evaluate(time));
                else
                    transform.localScale = Vector3.Lerp(s, startScale + axis * scale, curve.Evaluate(time));
            }
        }
    }
}
