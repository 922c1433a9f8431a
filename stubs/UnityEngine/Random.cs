// Stands in for the engine's Random: the engine's global random generator (rolls, delays, bug AI).

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Reseeds the generator (the engine's InitState); EngineHost.Reset leaves the seed alone.
        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [min, max) for ints (max exclusive unless equal), [min, max] for floats, as the engine does.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min > max) return max + 1 + rng.Next(min - max);
            return rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }

        public static float value { get { return (float)rng.NextDouble(); } }
    }
}
