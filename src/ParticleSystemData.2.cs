using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public class ParticleSystemData
    {
        public ParticleSystem.MainModule main;
        public ParticleSystem.EmissionModule emission;


        public ParticleSystem.MinMaxCurve initialStartEmission;
        public ParticleSystem.MinMaxCurve tempStartEmission;

        public ParticleSystem.MinMaxCurve initialGravity;
        public ParticleSystem.MinMaxCurve tempGravity;

        public ParticleSystem.MinMaxCurve initialStartSpeed;
        public ParticleSystem.MinMaxCurve tempStartSpeed;

        public ParticleSystem.MinMaxCurve initialStartSize;
        public ParticleSystem.MinMaxCurve tempStartSize;

        public ParticleSystem.MinMaxGradient initialStartColor;
        public ParticleSystem.MinMaxGradient tempStartColor;
    }
}
