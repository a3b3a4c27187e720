using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Converts values from one range into another.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Maps value from the range from1..to1 onto from2..to2; clamp keeps the result inside from2..to2.
        /// </summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2, bool clamp = false)
        {
            if (to1 == from1)
            {
                return from2;
            }

            float result = from2 + (value - from1) * (to2 - from2) / (to1 - from1);

            if (clamp)
            {
                result = from2 < to2 ? Mathf.Clamp(result, from2, to2) : Mathf.Clamp(result, to2, from2);
            }

            return result;
        }

        /// <summary>
        /// Remap with the ranges packed in a vector: x..y is the input range, z..w the output range.
        /// </summary>
        public static float Remap(float value, Vector4 mapping, bool clamp = false)
        {
            return Remap(value, mapping.x, mapping.y, mapping.z, mapping.w, clamp);
        }
    }
}
