/*
 * Scales the target from state to state. Each ScaleState holds a goal scale, BeginState records
 * the scale at the moment the state starts, and Apply interpolates from that by the eased value. A
 * state therefore starts from wherever the previous one stopped.
 */
using System;
using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Scales the target from its current local scale to the fixed scale of a state.
    /// </summary>
    public class AnimationFixedScaling : AnimationBase
    {
        [Serializable]
        public class ScaleState : AnimationBaseState
        {
            public Vector3 scale = Vector3.one;
        }

        [SerializeField]
        private ScaleState[] states = new ScaleState[0];

        private Vector3 startScale;

        protected override AnimationBaseState GetState(int index)
        {
            // An out-of-range index yields null, which makes PlayState do nothing.
            return index >= 0 && index < states.Length ? states[index] : null;
        }

        protected override void BeginState(int index)
        {
            startScale = target.localScale;
        }

        protected override void Apply(int index, float value)
        {
            target.localScale = startScale + (states[index].scale - startScale) * value;
        }
    }
}
