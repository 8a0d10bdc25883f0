// Stand-in for the engine's Random: a seedable generator (int Range excludes the upper bound, float Range includes it).
namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = System.Environment.TickCount;
        /// <summary>
        /// A given seed yields a different sequence from Unity's, as this stub draws from
        /// System.Random.
        /// </summary>
        static System.Random s_Rng = new System.Random(s_Seed);

        public static int seed { get { return s_Seed; } set { s_Seed = value; s_Rng = new System.Random(value); } }

        // A float in [0, 1], both ends included.
        public static float value { get { return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Rng.Next(min, max) : s_Rng.Next(max + 1, min + 1);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
