/*
 * Fades one color property of a renderer's material toward an on or off color, starting from the
 * color the property holds when the fade begins. SetOn and SetOff pick the end color and play the
 * single fade state, whose duration comes from blinkSpeed.
 */
using UnityEngine;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Fades a material color between an off and an on color over the blink speed (seconds).
    /// </summary>
    public class AnimationMaterialColor : AnimationBase
    {
        [SerializeField]
        private Renderer targetRenderer;

        [SerializeField]
        private string colorProperty = "_Color";

        [SerializeField]
        private Color onColor = Color.white;

        [SerializeField]
        private Color offColor = Color.black;

        [SerializeField]
        private float blinkSpeed = 0.25f;

        private readonly AnimationBaseState fadeState = new AnimationBaseState();
        private Material material;
        private Color startColor;
        private Color endColor;

        protected override void Awake()
        {
            base.Awake();
            if (targetRenderer == null)
            {
                targetRenderer = GetComponent<Renderer>();
            }
            if (targetRenderer != null)
            {
                // Reading material gives this renderer its own material instance, so other
                // renderers that share the material keep their color; OnDestroy destroys that
                // instance.
                material = targetRenderer.material;
            }
        }

        private void OnDestroy()
        {
            if (material != null)
            {
                Destroy(material);
            }
        }

        public float GetBlinkSpeed()
        {
            return blinkSpeed;
        }

        /// <summary>Fades to the on color.</summary>
        public void SetOn()
        {
            endColor = onColor;
            PlayState(0);
        }

        /// <summary>Fades to the off color.</summary>
        public void SetOff()
        {
            endColor = offColor;
            PlayState(0);
        }

        protected override AnimationBaseState GetState(int index)
        {
            // Set on every fetch, so a changed blinkSpeed applies to the next fade; a value of 0
            // skips the fade loop and sets the end color at once.
            fadeState.duration = blinkSpeed;
            return index == 0 ? fadeState : null;
        }

        protected override void BeginState(int index)
        {
            if (material != null)
            {
                // Starting from the current color lets a fade that is cut off halfway continue
                // from the partly faded color.
                startColor = material.GetColor(colorProperty);
            }
        }

        protected override void Apply(int index, float value)
        {
            if (material != null)
            {
                material.SetColor(colorProperty, Color.Lerp(startColor, endColor, value));
            }
        }
    }
}
