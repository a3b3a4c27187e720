// Stand-in for the Unity engine: Random (Range(int) excludes max, Range(float) includes max).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random(Environment.TickCount);

        // uniform in [0, 1], both ends included (as Unity's value and Range(float, float))
        private static double Next() => rng.Next(0x1000001) / (double)0x1000000;

        public static float value => (float)Next();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)Next();
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return minInclusive + rng.Next(maxExclusive - minInclusive);
            return maxExclusive + 1 + rng.Next(minInclusive - maxExclusive);
        }
    }
}
