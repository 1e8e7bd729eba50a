#region using

using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Put here all methods related to the Rect
    /// </summary>
    public static class RectEx
    {
        /// <summary>
        /// Width and height as a vector.
        /// </summary>
        public static Vector2 GetSize(this Rect rect)
        {
            return new Vector2(rect.width, rect.height);
        }
    }
}
