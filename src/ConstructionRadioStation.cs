/*
 * Turns the z rotation of a platform into a signal from -1 to 1 that is 0 while the angle is
 * inside correctAngleRange. The signal's magnitude drives the audio parameters, its value sets the
 * needle's angle, and events fire when it reaches or leaves 0. StartCheck starts a coroutine that
 * waits one second and then samples once per fixed update for as long as the component stays
 * enabled. Each call to StartCheck starts a further coroutine.
 */
using System.Collections;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    public sealed class ConstructionRadioStation : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private Vector2 correctAngleRange;
        [Header("Events")]
        [SerializeField] private UnityEvent onCorrectRangeEnter;
        [SerializeField] private UnityEvent onCorrectRangeExit;

        [Header("References")]
        [SerializeField] private Transform rotationPlatform;
        [SerializeField] private Transform signalNeedle;
        [SerializeField] private FmodEventParameter[] parameterNeedles;

        private float lastSignal = float.NaN; // none yet: the first check gives enter or nothing

        public void StartCheck()
        {
            StartCoroutine(CheckPosition());
        }

        private IEnumerator CheckPosition()
        {
            yield return Waiter.waitFor1Second;
            var needleRot = Vector3.zero;

            while (enabled)
            {
                // localEulerAngles reports 0 to 360. The helper's result is then compared against
                // the signed bounds -89 and 89 below.
                var rotation = rotationPlatform.localEulerAngles.z;

                rotation = MathTool.GetNonGimbalEulerAxisRotation(rotation);

                float signal;

                if (rotation < correctAngleRange.x)
                {
                    // Below the range, -89 maps to -1 and the range's lower bound maps to 0. With
                    // range (-10, 10), a rotation of -49.5 lies halfway and gives -0.5.
                    signal = Converter.Remap(rotation, -89f, correctAngleRange.x, -1f, 0f, true);
                }
                else if (rotation > correctAngleRange.y)
                {
                    signal = Converter.Remap(rotation, 89f, correctAngleRange.y, 1f, 0f, true);
                }
                else
                {
                    signal = 0f;
                }

                foreach (var parameter in parameterNeedles)
                {
                    // Both sides of the range give a positive parameter value, so the audio
                    // responds only to the distance from the correct range.
                    parameter.SetAndUpdateParameter(MathTool.Abs(signal));
                }

                // Enter fires only when the signal changes to exactly 0. On the first sample
                // lastSignal is NaN, which compares unequal to every value, so there is no exit on
                // that sample.
                if (lastSignal != signal && signal == 0f)
                {
                    onCorrectRangeEnter.Invoke();
                }
                
                // Exit fires when the previous sample was exactly 0 and this one is not. Enter and
                // exit can't both fire on one sample.
                if (lastSignal != signal && lastSignal == 0f)
                {
                    onCorrectRangeExit.Invoke();
                }

                // A signal of -1 puts the needle at 75°, +1 puts it at -90°, and 0 puts it
                // halfway, at -7.5°.
                needleRot.z = Converter.Remap(signal, -1f, 1f, 75f, -90f, true);
                // The result is written in world space, while the platform angle is read in local
                // space.
                signalNeedle.eulerAngles = needleRot;
                lastSignal = signal;

                yield return Waiter.waitForFixedUpdate;
            }
        }
    }
}
