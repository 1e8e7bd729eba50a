#region using

using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Put here all methods related to the Transform
    /// </summary>
    public static class TransformEx
    {
        /// <summary>
        /// The direct children at the time of the call, so the caller may destroy or reparent them
        /// while looping.
        /// </summary>
        public static Transform[] GetChildren(this Transform transform)
        {
            var children = new Transform[transform.childCount];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = transform.GetChild(i);
            }
            return children;
        }
    }
}
