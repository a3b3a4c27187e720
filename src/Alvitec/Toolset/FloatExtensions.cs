namespace Alvitec.Toolset
{
    /// <summary>
    /// Extensions for floats.
    /// </summary>
    public static class FloatExtensions
    {
        /// <summary>
        /// See <see cref="Converter.Remap(float, float, float, float, float, bool)"/>.
        /// </summary>
        public static float Remap(this float value, float from1, float to1, float from2, float to2, bool clamp = false)
        {
            return Converter.Remap(value, from1, to1, from2, to2, clamp);
        }

        /// <summary>
        /// Square root of the value.
        /// </summary>
        public static float Sqrt2(this float value)
        {
            return MathTool.Sqrt2(value);
        }

        /// <summary>
        /// Absolute value.
        /// </summary>
        public static float Abs(this float value)
        {
            return MathTool.Abs(value);
        }

        /// <summary>
        /// True if the value lies within min..max (inclusive).
        /// </summary>
        public static bool InRangeOf(this float value, float min, float max)
        {
            return value >= min && value <= max;
        }
    }
}
