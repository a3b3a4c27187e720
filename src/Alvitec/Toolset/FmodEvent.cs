using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Alvitec
{
    /// <summary>
    /// Plays one FMOD event at this game object, with optional fade in and fade out.
    /// </summary>
    [AddComponentMenu("Alvitec/Toolset/Fmod Event")]
    public sealed class FmodEvent : MonoBehaviour
    {
        [Tooltip("path of the FMOD event, e.g. event:/Music/Intro")]
        [SerializeField] private string eventPath = string.Empty;

        private EventInstance instance;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private Coroutine fadeRoutine;
        private float fadeTarget;

        public Transform GetTransform()
        {
            return transform;
        }

        /// <summary>
        /// Starts the event (from the beginning) at full volume.
        /// </summary>
        public void Play()
        {
            Play(0f);
        }

        /// <summary>
        /// Starts the event (from the beginning) and fades its volume from 0 to 1 over fadeTime seconds.
        /// </summary>
        public void Play(float fadeTime)
        {
            StopFade();

            if (string.IsNullOrEmpty(eventPath))
            {
                return;
            }

            // One instance is reused for every Play. It is created once and attached so it follows
            // this transform.
            if (!instance.isValid())
            {
                instance = RuntimeManager.CreateInstance(eventPath);
                RuntimeManager.AttachInstanceToGameObject(instance, transform, GetComponent<Rigidbody>());
            }

            // Parameters set before the instance existed reach it here, before start.
            foreach (var parameter in parameters)
            {
                instance.setParameterByName(parameter.Key, parameter.Value);
            }

            // A fade needs a coroutine, which cannot run while inactive; then the event starts at
            // full volume.
            bool fade = fadeTime > 0f && isActiveAndEnabled;
            instance.setVolume(fade ? 0f : 1f);
            instance.start();

            if (fade)
            {
                fadeRoutine = StartCoroutine(IFade(1f, fadeTime));
            }
        }

        /// <summary>
        /// Stops the event.
        /// </summary>
        public void Stop()
        {
            StopFade();

            if (instance.isValid())
            {
                instance.stop(STOP_MODE.ALLOWFADEOUT);
            }
        }

        /// <summary>
        /// Fades the volume to 0 over fadeTime seconds, then stops the event; it counts as playing until then.
        /// </summary>
        public void Stop(float fadeTime)
        {
            // A zero time, an inactive object or an event that is not playing stops at once with
            // FMOD's own fade-out.
            if (fadeTime <= 0f || !isActiveAndEnabled || !IsPlaying())
            {
                Stop();
                return;
            }

            if (fadeRoutine != null && fadeTarget <= 0f)
            {
                // already fading out: callers repeat the stop every frame until the event has stopped
                return;
            }

            // A running fade-in is replaced. The fade-out starts from the current volume, so there
            // is no jump.
            StopFade();
            fadeRoutine = StartCoroutine(IFade(0f, fadeTime));
        }

        /// <summary>
        /// True while the event plays.
        /// </summary>
        public bool IsPlaying()
        {
            if (!instance.isValid())
            {
                return false;
            }

            PLAYBACK_STATE state;
            instance.getPlaybackState(out state);
            // STARTING and STOPPING count as playing too.
            return state != PLAYBACK_STATE.STOPPED;
        }

        /// <summary>
        /// Sets a parameter of the event; it is kept and given to the event again on each Play.
        /// </summary>
        public void SetParameter(string name, float value)
        {
            parameters[name] = value;

            if (instance.isValid())
            {
                instance.setParameterByName(name, value);
            }
        }

        private IEnumerator IFade(float target, float time)
        {
            fadeTarget = target;
            float start;
            instance.getVolume(out start);

            // For example, time 2 at 0.02 s frames adds 0.01 a step, about 100 frames. t never
            // reaches 1, so EndFade sets the exact target. Callers pass time > 0 only.
            for (float t = 0f; t < 1f; t += Time.deltaTime / time)
            {
                instance.setVolume(Mathf.Lerp(start, target, t));
                yield return null;
            }

            // Cleared before EndFade so OnDisable does not end the same fade again.
            fadeRoutine = null;
            EndFade(target);
        }

        private void StopFade()
        {
            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
                fadeRoutine = null;
            }
        }

        private void EndFade(float target)
        {
            instance.setVolume(target);

            if (target <= 0f)
            {
                // IMMEDIATE because the volume is already 0.
                instance.stop(STOP_MODE.IMMEDIATE);
            }
        }

        private void OnDisable()
        {
            // disabling ends the coroutine: finish a running fade at once
            if (fadeRoutine != null)
            {
                fadeRoutine = null;
                EndFade(fadeTarget);
            }
        }

        private void OnDestroy()
        {
            if (instance.isValid())
            {
                instance.stop(STOP_MODE.IMMEDIATE);
                instance.release();
                // After release the handle is cleared so isValid is false from then on.
                instance.clearHandle();
            }
        }
    }
}
