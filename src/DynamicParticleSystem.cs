/*
 * Scales a particle system's start speed, start size, emission rate and, optionally, gravity by
 * multipliers read from designer curves at a given intensity, and recolours or fades its start
 * colour. StoreInitialParticleSystemConfiguration must run first: it captures the values that
 * every later update scales from, so repeated updates never compound. UpdateParticles evaluates
 * each curve at the intensity and passes the result, with the stored copies, to RecalculateCurve,
 * which returns a scaled MinMaxCurve that is written back to the main and emission modules. The
 * colour and alpha methods work on the start colour separately from the curve scaling.
 */
using Alvitec.Toolset;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class DynamicParticleSystem
    {
        public ParticleSystem particleSystem;
        [SerializeField, CurveProperty]
        private AnimationCurve speedCurve;
        [SerializeField, CurveProperty]
        private AnimationCurve sizeCurve;
        [SerializeField, CurveProperty]
        private AnimationCurve emissionCurve;
        [SerializeField]
        private bool applyGravity = false;
        [SerializeField, CurveProperty]
        private AnimationCurve gravityCurve;

        private ParticleSystemData particleSystemData = new ParticleSystemData();

        /// <summary>
        /// Makes the capture one-shot, so a second call cannot overwrite the originals with values
        /// that have already been scaled.
        /// </summary>
        private bool hasBeenInitialized = false;

        private IEnumerator updateColorRoutine;

        public DynamicParticleSystem() { }

        public void StoreInitialParticleSystemConfiguration()
        {
            if (!hasBeenInitialized)
            {
                particleSystemData.main = particleSystem.main;
                particleSystemData.emission = particleSystem.emission;

                // Each property is saved twice: the initial copy supplies the base values, and the
                // temp copy supplies the mode and key layout that RecalculateCurve fills in.
                particleSystemData.initialStartSpeed = particleSystem.main.startSpeed;
                particleSystemData.tempStartSpeed = particleSystem.main.startSpeed;
                particleSystemData.initialGravity = particleSystem.main.gravityModifier;
                particleSystemData.tempGravity = particleSystem.main.gravityModifier;
                particleSystemData.initialStartSize = particleSystem.main.startSize;
                particleSystemData.tempStartSize = particleSystem.main.startSize;
                particleSystemData.initialStartEmission = particleSystem.emission.rateOverTime;
                particleSystemData.tempStartEmission = particleSystem.emission.rateOverTime;
                particleSystemData.initialStartColor = particleSystem.main.startColor;
                particleSystemData.tempStartColor = particleSystem.main.startColor;

                hasBeenInitialized = true;
            }
        }

        public void UpdateParticles(float intensity)
        {
            ParticleSystem.MainModule main = particleSystem.main;
            // Each curve maps intensity to a multiplier; for example, if speedCurve gives 2 at
            // intensity 0.5 and the stored constant start speed is 3, the new start speed is 6.
            main.startSpeed = RecalculateCurve(particleSystemData.tempStartSpeed, particleSystemData.initialStartSpeed, speedCurve.Evaluate(intensity));

            main.startSize = RecalculateCurve(particleSystemData.tempStartSize, particleSystemData.initialStartSize, sizeCurve.Evaluate(intensity));
            
            // When gravity is off, the gravity modifier keeps whatever value it currently has.
            if (applyGravity)
            {
                main.gravityModifier = RecalculateCurve(particleSystemData.tempGravity, particleSystemData.initialGravity, gravityCurve.Evaluate(intensity));
            }

            ParticleSystem.EmissionModule emission = particleSystem.emission;
            emission.rateOverTime = RecalculateCurve(particleSystemData.tempStartEmission, particleSystemData.initialStartEmission, emissionCurve.Evaluate(intensity));
            
        }

        public float GetAlpha()
        {
            // Reports alpha on a 0–255 scale, which is the scale UpdateParticleAlpha expects.
            return particleSystem.main.startColor.color.a * 255f;
        }

        public void UpdateParticleAlpha(float alpha)
        {
            ParticleSystem.MainModule main = particleSystem.main;
            // Keeps the current RGB and divides the alpha by 255, so 127.5 becomes 0.5.
            main.startColor = new Color(main.startColor.color.r, main.startColor.color.g, main.startColor.color.b, alpha/255f);

        }

        /// <summary>
        /// Scales every value of the stored initial curve by the multiplier in whichever of the
        /// four modes the temp curve uses, and returns the modified copy. Because the result is
        /// always built from the initial values, a multiplier of 1 restores the originals.
        /// </summary>
        private ParticleSystem.MinMaxCurve RecalculateCurve(ParticleSystem.MinMaxCurve tempCurve, ParticleSystem.MinMaxCurve initialCurve, float multyplier)
        {
            if (tempCurve.mode == ParticleSystemCurveMode.Constant)
            {
                tempCurve.constant = (multyplier * initialCurve.constant);
            }
            else if (tempCurve.mode == ParticleSystemCurveMode.TwoConstants)
            {
                tempCurve.constantMin = (multyplier * initialCurve.constantMin);
                tempCurve.constantMax = (multyplier * initialCurve.constantMax);
            }
            else if (tempCurve.mode == ParticleSystemCurveMode.Curve)
            {
                Keyframe[] keys = tempCurve.curve.keys;
                // The key count comes from the temp curve but the values come from the initial
                // curve, so both must have the same number of keys.
                for (int i = 0; i < tempCurve.curve.keys.Length; i++)
                {
                    keys[i].value = (initialCurve.curve.keys[i].value * multyplier);
                }
                tempCurve.curve = new AnimationCurve(keys);
            }
            else if (tempCurve.mode == ParticleSystemCurveMode.TwoCurves)
            {
                Keyframe[] keysMin = tempCurve.curveMin.keys;
                for (int i = 0; i < tempCurve.curveMin.keys.Length; i++)
                {
                    keysMin[i].value = (initialCurve.curveMin.keys[i].value * multyplier);
                }
                tempCurve.curveMin = new AnimationCurve(keysMin);
                Keyframe[] keysMax = tempCurve.curveMax.keys;
                for (int i = 0; i < tempCurve.curveMax.keys.Length; i++)
                {
                    keysMax[i].value = (initialCurve.curveMax.keys[i].value * multyplier);
                }
                tempCurve.curveMax = new AnimationCurve(keysMax);
            }

            return tempCurve;
        }

        private Color CalculateColorBlend(Color startColor, Color targetColor, float multiplyer)
        {
            // Returns only the scaled difference and not the blended colour: black to white at 0.5
            // gives (0.5, 0.5, 0.5, 0.5), which has to be added to the start colour.
            return (targetColor - startColor) * multiplyer;
        }

        public void UpdateParticleColor(float v, Color targetHue)
        {
            ParticleSystem.MinMaxGradient startColor = particleSystem.main.startColor;
            if  (startColor.mode == ParticleSystemGradientMode.Color)
            {
                // Blends linearly from the stored initial colour, so v = 0 gives the original and
                // v = 1 gives targetHue. v is not clamped, and values outside 0–1 extrapolate
                // beyond the two colours.
                startColor.color = particleSystemData.initialStartColor.color + (targetHue - particleSystemData.initialStartColor.color) * v;
                ParticleSystem.MainModule mainModule = particleSystem.main;
                mainModule.startColor = startColor;
            } else
            {
                // In any gradient mode the start colour is left unchanged.
                Debug.LogWarning("ParticleSystem: Unable to blend between color gradients");
            }
        }
    }
}
