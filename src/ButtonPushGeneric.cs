/*
 * A one-shot push button. When an actor enters while it is inactive, it runs onPushEvent and moves
 * the trigger from its start to triggerEndPos over inTime. It then raises onTriggeredEvent, moves
 * the trigger back over outTime, becomes inactive again and raises onReleasedEvent. PushIn and
 * PushOut replay a single movement without touching isActive or the events.
 */
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;
using System.Collections;

namespace Alvitec.FarLoneSails {
    public sealed class ButtonPushGeneric : ButtonPush {
        public Transform trigger;
        public Vector3 triggerEndPos;
        public UnityEvent onPushEvent;
        public UnityEvent onTriggeredEvent;
        public UnityEvent onReleasedEvent;
        private Vector3 triggerStartPos;

        private void Start() {
            triggerStartPos = trigger.localPosition;
        }

        public override void EnterAction() {
            // isActive stays true for the whole sequence, so further entries are ignored until the
            // return finishes.
            if (isActive == false && activeObject != null) {
                PushButton();
            }
        }

        public override void ExitAction() {
        }

        public override void StayAction() {
        }

        public void PushButton() {
            SetActive(true);
            StartCoroutine(IPushButton());
        }

        public void PushIn() {
            StartCoroutine(IPushIn());
        }

        public void PushOut() {
            StartCoroutine(IPushOut());
        }

        private IEnumerator IPushIn() {
            var progress = 0f;
            // Each fixed step advances t by the elapsed time divided by inTime; after the loop,
            // the curve at 1 is applied so the trigger ends exactly at the end position.
            for (var t = 0f; t < 1; t += Time.deltaTime / inTime) {
                trigger.localPosition = Vector3.Lerp(triggerStartPos, triggerEndPos, easeInCurve.Evaluate(t));
                progress = t;
                yield return Waiter.waitForFixedUpdate;
            }

            if (progress < 1) {
                trigger.localPosition = Vector3.Lerp(triggerStartPos, triggerEndPos, easeInCurve.Evaluate(1));
            }
        }

        private IEnumerator IPushOut() {
            var progress = 0f;
            for (var t = 0f; t < 1; t += Time.deltaTime / outTime) {
                trigger.localPosition = Vector3.Lerp(triggerEndPos, triggerStartPos, easeOutCurve.Evaluate(t));
                progress = t;
                yield return Waiter.waitForFixedUpdate;
            }

            if (progress < 1) {
                trigger.localPosition = Vector3.Lerp(triggerEndPos, triggerStartPos, easeOutCurve.Evaluate(1));
            }
        }

        private IEnumerator IPushButton() {
            onPushEvent.Invoke();
            yield return StartCoroutine(IPushIn());
            onTriggeredEvent.Invoke();

            // If the component was disabled during the push, the sequence stops here with isActive
            // still true and no return movement.
            if (!this.enabled) yield break;

            yield return StartCoroutine(IPushOut());
            SetActive(false);
            onReleasedEvent.Invoke();
        }
    }
}
