using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    ///     This class <c>ParticleSystemData</c> is an inner object which holds the data for a particle system.
    ///     It holds the intial values of startSpeed, gravity, startsize, startemission, startcolor.
    /// </summary>
    public sealed class ParticleSystemData
    {
        /// <value>
        ///     Property <c>main</c> is an object that stores the main module object.
        /// </value>
        public ParticleSystem.MainModule main;

        /// <value>
        ///     Property <c>emission</c> is an object that stores the emission module object.
        /// </value>
        public ParticleSystem.EmissionModule emission;

        /// <value>
        ///     Property <c>initialStartSpeed</c> is an a value object that stores the intial speed.
        /// </value>
        public ParticleSystem.MinMaxCurve initialStartSpeed;

        /// <value>
        ///     Property <c>tempStartSpeed</c> is an a value object that stores the intial speed temporarily.
        /// </value>
        public ParticleSystem.MinMaxCurve tempStartSpeed;

        /// <value>
        ///     Property <c>initialGravity</c> is an a value object that stores the intial gravity.
        /// </value>
        public ParticleSystem.MinMaxCurve initialGravity;

        /// <value>
        ///     Property <c>tempGravity</c> is an a value object that stores the intial gravity temporarily.
        /// </value>
        public ParticleSystem.MinMaxCurve tempGravity;

        /// <value>
        ///     Property <c>initialStartSize</c> is an a value object that stores the intial size.
        /// </value>
        public ParticleSystem.MinMaxCurve initialStartSize;

        /// <value>
        ///     Property <c>tempStartSize</c> is an a value object that stores the intial size temporarily.
        /// </value>
        public ParticleSystem.MinMaxCurve tempStartSize;

        /// <value>
        ///     Property <c>initialStartEmission</c> is an a value object that stores the intial emission.
        /// </value>
        public ParticleSystem.MinMaxCurve initialStartEmission;

        /// <value>
        ///     Property <c>tempStartEmission</c> is an a value object that stores the intial emission temporarily.
        /// </value>
        public ParticleSystem.MinMaxCurve tempStartEmission;

        /// <value>
        ///     Property <c>initialStartColor</c> is an a gradient range object that stores the intial color.
        /// </value>
        public ParticleSystem.MinMaxGradient initialStartColor;

        /// <value>
        ///     Property <c>tempStartColor</c> is an a gradient range object that stores the intial color temporarily.
        /// </value>
        public ParticleSystem.MinMaxGradient tempStartColor;
    }
}
