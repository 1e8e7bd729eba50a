#region using

using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Put here all methods related to the Collider2D
    /// </summary>
    public static class Collider2DEx
    {
        /// <summary>
        /// The world-space box that encloses the collider.
        /// </summary>
        public static Bounds GetBounds(this Collider2D collider)
        {
            return collider.bounds;
        }
    }
}
