/*
 * Dims a set of lights briefly and brings them back, once per call or from a loop coroutine that
 * waits a random interval between flickers. Awake captures each light's intensity, and every
 * flicker scales from those captured values.
 */
using System.Collections;
using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Makes lights flicker: a short dip of their intensity, once or at random intervals while active.
    /// </summary>
    public class AnimationLightFlicker : AnimationBase
    {
        [SerializeField]
        private Light[] lights = new Light[0];

        [SerializeField, Range(0f, 1f), Tooltip("Intensity factor at the bottom of a flicker.")]
        private float minIntensity = 0.1f;

        [SerializeField]
        private float minInterval = 2f;

        [SerializeField]
        private float maxInterval = 6f;

        [SerializeField]
        private AnimationBaseState flicker = new AnimationBaseState() { duration = 0.2f };

        private float[] baseIntensities;
        private Coroutine loopRoutine;

        protected override void Awake()
        {
            base.Awake();
            // With no lights assigned, the lights found on this object and its children are used.
            if (lights.Length == 0)
            {
                lights = GetComponentsInChildren<Light>();
            }
            baseIntensities = new float[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                baseIntensities[i] = lights[i].intensity;
            }
        }

        /// <summary>Starts flickering at random intervals.</summary>
        public void Activate()
        {
            // The null check stops a second loop from starting while one runs, and an inactive
            // object cannot start a coroutine.
            if (loopRoutine == null && isActiveAndEnabled)
            {
                loopRoutine = StartCoroutine(IFlickerLoop());
            }
        }

        /// <summary>Stops flickering and restores the lights.</summary>
        public void Deactivate()
        {
            if (loopRoutine != null)
            {
                StopCoroutine(loopRoutine);
                loopRoutine = null;
            }
            Stop();
            // Progress 0 gives a dip of 0, so each light returns to its captured intensity.
            Apply(0, 0f);
        }

        private void OnDisable()
        {
            // disabling ends the loop: Activate starts it again
            if (loopRoutine != null)
            {
                StopCoroutine(loopRoutine);
                loopRoutine = null;
            }
        }

        /// <summary>Flickers once.</summary>
        public void FlickerOnce()
        {
            PlayState(0);
        }

        private IEnumerator IFlickerLoop()
        {
            while (enabled)
            {
                // Random.Range on floats picks a wait between minInterval and maxInterval, 2 to 6
                // seconds by default.
                yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
                FlickerOnce();
            }
        }

        protected override AnimationBaseState GetState(int index)
        {
            return index == 0 ? flicker : null;
        }

        protected override void Apply(int index, float value)
        {
            // down to the minimum in the first half, back up in the second
            float dip = 1f - Mathf.Abs(2f * value - 1f);
            for (int i = 0; i < lights.Length; i++)
            {
                // With a captured intensity of 2 and minIntensity 0.1, progress 0.5 gives dip 1
                // and intensity 0.2, and progress 0.25 gives dip 0.5 and intensity 2 × 0.55 = 1.1.
                lights[i].intensity = baseIntensities[i] * Mathf.Lerp(1f, minIntensity, dip);
            }
        }
    }
}
