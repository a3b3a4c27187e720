/*
 * Fades a set of lights from their current intensity to either onIntensity or zero, using one
 * shared state. That state's duration and curve are refreshed from blinkSpeed and blinkEaseInCurve
 * each time it is fetched. SetOn and SetOff only pick the goal intensity and replay that state.
 * Lights are enabled before a fade on and disabled once a fade off reaches its end.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Fades lights on and off: on with the blink ease-in curve over the blink speed (seconds).
    /// </summary>
    public class AnimationLight : AnimationBase
    {
        [SerializeField]
        private Light[] lights = new Light[0];

        [SerializeField]
        private float onIntensity = 1f;

        [SerializeField, Tooltip("Seconds to fade on or off.")]
        private float blinkSpeed = 0.2f;

        [SerializeField, CurveProperty]
        private AnimationCurve blinkEaseInCurve = AnimationCurve.Linear(0, 0, 1, 1);

        private readonly AnimationBaseState fadeState = new AnimationBaseState();
        private float startIntensity;
        private float endIntensity;

        protected override void Awake()
        {
            base.Awake();
            if (lights.Length == 0)
            {
                // With no lights assigned, the Light components on this object and its children
                // are used.
                lights = GetComponentsInChildren<Light>();
            }
        }

        /// <summary>Fades the lights on.</summary>
        public void SetOn()
        {
            endIntensity = onIntensity;
            SetLightsEnabled(true);
            PlayState(0);
        }

        /// <summary>Fades the lights off.</summary>
        public void SetOff()
        {
            endIntensity = 0f;
            PlayState(0);
        }

        public void SetBlinkEaseInCurve(AnimationCurve curve)
        {
            blinkEaseInCurve = curve;
        }

        public void SetBlinkSpeed(float speed)
        {
            blinkSpeed = speed;
        }

        protected override AnimationBaseState GetState(int index)
        {
            // Copied on every fetch, so values given through the setters apply from the next SetOn
            // or SetOff.
            fadeState.duration = blinkSpeed;
            fadeState.curve = blinkEaseInCurve;
            return index == 0 ? fadeState : null;
        }

        protected override void BeginState(int index)
        {
            // Starts from the first light's intensity, or 0 when that light is disabled, so a
            // switched-off light fades on from 0; all lights then share this value.
            startIntensity = lights.Length > 0 && lights[0].enabled ? lights[0].intensity : 0f;
        }

        protected override void Apply(int index, float value)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].intensity = Mathf.Lerp(startIntensity, endIntensity, value);
            }
            // Disabling happens only at the end of a fade off: value 1 with goal 0 switches the
            // lights off.
            if (value >= 1f && endIntensity <= 0f)
            {
                SetLightsEnabled(false);
            }
        }

        private void SetLightsEnabled(bool state)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].enabled = state;
            }
        }
    }
}
