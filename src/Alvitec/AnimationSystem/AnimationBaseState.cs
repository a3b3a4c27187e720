using System;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.AnimationSystem
{
    /// <summary>
    /// Timing of one state of an <see cref="AnimationBase"/>: duration, delay, ease curve and events.
    /// </summary>
    [Serializable]
    public class AnimationBaseState
    {
        public float duration = 1f;
        public float delay = 0f;

        [CurveProperty]
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        public UnityEvent onStart;
        public UnityEvent onEnd;
    }
}
