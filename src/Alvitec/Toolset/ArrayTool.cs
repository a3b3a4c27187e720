using System.Collections.Generic;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Helpers for arrays.
    /// </summary>
    public static class ArrayTool
    {
        /// <summary>
        /// True if an element (other than null) is in the array more than once.
        /// </summary>
        public static bool HasDuplicates<T>(T[] array)
        {
            if (array == null)
            {
                return false;
            }

            var seen = new HashSet<T>();

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != null && !seen.Add(array[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
