/*
 * Fades groups of particle systems from their saved start colours toward a target colour over a
 * set duration. In Awake, each ParticleColorAlteration records the start colour of its systems.
 * StartColorBlend records the start time and launches one coroutine per alteration. Every 0.2
 * seconds, each coroutine sets the progress of all alterations, measured against each alteration's
 * own duration. A coroutine stops once its own duration has elapsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class ParticleColorData
    {
        public ParticleSystem particles;
        public Color startColor;
        

        public ParticleColorData() {}

        public void UpdateParticleColor(float v, Color targetColor)
        {
            ParticleSystem.MainModule main = particles.main;
            // Color.Lerp clamps v to 0–1 and always starts from the saved colour, so the blend
            // does not drift across repeated calls.
            main.startColor = new ParticleSystem.MinMaxGradient(Color.Lerp(startColor, targetColor, v));
        }

    }

    [System.Serializable]
    public sealed class ParticleColorAlteration
    {
        public Color targetColor;
        public List<ParticleSystem> particleSystems;
        public float transitionDuration = 5;
        private List<ParticleColorData> particleSystemColorData = new List<ParticleColorData>();


        public ParticleColorAlteration() { }

        public void UpdateParticleColor(float v)
        {
            for (int i = 0; i < particleSystemColorData.Count; i++)
            {
                particleSystemColorData[i].UpdateParticleColor(v, targetColor);
            }
        }

        /// <summary>
        /// Each call appends new entries instead of replacing the old ones.
        /// </summary>
        public void SaveStartColors()
        {
            for (int i = 0; i < particleSystems.Count; i++)
            {
                ParticleColorData pD = new ParticleColorData();
                pD.particles = particleSystems[i];
                pD.startColor = particleSystems[i].main.startColor.color;
                particleSystemColorData.Add(pD);
            }
        }
    }

    public class ParticleColorChanger : MonoBehaviour
    {
        [SerializeField]
        private List<ParticleColorAlteration> colorAlters;

        private Coroutine particleUpdateRoutine;
        private YieldInstruction waitForUpdateParticles;
        private float startedChangingParticleColors;

        private void Awake()
        {
            // A single WaitForSeconds instance is reused by every yield in every coroutine.
            waitForUpdateParticles = new WaitForSeconds(0.2f);
            for (int i = 0; i<colorAlters.Count; i++)
            {
                colorAlters[i].SaveStartColors();
            }
        }

        public void StartColorBlend()
        {
            startedChangingParticleColors = Time.time;
            foreach (ParticleColorAlteration c in colorAlters)
            {
                // Every coroutine updates all alterations, so with several alterations each one is
                // updated by several coroutines until the last of them ends.
                StartCoroutine(UpdateParticles(c.transitionDuration));
            }
            
            
        }

        IEnumerator UpdateParticles(float duration)
        {
            // The start time is copied locally so that a later StartColorBlend call does not shift
            // a coroutine that is already running. A copied value of 0 ends the loop immediately.
            float started = startedChangingParticleColors;
            while (started != 0)
            {
                // With a duration of 5 and 2.5 seconds elapsed, the progress is 0.5.
                float transitionProgress = Mathf.Clamp01((Time.time - started) / duration);
                for (int i = 0; i < colorAlters.Count; i++)
                {
                    colorAlters[i].UpdateParticleColor(Mathf.Clamp01((Time.time - started) / colorAlters[i].transitionDuration));
                }

                if (transitionProgress >= 1)
                {
                    started = 0;
                }

                yield return waitForUpdateParticles;
            }
        }


    }
}
