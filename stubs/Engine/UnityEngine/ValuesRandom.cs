// Stand-in for the Unity engine's random numbers (UnityEngine.Random). Seeded with a fixed number so that a run
// repeats exactly; Engine.Reset() starts the sequence again.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private const int Seed = 12345;
        private static System.Random rng = new System.Random(Seed);

        static Random()
        {
            Engine.Resetting += () => rng = new System.Random(Seed);
        }

        // A float from 0 to 1, both ends included.
        public static float value
        {
            get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
        }

        // A float from min to max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // An int from min up to but not including max; min when they are equal. When min is above max the
        // result lies above max and up to min.
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + rng.NextInt64((long)max - min));
            if (min > max) return (int)(min - rng.NextInt64((long)min - max));
            return min;
        }
    }
}
