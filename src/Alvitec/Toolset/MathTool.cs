using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Small math helpers used all over the game.
    /// </summary>
    public static class MathTool
    {
        /// <summary>
        /// Returns the vector with length 1, or zero for a zero vector.
        /// </summary>
        public static Vector3 Normalize(Vector3 vector)
        {
            float magnitude = Sqrt2(vector.sqrMagnitude);
            return magnitude > 1e-5f ? vector / magnitude : Vector3.zero;
        }

        /// <summary>
        /// Distance between two points.
        /// </summary>
        public static float Distance(Vector3 a, Vector3 b)
        {
            return Sqrt2((a - b).sqrMagnitude);
        }

        /// <summary>
        /// Square root of a value (0 for negative values).
        /// </summary>
        public static float Sqrt2(float value)
        {
            return value > 0f ? (float)System.Math.Sqrt(value) : 0f;
        }

        /// <summary>
        /// Absolute value.
        /// </summary>
        public static float Abs(float value)
        {
            return value < 0f ? -value : value;
        }

        /// <summary>
        /// Rounds the value down to the given count of decimals.
        /// </summary>
        public static float Floor(float value, int decimals)
        {
            double factor = System.Math.Pow(10, decimals);
            return (float)(System.Math.Floor(value * factor) / factor);
        }

        /// <summary>
        /// Maps an euler angle of 0..360 degrees to -180..180 degrees.
        /// </summary>
        public static float GetNonGimbalEulerAxisRotation(float angle)
        {
            angle %= 360f;

            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }

            return angle;
        }

        /// <summary>
        /// How far (0..1) the point lies along the line from start to end.
        /// </summary>
        public static float GetPercentageAlong(Vector3 start, Vector3 end, Vector3 point)
        {
            Vector3 line = end - start;
            float sqrLength = line.sqrMagnitude;

            if (sqrLength < 1e-10f)
            {
                return 0f;
            }

            return Mathf.Clamp01(Vector3.Dot(point - start, line) / sqrLength);
        }
    }
}
