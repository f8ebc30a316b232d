// Stand-in for the Unity engine's random numbers (UnityEngine.Random): one seedable generator behind every draw.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random();
        static readonly object _lock = new object();

        // Replaces the generator, so the same seed repeats the same draws.
        public static void InitState(int seed) { lock (_lock) _rng = new System.Random(seed); }

        // A float in [0, 1], both ends included as in Unity.
        public static float value
        {
            get { lock (_lock) return Math.Min(1f, (float)(_rng.Next() / (double)(int.MaxValue - 1))); }
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // max is excluded; equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            lock (_lock)
            {
                if (minInclusive < maxExclusive) return _rng.Next(minInclusive, maxExclusive);
                if (minInclusive == maxExclusive) return minInclusive;
                return maxExclusive + 1 + (int)_rng.NextInt64(0, (long)minInclusive - maxExclusive);
            }
        }
    }
}
