/*
 * Filters the winch's push-back vector. It zeroes each axis flagged in the inspector and can then
 * normalize the result. For example, (3,4,5) with resetZ and normalize gives (0.6,0.8,0).
 */
using System;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class PushBackConstraints
    {
        public bool normalize;
        public bool resetX;
        public bool resetY;
        public bool resetZ;
        
        [Serializable]
        public class Axis
        {
            public bool zero;
        }

        public Vector3 GetValue(Vector3 input)
        {
            if (resetX)
            {
                input.x = 0f;
            }

            if (resetY)
            {
                input.y = 0f;
            }

            if (resetZ)
            {
                input.z = 0f;
            }

            // Normalizing happens after the zeroing, so the unit length covers only the axes that
            // remain.
            if (normalize)
            {
                return MathTool.Normalize(input);
            }

            return input;
        }
    }
}
