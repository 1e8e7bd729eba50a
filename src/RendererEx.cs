#region using

using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Put here all methods related to the Renderer
    /// </summary>
    public static class RendererEx
    {
        /// <summary>
        /// True when the renderer's bounds overlap the area the camera shows in the plane z = 0
        /// (CameraEx.GetRect).
        /// </summary>
        public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
        {
            Rect view = camera.GetRect();
            Bounds bounds = renderer.bounds;
            return bounds.max.x >= view.xMin && bounds.min.x <= view.xMax
                   && bounds.max.y >= view.yMin && bounds.min.y <= view.yMax;
        }
    }
}
