// Stand-in for the Unity engine: Random (seedable; Range(int) excludes max, Range(float) includes max).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        private static int seed = Environment.TickCount;
        private static int draws;

        static Random() { InitState(seed); }

        public static void InitState(int seed)
        {
            Random.seed = seed;
            draws = 0;
            rng = new System.Random(seed);
        }

        // uniform in [0, 1], both ends included (as Unity's value and Range(float, float))
        private static double Next() { draws++; return rng.Next(0x1000001) / (double)0x1000000; }

        public static float value => (float)Next();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)Next();
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            draws++;
            if (minInclusive < maxExclusive) return minInclusive + rng.Next(maxExclusive - minInclusive);
            return maxExclusive + 1 + rng.Next(minInclusive - maxExclusive);
        }
    }
}
