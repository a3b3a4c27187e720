/*
 * Legacy animation that sets the local Euler angles between the start rotation and start plus axis
 * times angle. The blend is the curve at the speed remapped from 0..maxSpeed to 0..1, and phase,
 * time and reverse are ignored.
 */
using UnityEngine;

using Alvitec.Toolset;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationFixRotationAngle : AnimationEaseInOut
    {
        public Vector3 axis;
        public float angle;

        public float maxSpeed = 100;


        Quaternion startRot;
        Transform transform;



        public override void OnStart()
        {
            transform = GetComponent<Transform>();
            startRot = transform.localRotation;
        }


        public override void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse)
        {
            speed = Converter.Remap(speed, 0, maxSpeed, 0, 1);
            transform.localEulerAngles = Vector3.Lerp(startRot.eulerAngles, startRot.eulerAngles + axis * angle, curve.Evaluate(speed));
        }
    }
}
