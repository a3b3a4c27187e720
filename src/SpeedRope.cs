/*
 * Dynamic float giving the rope's GetDistanceDiff value scaled by multiplier.
 */
using UnityEngine;

using Alvitec.AnimationSystem;



namespace Alvitec.FarLoneSails
{
    public class SpeedRope : DynamicFloat
    {
        [SerializeField]
        RopeSystem.Rope rope;
        [SerializeField]
        float multiplier = 1;



        public override float GetValue()
        {
            return rope.GetDistanceDiff() * multiplier;
        }
    }
}
