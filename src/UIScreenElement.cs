using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// One screen of a <see cref="UIScreenHandler"/> sequence: fades in, stays, fades out and notifies its listeners.
    /// Runs on unscaled time, so it also runs while the game is paused.
    /// </summary>
    public class UIScreenElement : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private CanvasGroup canvasGroup;

        [Header("Settings")]
        [SerializeField] private float timeFadeIn = 1f;
        [SerializeField] private float timeShow = 3f;
        [SerializeField] private float timeFadeOut = 1f;

        private readonly List<UIScreenElementListener> listeners = new List<UIScreenElementListener>();

        public void AddListener(UIScreenElementListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Shows the screen; the listeners are notified once it has faded out.
        /// </summary>
        public void Activate()
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(IProcess());
        }

        private IEnumerator IProcess()
        {
            yield return Fade(0f, 1f, timeFadeIn);
            yield return new WaitForSecondsRealtime(timeShow);
            yield return Fade(1f, 0f, timeFadeOut);

            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].Notify(this);
            }

            gameObject.SetActive(false);
        }

        private IEnumerator Fade(float from, float to, float time)
        {
            if (canvasGroup == null)
            {
                yield break;
            }

            for (float t = 0f; t < 1f && time > 0f; t += Time.unscaledDeltaTime / time)
            {
                canvasGroup.alpha = Mathf.Lerp(from, to, t);
                yield return null;
            }

            canvasGroup.alpha = to;
        }
    }
}
