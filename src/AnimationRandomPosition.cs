/*
 * Legacy animation like AnimationPosition, except the axis is drawn once at start from the min-max
 * ranges and the speed can be swapped for a random fixed value.
 */
using UnityEngine;

using Alvitec.Toolset;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public sealed class AnimationRandomPosition : AnimationEaseInOut
    {
        [MinMaxInput]
        public Vector2 randomSpeed;
        [MinMaxInput]
        public Vector2 randomX;
        [MinMaxInput]
        public Vector2 randomY;
        [MinMaxInput]
        public Vector2 randomZ;



        float finalSpeed;

        Vector3 axis;



        public override void OnStart()
        {
            axis.x = Random.Range(randomX.x, randomX.y);
            axis.y = Random.Range(randomY.x, randomY.y);
            axis.z = Random.Range(randomZ.x, randomZ.y);

            // A zero randomSpeed range keeps the phase speed. So does a drawn value of exactly 0,
            // since Action only overrides with a nonzero finalSpeed.
            if (randomSpeed != default(Vector2))
                finalSpeed = Random.Range(randomSpeed.x, randomSpeed.y);
        }


        public override void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse)
        {
            if (finalSpeed != 0)
                speed = finalSpeed;

            target.Translate(axis * (reverse ? -speed : speed) * curve.Evaluate(time));
        }
    }
}
