using System.Globalization;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Precomputed number strings, so that UI texts updated every frame make no garbage.
    /// </summary>
    public static class StringTool
    {
        /// <summary>
        /// "-10" .. "10"; index 0 is -10.
        /// </summary>
        public static readonly string[] stringsFromMinus10To10 = Numbers(-10, 10, "0");

        /// <summary>
        /// "00" .. "200" (at least two digits); index = number.
        /// </summary>
        public static readonly string[] stringsFrom00To200 = Numbers(0, 200, "00");

        private static string[] Numbers(int from, int to, string format)
        {
            var strings = new string[to - from + 1];

            for (int i = 0; i < strings.Length; i++)
            {
                strings[i] = (from + i).ToString(format, CultureInfo.InvariantCulture);
            }

            return strings;
        }
    }
}
