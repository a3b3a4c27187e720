// Stand-in for the Unity engine: Random (seedable; Range(int) excludes max, Range(float) includes max).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        [Serializable]
        public struct State
        {
            internal int seed;
            internal int draws;
        }

        private static int seed = Environment.TickCount;
        private static int draws;

        static Random() { InitState(seed); }

        public static void InitState(int seed)
        {
            Random.seed = seed;
            draws = 0;
            rng = new System.Random(seed);
        }

        public static State state
        {
            get => new State { seed = seed, draws = draws };
            set { InitState(value.seed); for (int i = 0; i < value.draws; i++) Next(); }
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = Next() * Math.PI * 2.0, r = Math.Sqrt(Next());
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Next() * 2.0 - 1.0, a = Next() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(Next(), 1.0 / 3.0);

        public static Quaternion rotation
        {
            get
            {
                double u1 = Next(), u2 = Next() * Math.PI * 2.0, u3 = Next() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Quaternion rotationUniform => rotation;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin = 1f, float alphaMax = 1f)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value), true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
