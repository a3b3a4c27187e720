/*
 * Fades the material alpha of a set of renderers toward 1 or 0, turning each renderer off at alpha
 * 0. FadeIn and FadeOut both go through Fade, which records the state, fills the renderer list on
 * first use and stops any running fade. It then sets the alpha at once or starts IFade, which
 * begins from the current alpha, so a reversal mid-fade continues from where it stopped.
 */
using System.Collections;
using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Fades the material alpha of renderers in and out over time.
    /// </summary>
    [AddComponentMenu("Alvitec/Toolset/Mesh Fader")]
    public sealed class MeshFader : MonoBehaviour
    {
        /// <summary>
        /// The last fade that was asked for: FadeIn = visible, FadeOut = hidden.
        /// </summary>
        public enum State
        {
            FadeIn,
            FadeOut
        }

        [Tooltip("renderers to fade; empty: all renderers in the children")]
        [SerializeField] private Renderer[] renderers;
        [SerializeField] private float fadeTime = 0.5f;
        [SerializeField] private State state = State.FadeIn;

        private Coroutine fadeRoutine;

        public State GetState()
        {
            return state;
        }

        /// <summary>
        /// Shows the renderers and fades their alpha to 1.
        /// </summary>
        public void FadeIn()
        {
            Fade(State.FadeIn);
        }

        /// <summary>
        /// Fades the alpha of the renderers to 0 and hides them.
        /// </summary>
        public void FadeOut()
        {
            Fade(State.FadeOut);
        }

        private void Fade(State target)
        {
            state = target;

            if (renderers == null || renderers.Length == 0)
            {
                renderers = GetComponentsInChildren<Renderer>();
            }

            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
                fadeRoutine = null;
            }

            float alpha = target == State.FadeIn ? 1f : 0f;

            // Coroutines cannot start on an inactive object, so in that case, or with a zero fade
            // time, the target alpha is set at once.
            if (fadeTime <= 0f || !gameObject.activeInHierarchy || !enabled)
            {
                SetAlpha(alpha);
                return;
            }

            fadeRoutine = StartCoroutine(IFade(alpha));
        }

        private IEnumerator IFade(float alpha)
        {
            float start = GetAlpha();

            // t grows by deltaTime / fadeTime. With fadeTime 0.5 at 60 frames per second, that is
            // about 0.033 a frame, or roughly 30 frames.
            for (float t = 0f; t < 1f; t += Time.deltaTime / fadeTime)
            {
                SetAlpha(Mathf.Lerp(start, alpha, t));
                yield return null;
            }

            SetAlpha(alpha);
            fadeRoutine = null;
        }

        private float GetAlpha()
        {
            // Reads the first enabled renderer. After a full fade out, when all are off, the next
            // fade in therefore starts at 0.
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null && renderers[i].enabled)
                {
                    return renderers[i].material.color.a;
                }
            }

            return 0f;
        }

        private void SetAlpha(float alpha)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null)
                {
                    continue;
                }

                // Reading material gives each renderer its own material instance, so other users
                // of a shared material keep their alpha.
                var color = renderer.material.color;
                color.a = alpha;
                renderer.material.color = color;
                renderer.enabled = alpha > 0f;
            }
        }
    }
}
