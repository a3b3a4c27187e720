using System.Collections.Generic;
using UnityEngine;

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

            // Uses T's default equality, so equal values count as duplicates, not just the same
            // reference.
            var seen = new HashSet<T>();

            for (int i = 0; i < array.Length; i++)
            {
                // Nulls are skipped, so several nulls are not a duplicate.
                if (array[i] != null && !seen.Add(array[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private static readonly IComparer<RaycastHit> nearestFirst = Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance));

        /// <summary>
        /// Sorts the first count hits of a non-alloc raycast (they come unordered), the nearest first.
        /// </summary>
        public static void SortByDistance(RaycastHit[] hits, int count)
        {
            // Throws if count is more than hits.Length. Entries past count stay as they are. The
            // sort is unstable, so hits at equal distance may change order.
            System.Array.Sort(hits, 0, count, nearestFirst);
        }
    }
}
