using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Moves the target from its current local position to a fixed local position.
    /// A curve that returns to 0 moves it there and back.
    /// </summary>
    public class AnimationFixedPosition : AnimationBase
    {
        [SerializeField]
        private Vector3 position;

        [SerializeField]
        private AnimationBaseState state = new AnimationBaseState();

        private Vector3 startPos;

        /// <summary>Plays the animation.</summary>
        public void PlayState()
        {
            PlayState(0);
        }

        protected override AnimationBaseState GetState(int index)
        {
            return index == 0 ? state : null;
        }

        protected override void BeginState(int index)
        {
            startPos = target.localPosition;
        }

        protected override void Apply(int index, float value)
        {
            target.localPosition = startPos + (position - startPos) * value;
        }
    }
}
