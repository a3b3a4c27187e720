using System.Collections;
using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Base of the animations: plays one of its states on a target over time.
    /// </summary>
    public abstract class AnimationBase : MonoBehaviour
    {
        [SerializeField]
        protected Transform target;

        private Coroutine animationRoutine;

        protected virtual void Awake()
        {
            if (target == null)
            {
                target = transform;
            }
        }

        /// <summary>Sets the transform this animation moves.</summary>
        public void SetTarget(Transform target)
        {
            this.target = target;
        }

        /// <returns>The routine of the playing state (yield it to wait for its end), or null.</returns>
        public Coroutine GetAnimationRoutine()
        {
            return animationRoutine;
        }

        /// <summary>Plays the state with the given index from the target's current values.</summary>
        public void PlayState(int index)
        {
            var state = GetState(index);
            if (state == null || !isActiveAndEnabled)
            {
                return;
            }

            Stop();
            animationRoutine = StartCoroutine(IPlay(index, state));
        }

        /// <summary>Stops the playing state where it is.</summary>
        public void Stop()
        {
            if (animationRoutine != null)
            {
                StopCoroutine(animationRoutine);
                animationRoutine = null;
            }
        }

        /// <summary>Resets the animation: it stops where it is.</summary>
        public void OnReset()
        {
            Stop();
        }

        private IEnumerator IPlay(int index, AnimationBaseState state)
        {
            if (state.delay > 0)
            {
                yield return new WaitForSeconds(state.delay);
            }

            BeginState(index);
            state.onStart?.Invoke();

            if (state.duration > 0)
            {
                for (float t = 0; t < 1f; t += Time.deltaTime / state.duration)
                {
                    Apply(index, state.curve.Evaluate(t));
                    yield return null;
                }
            }

            Apply(index, state.curve.Evaluate(1f));
            animationRoutine = null;
            state.onEnd?.Invoke();
        }

        protected abstract AnimationBaseState GetState(int index);

        /// <summary>Called when a state starts, after its delay: remember the start values here.</summary>
        protected virtual void BeginState(int index)
        {
        }

        /// <summary>Applies the eased progress of a state to the target.</summary>
        protected abstract void Apply(int index, float value);
    }
}
