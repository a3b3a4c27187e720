using System;
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Moves the target along a path: each state gives the local offset from the target's
    /// origin per axis as curves over the state's eased progress.
    /// </summary>
    public class AnimationFollowCurve : AnimationBase
    {
        [Serializable]
        public class FollowState : AnimationBaseState
        {
            [CurveProperty] public AnimationCurve x = AnimationCurve.Linear(0, 0, 1, 0);
            [CurveProperty] public AnimationCurve y = AnimationCurve.Linear(0, 0, 1, 0);
            [CurveProperty] public AnimationCurve z = AnimationCurve.Linear(0, 0, 1, 0);
        }

        [SerializeField]
        private FollowState[] states = new FollowState[0];

        private Vector3 origin;
        private Transform originTarget;

        protected override AnimationBaseState GetState(int index)
        {
            return index >= 0 && index < states.Length ? states[index] : null;
        }

        protected override void BeginState(int index)
        {
            // the path starts where the target was when it was first animated
            if (originTarget != target)
            {
                originTarget = target;
                origin = target.localPosition;
            }
        }

        protected override void Apply(int index, float value)
        {
            var state = states[index];
            target.localPosition = origin + new Vector3(state.x.Evaluate(value), state.y.Evaluate(value), state.z.Evaluate(value));
        }
    }
}
