#region using

using System.Collections.Generic;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// The game's own random generator, kept apart from UnityEngine.Random so that game draws
    /// (backdrops, events, drops) form their own sequence.
    /// </summary>
    public static class GameRandom
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// Starts the sequence over from the seed, so a run with the same seed draws the same
        /// backdrops, events and waves.
        /// </summary>
        public static void Reseed(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>
        /// An int from min (included) to max (excluded), so Range(0, list.Count) is a valid index.
        /// Returns min when max is not above it.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        /// <summary>
        /// A float between min and max; Range(0.2f, 0.2f) gives 0.2.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Picks one value, each with a chance proportional to its weight; the weights need not sum
        /// to 1. Default (null) when the list is empty or no weight is positive.
        /// </summary>
        public static T RandomProbability<T>(List<KeyValuePair<float, T>> list)
        {
            return RandomEx.Pick(list, Range(0f, 1f));
        }
    }
}
