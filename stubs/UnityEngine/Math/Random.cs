// Stand-in for Unity's UnityEngine.Random: a seeded pseudo-random generator (System.Random).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_rng = new System.Random();

        /// <summary>
        /// A seed gives System.Random's sequence here, so the numbers differ from those Unity's own
        /// generator gives for the same seed.
        /// </summary>
        public static void InitState(int seed) => s_rng = new System.Random(seed);

        // 0..1, both ends included
        public static float value => (float)(s_rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
                return minInclusive + s_rng.Next(maxExclusive - minInclusive);
            if (maxExclusive < minInclusive)
                return maxExclusive + 1 + s_rng.Next(minInclusive - maxExclusive);
            return minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(s_rng.NextDouble() * 2.0 * System.Math.PI);
                float radius = (float)System.Math.Sqrt(s_rng.NextDouble());
                return new Vector2((float)System.Math.Cos(angle) * radius, (float)System.Math.Sin(angle) * radius);
            }
        }
    }
}
