using System;
using System.Collections;
using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Shared yield instructions and timed loops for coroutines.
    /// </summary>
    public static class Waiter
    {
        public static readonly UnityEngine.WaitForFixedUpdate waitForFixedUpdate = new UnityEngine.WaitForFixedUpdate();
        public static readonly WaitForSeconds waitForHalfSecond = new WaitForSeconds(0.5f);
        public static readonly WaitForSeconds waitFor1Second = new WaitForSeconds(1f);
        public static readonly WaitForSeconds waitFor2Second = new WaitForSeconds(2f);
        public static readonly WaitForSeconds waitFor3Second = new WaitForSeconds(3f);

        /// <summary>
        /// How often a loop calls its action.
        /// </summary>
        public enum Mode
        {
            /// <summary>Config.fps times per second.</summary>
            WaitForFPS,
            /// <summary>Once per physics step.</summary>
            WaitForFixedUpdate,
            /// <summary>Once per frame.</summary>
            WaitForUpdate
        }

        /// <summary>
        /// How a loop reaches its end value: the steps run while the progress is below 1,
        /// and the last call (on the end, or after it) always gets exactly 1.
        /// </summary>
        public enum Clamp
        {
            OnEnd,
            AfterEnd
        }

        /// <summary>
        /// Settings of a timed loop run as a coroutine on a behaviour.
        /// </summary>
        public class Config
        {
            /// <summary>Behaviour that runs the coroutine.</summary>
            public MonoBehaviour behaviour;
            /// <summary>Length of the loop in seconds.</summary>
            public float duration;
            public Clamp clamp = Clamp.OnEnd;
            /// <summary>Called each step with the normalized progress 0..1.</summary>
            public Action<float> action;
            /// <summary>Called once when the loop has ended.</summary>
            public Action callback;
            /// <summary>Steps per second in mode WaitForFPS.</summary>
            public int fps = 30;

            public Config(MonoBehaviour behaviour)
            {
                this.behaviour = behaviour;
            }
        }

        /// <summary>
        /// Starts the loop of the config on its behaviour; yield the result to wait for its end.
        /// </summary>
        public static Coroutine Loop(Mode mode, Config config)
        {
            if (config == null || config.behaviour == null)
            {
                return null;
            }

            return config.behaviour.StartCoroutine(Run(mode, config));
        }

        /// <summary>
        /// Calls action once per physics step with the progress 0..1 over duration seconds.
        /// </summary>
        public static Coroutine WaitForFixedUpdate(MonoBehaviour behaviour, float duration, Action<float> action, Clamp clamp = Clamp.OnEnd)
        {
            return Loop(Mode.WaitForFixedUpdate, new Config(behaviour) { duration = duration, action = action, clamp = clamp });
        }

        /// <summary>
        /// Calls action once per frame with the progress 0..1 over duration seconds.
        /// </summary>
        public static Coroutine WaitForUpdate(MonoBehaviour behaviour, float duration, Action<float> action, Clamp clamp = Clamp.OnEnd)
        {
            return Loop(Mode.WaitForUpdate, new Config(behaviour) { duration = duration, action = action, clamp = clamp });
        }

        private static IEnumerator Run(Mode mode, Config config)
        {
            float elapsed = 0f;
            float duration = config.duration;
            YieldInstruction wait = null;

            if (mode == Mode.WaitForFixedUpdate)
            {
                wait = waitForFixedUpdate;
            }
            else if (mode == Mode.WaitForFPS)
            {
                wait = new WaitForSeconds(1f / config.fps);
            }

            while (elapsed < duration)
            {
                float progress = elapsed / duration;
                // the summed steps can miss the end by a rounding: OnEnd takes that step as the end
                if (config.clamp == Clamp.OnEnd && Mathf.Approximately(progress, 1f))
                {
                    break;
                }

                config.action?.Invoke(progress);

                float start = Time.time;
                yield return wait;

                if (mode == Mode.WaitForFixedUpdate)
                {
                    elapsed += Time.fixedDeltaTime;
                }
                else if (mode == Mode.WaitForUpdate)
                {
                    elapsed += Time.deltaTime;
                }
                else
                {
                    elapsed += Time.time - start;
                }
            }

            config.action?.Invoke(1f);
            config.callback?.Invoke();
        }
    }
}
