using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class ParticleColorData
    {
        public ParticleSystem particles;
        

        public ParticleColorData() {}

        public void UpdateParticleColor(float v, Color targetColor)
        {
            ParticleSystem.MainModule main = particles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(targetColor);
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

        public void SaveStartColors()
        {
            for (int i = 0; i < particleSystems.Count; i++)
            {
                ParticleColorData pD = new ParticleColorData();
                pD.particles = particleSystems[i];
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
                StartCoroutine(UpdateParticles(c.transitionDuration));
            }
            
            
        }

        IEnumerator UpdateParticles(float duration)
        {
            while (startedChangingParticleColors != 0)
            {
                float transitionProgress = Mathf.Clamp01((Time.time - startedChangingParticleColors) / duration);
                for (int i = 0; i < colorAlters.Count; i++)
                {
                    colorAlters[i].UpdateParticleColor(transitionProgress);
                }

                if (transitionProgress >= 1)
                {
                    startedChangingParticleColors = 0;
                }

                yield return waitForUpdateParticles;
            }
        }


    }
}
