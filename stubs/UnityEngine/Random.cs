// Stand-in for the engine's Random: called members only.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        // min inclusive, max exclusive; min when they are equal. With max below min the
        // result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
                return s_Random.Next(min, max);
            if (min > max)
                return s_Random.Next(max, min) + 1;
            return min;
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            double t = s_Random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1);
            return (float)(min + (max - (double)min) * t);
        }
    }
}
