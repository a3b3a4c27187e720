/*
 * A push button that, when entered with an active object present, fires onPush, asks the motor to
 * release steam, and animates its trigger in and back out. SetActive(true) is undone only after
 * the animation, and EnterAction checks isActive first, so presses during it are ignored. Exiting
 * or staying on the button does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleMotorSteamButton : ButtonPush
    {
        public Transform trigger;
        public Vector3 triggerEndPos;
        public UnityEvent onPush;

        private Vector3 triggerStartPos;
        private VehicleMotor motor;

        private void Start()
        {
            this.triggerStartPos = trigger.localPosition;
            this.motor = API.Vehicle.modules.motor;
        }

        public override void EnterAction()
        {
            if(isActive == false && activeObject != null)
            {
                SetActive(true);
                StartCoroutine(PushButton());
            }
        }

        public override void ExitAction() { }

        public override void StayAction() { }

        private IEnumerator PushButton()
        {
            onPush.Invoke();
            this.motor.ReleaseSteam();

            float progress = 0;

            // Each leg steps by Time.deltaTime over inTime or outTime with easing. Because the
            // loop exits before t reaches 1, the check after it always snaps the trigger to the
            // curve's end value.
            for(float t = 0; t < 1; t += Time.deltaTime / inTime)
            {
                trigger.localPosition = Vector3.Lerp(triggerStartPos, triggerEndPos, easeInCurve.Evaluate(t));
                progress = t;
                yield return Waiter.waitForFixedUpdate;
            }
            if(progress < 1)
            {
                trigger.localPosition = Vector3.Lerp(triggerStartPos, triggerEndPos, easeInCurve.Evaluate(1));
            }

            for(float t = 0; t < 1; t += Time.deltaTime / outTime)
            {
                trigger.localPosition = Vector3.Lerp(triggerEndPos, triggerStartPos, easeOutCurve.Evaluate(t));
                progress = t;
                yield return Waiter.waitForFixedUpdate;
            }
            if(progress < 1)
            {
                trigger.localPosition = Vector3.Lerp(triggerEndPos, triggerStartPos, easeOutCurve.Evaluate(1));
            }

            // Clearing the active flag is what lets EnterAction accept the next press.
            SetActive(false);
        }
    }
}
