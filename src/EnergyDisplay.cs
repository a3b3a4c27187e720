/*
 * Drives an energy gauge made of stacked transforms: while enabled, a coroutine polls the
 * subclass's GetEnergy at a fixed interval. It maps the 0–100 value onto a y-scale and a matching
 * downward y-offset, and applies both to every layer so the bar appears to grow from a fixed
 * bottom edge. Layer start positions are recorded once and reused as the baseline on every later
 * enable. A separate timed routine lights a warning light and fires an event whenever
 * NoEnergyLight is called.
 */
using Alvitec.AnimationSystem;
using Alvitec.Toolset;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    public abstract class EnergyDisplay : MonoBehaviour
    {
        #region Variables
        [Header("Display")]
        [SerializeField] protected float updateInterval = 0.1f;     //How often should the display be updated?
        [SerializeField] protected float maxScale = 2.8f;           //How far should the animation go?
        /// <summary>
        /// Seconds the no-energy light stays on after each NoEnergyLight call.
        /// </summary>
        [SerializeField] protected float noEnergyLightTime = 1.5f;
        [Header("References")]
        [SerializeField] protected Transform overlayLayer1 = default;
        [SerializeField] protected Transform overlayLayer2 = default;
        [SerializeField] protected Transform displayLayer1 = default;
        [SerializeField] protected Transform displayLayer2 = default;
        [SerializeField] protected Transform displayLayer3 = default;
        [SerializeField] protected AnimationLight noEnergyLight = default;
        [SerializeField] protected Transform displayFront = default;
        [Header("Events")]
        [SerializeField] protected UnityEvent onNoEnergy = default;
        [Header("EnergyWaste")]
        [SerializeField] protected Vector4 lifeTimeMapping = Vector4.zero;
        [SerializeField] protected ParticleSystem energyWasteParticle = default;

        protected Vector3 overlayLayer1StartPos;
        protected Vector3 overlayLayer2StartPos;
        protected Vector3 displayLayer1StartPos;
        protected Vector3 displayLayer2StartPos;
        protected Vector3 displayLayer3StartPos;
        private bool startPosTaken;

        protected ParticleSystem.EmitParams emitParams;

        protected YieldInstruction intervalYield;
        protected YieldInstruction noEnergyTimeYield;
        protected Coroutine noEnergyLightRoutine;

        private Vector3 displayFrontScale;
        #endregion

        #region MonoBehaviour Functions
        /// <summary>
        /// The wait objects are built here from the serialized times, so edits to updateInterval or
        /// noEnergyLightTime take effect only the next time the component is enabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            intervalYield = new WaitForSeconds(updateInterval);
            noEnergyTimeYield = new WaitForSeconds(noEnergyLightTime);
            StartCoroutine(UpdateDisplay());
        }
        #endregion

        #region Display Management
        protected IEnumerator UpdateDisplay()
        {
            // The scale is copied once from displayLayer1, so every layer receives layer 1's x and
            // z scale and only y changes per tick.
            var scale = displayLayer1.localScale;

            // Recapturing after a re-enable would take the already shifted position as the new
            // baseline, and the downward offsets would then accumulate.
            if (!startPosTaken)     //The layers keep their offset positions when the display is enabled again
            {
                if (overlayLayer1 != null)
                {
                    overlayLayer1StartPos = overlayLayer1.localPosition;
                }

                if (overlayLayer2 != null)
                {
                    overlayLayer2StartPos = overlayLayer2.localPosition;
                }

                displayLayer1StartPos = displayLayer1.localPosition;
                displayLayer2StartPos = displayLayer2.localPosition;
                displayLayer3StartPos = displayLayer3.localPosition;
                startPosTaken = true;
            }

            while (enabled)
            {
                float energy = this.GetEnergy();
                // The two mappings mirror each other; for a linear remap with maxScale 2.8, energy
                // 25 gives size 0.7 shifted down by 2.1, energy 100 gives full size with no shift,
                // and energy 0 gives zero height shifted down by the full 2.8.
                float position = Converter.Remap(energy, 0f, 100f, maxScale, 0f, true);
                float size = Converter.Remap(energy, 0f, 100f, 0f, maxScale, true);

                scale.y = size;

                //Setting position and size
                Vector3 tempPos;

                if (overlayLayer1 != null)
                {
                    tempPos = overlayLayer1.localPosition;
                    tempPos.y = overlayLayer1StartPos.y - position;  //Make sure that the position is from bottom up to the top
                    overlayLayer1.localPosition = tempPos;
                    overlayLayer1.localScale = scale;
                }

                if (overlayLayer2 != null)
                {
                    tempPos = overlayLayer2.localPosition;
                    tempPos.y = overlayLayer2StartPos.y - position;  //Make sure that the position is from bottom up to the top
                    overlayLayer2.localPosition = tempPos;
                    overlayLayer2.localScale = scale;
                }

                tempPos = displayLayer1.localPosition;
                tempPos.y = displayLayer1StartPos.y - position;  //Make sure that the position is from bottom up to the top
                displayLayer1.localPosition = tempPos;
                displayLayer1.localScale = scale;

                tempPos = displayLayer2.localPosition;
                tempPos.y = displayLayer2StartPos.y - position;  //Make sure that the position is from bottom up to the top
                displayLayer2.localPosition = tempPos;
                displayLayer2.localScale = scale;

                tempPos = displayLayer3.localPosition;
                tempPos.y = displayLayer3StartPos.y - position;  //Make sure that the position is from bottom up to the top
                displayLayer3.localPosition = tempPos;
                displayLayer3.localScale = scale;

                if (displayFront != null)
                {
                    displayFrontScale = displayFront.localScale;
                    // The front piece uses a 0–1 y-scale instead of maxScale, so energy 50 gives
                    // 0.5.
                    displayFrontScale.y = Converter.Remap(energy, 0, 100, 0, 1, true);
                    displayFront.localScale = displayFrontScale;
                }

                // Reuses the cached WaitForSeconds instead of allocating one per tick.
                yield return intervalYield;
            }
        }

        protected void OnDisable()
        {
            // Stops the update loop and any running no-energy light routine; OnEnable starts a
            // fresh loop next time.
            StopAllCoroutines();
        }
        #endregion

        #region NoEnergy
        /// <summary>
        /// Restarting instead of stacking keeps a single light routine, so a repeated call keeps
        /// the light on for a full noEnergyLightTime counted from the latest call, and the event
        /// fires on every call.
        /// </summary>
        protected void NoEnergyLight()
        {
            if (noEnergyLightRoutine != null)
            {
                StopCoroutine(noEnergyLightRoutine);
            }
            noEnergyLightRoutine = StartCoroutine(INoEnergyLight());
            onNoEnergy.Invoke();
        }

        protected IEnumerator INoEnergyLight()
        {
            noEnergyLight.SetOn();
            yield return noEnergyTimeYield;
            noEnergyLight.SetOff();
        }
        #endregion

        /// <summary>
        /// UpdateDisplay maps the returned value from the 0–100 range.
        /// </summary>
        protected abstract float GetEnergy();
    }
}
