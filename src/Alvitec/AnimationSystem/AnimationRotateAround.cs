using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Rotates the target around a point by a fixed angle over the state's time.
    /// </summary>
    public class AnimationRotateAround : AnimationBase
    {
        [SerializeField]
        private Transform point;

        [SerializeField]
        private Vector3 axis = Vector3.forward;

        [SerializeField]
        private float angle = 90f;

        [SerializeField]
        private AnimationBaseState state = new AnimationBaseState();

        private float appliedValue;

        /// <summary>Sets the point the target rotates around.</summary>
        public void SetPoint(Transform point)
        {
            this.point = point;
        }

        protected override AnimationBaseState GetState(int index)
        {
            return index == 0 ? state : null;
        }

        protected override void BeginState(int index)
        {
            appliedValue = 0f;
        }

        protected override void Apply(int index, float value)
        {
            var center = point != null ? point.position : target.position;
            target.RotateAround(center, axis, angle * (value - appliedValue));
            appliedValue = value;
        }
    }
}
