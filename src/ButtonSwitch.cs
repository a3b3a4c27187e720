using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails {
    public class ButtonSwitch : Button {
        [Header("Switch Settings")]
        [SerializeField] private float delayTime;
        [SerializeField] private bool enterOnce;
        [SerializeField] private bool freezeOnEnter;

        [Header("Events")]
        [SerializeField] private UnityEvent preEnterEvents;
        [SerializeField] private UnityEvent enterEvents;
        [SerializeField] private UnityEvent exitEvents;
        [SerializeField] private UnityEvent stayEvents;

        private bool entered;
        private Coroutine enterActionDelay;
        private YieldInstruction _enterYield;

        /// <summary>
        /// Base enter action of inherited button classes.
        /// For calculation of entering an area. This is invoked when:
        /// one collider enters the trigger.
        /// </summary>
        public override void EnterAction() {
            // With freezeOnEnter, after the first completed enter all later enters and exits are
            // ignored.
            if (freezeOnEnter && entered) return;
            if (delayTime != 0f) {
                if (enterActionDelay != null) {
                    // Re-entering restarts the delay instead of stacking a second one.
                    StopCoroutine(enterActionDelay);
                    enterActionDelay = null;
                }

                enterActionDelay = StartCoroutine(EnterActionDelay(delayTime, activeObject));
            }
            else {
                // preEnterEvents fire on every enter, even when enterOnce blocks the main events.
                preEnterEvents.Invoke();
                if (enterOnce && entered) return;
                enterEvents.Invoke();
                entered = true;
            }
        }

        public System.Collections.IEnumerator EnterActionDelay(float stayTime,
            GameObject actualActiveObject) {
            preEnterEvents.Invoke();
            // Built from the first delay only. Later stayTime values reuse the same wait.
            _enterYield ??= new WaitForSeconds(stayTime);
            yield return _enterYield;
            // An exit clears activeObject, so leaving during the delay cancels the enter events.
            if (activeObject == actualActiveObject) {
                if (enterOnce && entered) yield break;
                enterEvents.Invoke();
                entered = true;
            }
        }

        /// <summary>
        /// Base exit action of inherited button classes.
        /// For calculation of exiting an area. This is invoked when:
        /// no collider are connected to the trigger
        /// </summary>
        public override void ExitAction() {
            if (freezeOnEnter && entered) {
                return;
            }

            // Exit events fire even when a delayed enter never fired.
            exitEvents.Invoke();
        }

        /// <summary>
        /// Base stay action of inherited button classes.
        /// This is invoked when:
        /// the trigger is already in an entered state,
        /// and the attached collider are still connected to it.
        /// 
        /// (useful for a better repetitive checks)
        /// </summary>
        public override void StayAction() {
            stayEvents.Invoke();
        }

        public void SetFreezeOnEnter(bool state) {
            freezeOnEnter = state;
        }
    }
}
