#region using

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Random values built on UnityEngine.Random.
    /// </summary>
    public static class RandomEx
    {
        public static Color GetColor()
        {
            return new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        }

        /// <summary>
        /// A point in the box [xMin, xMax] x [yMin, yMax].
        /// </summary>
        public static Vector2 GetVector2(float xMin, float xMax, float yMin, float yMax)
        {
            return new Vector2(Random.Range(xMin, xMax), Random.Range(yMin, yMax));
        }

        /// <summary>
        /// A point in the x/y extent of the bounds.
        /// </summary>
        public static Vector2 GetVector2(Bounds bounds)
        {
            return GetVector2(bounds.min.x, bounds.max.x, bounds.min.y, bounds.max.y);
        }

        /// <summary>
        /// A point within radius of center (in the x/y plane).
        /// </summary>
        public static Vector2 GetVector2(Vector3 center, float radius)
        {
            float angle = Random.Range(0f, 2f * Mathf.PI);
            float distance = Random.Range(0f, radius);
            return new Vector2(center.x + Mathf.Cos(angle) * distance, center.y + Mathf.Sin(angle) * distance);
        }

        /// <summary>
        /// A point inside the rect.
        /// </summary>
        public static Vector2 GetVector2(this Rect rect)
        {
            return GetVector2(rect.xMin, rect.xMax, rect.yMin, rect.yMax);
        }

        /// <summary>
        /// Picks one value, each with a chance proportional to its weight; the weights need not sum
        /// to 1. Default (null) when the list is empty or no weight is positive.
        /// </summary>
        public static T RandomProbability<T>(this List<KeyValuePair<float, T>> list)
        {
            return Pick(list, Random.Range(0f, 1f));
        }

        /// <summary>
        /// The entry where the running weight total passes roll (0..1) times the total weight.
        /// </summary>
        internal static T Pick<T>(List<KeyValuePair<float, T>> list, float roll)
        {
            float total = 0f;
            foreach (var entry in list)
            {
                if (entry.Key > 0f)
                    total += entry.Key;
            }
            if (total <= 0f)
                return default(T);

            float target = roll * total;
            T last = default(T);
            foreach (var entry in list)
            {
                if (entry.Key <= 0f)
                    continue;
                last = entry.Value;
                target -= entry.Key;
                if (target < 0f)
                    return entry.Value;
            }
            // roll == 1 lands past the end: the last weighted entry.
            return last;
        }
    }
}
