using UnityEngine;
using Alvitec.AnimationSystem;
using System.Collections;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    ///     This class <c>VehicleModuleHealthBar</c> is a healthbar element to tracks and update the health bar of a module.
    /// </summary>
    public sealed class VehicleModuleHealthBar : MonoBehaviour
    {
        /// <value>
        ///     Property <c>bar</c> represents a transform of the health bar.
        /// </value>
        [SerializeField] Transform bar;

        /// <value>
        ///     Property <c>blinkAnimation</c> represents an animation of blinking.
        /// </value>
        [SerializeField] AnimationMaterialColor blinkAnimation;

        /// <value>
        ///     Property <c>blinkRoutine</c> represents the indivisual blink routine which is run by the CoRoutine.
        /// </value>
        Coroutine blinkRoutine;

        /// <value>
        ///     Property <c>blinkYield</c> represents the delay of yield instruction for blinking.
        /// </value>
        YieldInstruction blinkYield;

        /// <summary>
        ///     This function initializes the time to wait for the blinkYield loop.
        ///     The wait time is twice the blinkAnimation variable's blinkSpeed.
        /// </summary>
        void Start() => blinkYield = blinkAnimation != null ? new WaitForSeconds(blinkAnimation.GetBlinkSpeed() * 2) : null;

        /// <summary>
        ///     This function forgets the blink routine that the deactivation stopped, so the bar blinks again once active.
        /// </summary>
        void OnDisable() => blinkRoutine = null;

        /// <summary>
        ///     This function sets the new y scale of the healthbar as per the health value.
        /// </summary>
        public void SetValue(float value)
        {
            // The y scale follows health as a fraction, so 45 gives 0.45; x and z keep their
            // values.
            if (bar != null)
            {
                var newScale = bar.localScale;
                newScale.y = value / 100f;
                bar.localScale = newScale;
            }
        }

        /// <summary>
        ///     This function starts the coroutine of health bar blink.
        /// </summary>
        public void Blink()
        {
            // check if game object is active & blinkAnimation is not null
            if (!gameObject.activeSelf || blinkAnimation == null) return;

            //check if CoRoutine is already running
            if (blinkRoutine == null) blinkRoutine = StartCoroutine(IBlink());
        }

        IEnumerator IBlink()
        {
            //turn on the material
            blinkAnimation.SetOn();
            // Waits twice the animation's blink speed. blinkYield is null only without an
            // animation, and in that case Blink never starts this routine.
            yield return blinkYield;

            //turn off the material
            blinkAnimation.SetOff();
            // Cleared so the next Blink can start; calls made while a blink runs are dropped.
            blinkRoutine = null;
        }
    }
}
