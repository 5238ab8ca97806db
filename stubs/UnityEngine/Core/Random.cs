// Engine stand-in (written from the game's calls): UnityEngine.Random, one shared generator.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);

        /// <summary>An int from min (included) to max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Random.Next(min, max) : max + 1 + s_Random.Next(0, min - max);
        }
    }
}
