/*
 * Base for the legacy eased animations, each running up to three phases (ease-in, loop and
 * ease-out) as coroutines that call the subclass's Action every fixed update. Each call passes a
 * normalized time, a speed and the phase curve. Public phase methods stop whatever is running
 * before starting, and a triggerOnce phase refuses to restart once it has run. Start resolves the
 * target, runs the OnStart hook and then Init, which activates the optional speed source and
 * starts the phase chosen by state; OnEnable repeats Init after that first time. An attached
 * AnimationSpeedSource can rescale the speed each step and start phases itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

using Alvitec.Toolset;



#pragma warning disable 0618
namespace Alvitec.FarLoneSails
{
    [System.Obsolete("Use the new Alvitec.AnimationSystem")]
    public abstract class AnimationEaseInOut : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Default curves: ease-in rises from 0 to 1, loop holds at 1 and ease-out falls from 1 to
        /// 0. A loop time of 0 makes the loop run until it is stopped.
        /// </summary>
        public AnimationState easeIn = new AnimationState()
        {
            curve = AnimationCurve.Linear(0, 0, 1, 1)
        };
        public AnimationState loop = new AnimationState()
        {
            time = 0,
            curve = AnimationCurve.Linear(0, 1, 1, 1)
        };
        public AnimationState easeOut = new AnimationState()
        {
            curve = AnimationCurve.Linear(0, 1, 1, 0)
        };

        public Transform target;

        /// <summary>
        /// The phase now running, set by the coroutines and reset to Idle by Stop. At Init it
        /// chooses which phase starts automatically.
        /// </summary>
        public AnimationStateType state;
        public AnimationSpeedSource speedSource;


        #region control

        /// <summary>
        /// Separates the first Init, from Start, from later ones in OnEnable. On first activation
        /// OnEnable runs before Start, when target and the OnStart state are not yet set.
        /// </summary>
        bool initDone = false;



        public virtual void OnStart()
        {
        }


        public virtual void BeforeAction()
        {
        }


        /// <summary>
        /// Refuses if any phase is triggerOnce and has already run, even one the chain would skip;
        /// otherwise it stops what is running and starts the whole chain.
        /// </summary>
        public void Trigger(bool reverse = false)
        {
            if (!enabled || !gameObject.activeSelf)
                return;

            if (easeIn.triggerOnce && easeIn.IsTriggered() || loop.triggerOnce && loop.IsTriggered() || easeOut.triggerOnce && easeOut.IsTriggered())
                return;

            Stop();
            StartCoroutine(ITrigger(reverse));
        }


        public void EaseIn(bool reverse = false)
        {
            if (!enabled || !gameObject.activeSelf)
                return;

            if (easeIn.triggerOnce && easeIn.IsTriggered())
                return;

            Stop();
            StartCoroutine(IEaseIn(reverse));
        }


        public void Loop(bool reverse = false)
        {
            if (!enabled || !gameObject.activeSelf)
                return;

            if (loop.triggerOnce && loop.IsTriggered())
                return;

            Stop();
            StartCoroutine(ILoop(reverse));
        }


        public void EaseOut(bool reverse = false)
        {
            if (!enabled || !gameObject.activeSelf)
                return;

            if (easeOut.triggerOnce && easeOut.IsTriggered())
                return;

            Stop();
            StartCoroutine(IEaseOut(reverse));
        }


        /// <summary>
        /// Does nothing on a disabled or inactive object; in that case OnDisable has already
        /// stopped the coroutines.
        /// </summary>
        public void Stop()
        {
            if (!enabled || !gameObject.activeSelf)
                return;

            state = AnimationStateType.Idle;

            StopAllCoroutines();
        }


        /// <summary>
        /// Takes effect on the next loop step, since every iteration reads the speed again.
        /// </summary>
        public void SetLoopSpeed(float speed)
        {
            loop.speed = speed;
        }


        void OnEnable()
        {
            if (initDone)
                Init();
        }


        /// <summary>
        /// Disabling deactivates the speed source and stops every phase; enabling again goes back
        /// through Init.
        /// </summary>
        void OnDisable()
        {
            if (speedSource)
                speedSource.Deactivate();

            StopAllCoroutines();
        }


        void Start()
        {
            if (target == null)
                target = GetComponent<Transform>();

            OnStart();

            if (!initDone)
                Init();
        }


        /// <summary>
        /// A speed source may start a phase of its own here (AnimationSpeedEnergy's OnActivate
        /// calls Loop); a non-Idle state then stops that phase and starts its own.
        /// </summary>
        void Init()
        {
            initDone = true;

            if (speedSource)
                speedSource.Activate(this);

            switch (state)
            {
                case AnimationStateType.Trigger:
                    Trigger();
                    break;
                case AnimationStateType.EaseIn:
                    EaseIn();
                    break;
                case AnimationStateType.Loop:
                    Loop();
                    break;
                case AnimationStateType.EaseOut:
                    EaseOut();
                    break;
            }
        }

        #endregion


        #region animations

        /// <summary>
        /// Runs the phases in order and waits for each. Ease-in and ease-out are skipped when their
        /// time is 0, and so is any triggerOnce phase that has already run. A loop with time 0 does
        /// not end, so ease-out then never runs.
        /// </summary>
        public IEnumerator ITrigger(bool reverse)
        {
            if (easeIn.time != 0)
                if (!(easeIn.triggerOnce && easeIn.IsTriggered()))
                    yield return StartCoroutine(IEaseIn(reverse));

            if (!(loop.triggerOnce && loop.IsTriggered()))
                yield return StartCoroutine(ILoop(reverse));

            if (easeOut.time != 0)
                if (!(easeOut.triggerOnce && easeOut.IsTriggered()))
                    yield return StartCoroutine(IEaseOut(reverse));

            yield return null;
        }


        /// <summary>
        /// t climbs from 0 in steps of deltaTime/time per fixed update and leaves the loop before
        /// reaching 1, so a final Action with time 1 closes the phase. Example: time 0.5 and
        /// deltaTime 0.02 give steps of 0.04, about 25 iterations and then the closing call.
        /// </summary>
        public IEnumerator IEaseIn(bool reverse)
        {
            state = AnimationStateType.EaseIn;
            easeIn.SetTriggered();

            if (easeIn.HasDelay())
                yield return easeIn.GetDelayYield();

            easeIn.enterEvents.Invoke();

            BeforeAction();

            float progress = 0;
            for (float t = 0; t < 1; t += (Time.deltaTime / easeIn.time))
            {
                Action(state, t, speedSource ? speedSource.GetSpeed(easeIn.speed) : easeIn.speed, easeIn.curve, reverse);

                progress = t;

                yield return Waiter.waitForFixedUpdate;
            }

            if (progress < 1)
                Action(state, 1, speedSource ? speedSource.GetSpeed(easeIn.speed) : easeIn.speed, easeIn.curve, reverse);

            easeIn.exitEvents.Invoke();

            state = AnimationStateType.Idle;
        }


        /// <summary>
        /// With a nonzero time the loop is one timed pass like the eases. With time 0 it calls
        /// Action with time 1 on every fixed update until stopped.
        /// </summary>
        public IEnumerator ILoop(bool reverse)
        {
            state = AnimationStateType.Loop;
            loop.SetTriggered();

            if (loop.HasDelay())
                yield return loop.GetDelayYield();

            loop.enterEvents.Invoke();

            if (loop.time != 0)
            {
                BeforeAction();

                float progress = 0;
                for (float t = 0; t < 1; t += (Time.deltaTime / loop.time))
                {
                    Action(state, t, speedSource ? speedSource.GetSpeed(loop.speed) : loop.speed, loop.curve, reverse);

                    progress = t;

                    yield return Waiter.waitForFixedUpdate;
                }

                if (progress < 1)
                    Action(state, 1, speedSource ? speedSource.GetSpeed(loop.speed) : loop.speed, loop.curve, reverse);
            }
            else
            {
                BeforeAction();

                while (enabled)
                {
                    Action(state, 1, speedSource ? speedSource.GetSpeed(loop.speed) : loop.speed, loop.curve, reverse);

                    yield return Waiter.waitForFixedUpdate;
                }
            }

            loop.exitEvents.Invoke();

            state = AnimationStateType.Idle;
        }


        public IEnumerator IEaseOut(bool reverse)
        {
            state = AnimationStateType.EaseOut;
            easeOut.SetTriggered();

            if (easeOut.HasDelay())
                yield return easeOut.GetDelayYield();

            easeOut.enterEvents.Invoke();

            BeforeAction();

            float progress = 0;
            for (float t = 0; t < 1; t += (Time.deltaTime / easeOut.time))
            {
                Action(state, t, speedSource ? speedSource.GetSpeed(easeOut.speed) : easeOut.speed, easeOut.curve, reverse);

                progress = t;

                yield return Waiter.waitForFixedUpdate;
            }

            if (progress < 1)
                Action(state, 1, speedSource ? speedSource.GetSpeed(easeOut.speed) : easeOut.speed, easeOut.curve, reverse);

            easeOut.exitEvents.Invoke();

            state = AnimationStateType.Idle;
        }

        #endregion


        /// <summary>
        /// Subclasses apply one step. state is the phase, time is the progress from 0 to 1, speed
        /// is the phase speed or the speed source's value, and reverse is the flag given to the
        /// public call.
        /// </summary>
        public abstract void Action(AnimationStateType state, float time, float speed, AnimationCurve curve, bool reverse);
    }
}
