#region using

using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Put here all methods related to the GameObject
    /// </summary>
    public static class GameObjectEx
    {
        /// <summary>
        /// The object's component of type T, added first if it has none.
        /// </summary>
        public static T AddOrGetComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
                component = gameObject.AddComponent<T>();
            return component;
        }
    }
}
