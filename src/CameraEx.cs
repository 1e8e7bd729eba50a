/*
 * Extension methods that find the world-space area a camera shows at the depth of the plane z = 0.
 * GetRect samples viewport corners at that depth, and GetBounds builds Bounds centred on the same
 * rectangle.
 */
#region using

using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Put here all methods related to the camera
    /// </summary>
    public static class CameraEx
    {
        public static Rect GetRect(this Camera camera)
        {
            // Depth is the camera's distance to z = 0 along z. A camera at z = -10 gives 10, so
            // the sampled corners lie on that plane when it faces +z.
            var distance = (Vector3.zero - camera.transform.position).z;
            var left = camera.ViewportToWorldPoint(new Vector3(0, 0, distance)).x;
            var right = camera.ViewportToWorldPoint(new Vector3(1f, 0, distance)).x;
            var bottom = camera.ViewportToWorldPoint(new Vector3(0, 0, distance)).y;
            var top = camera.ViewportToWorldPoint(new Vector3(0, 1f, distance)).y;

            return new Rect(left, bottom, right - left, top - bottom);
        }

        public static Bounds GetBounds(this Camera camera)
        {
            var rect = GetRect(camera);
            return new Bounds(rect.center, rect.GetSize());
        }
    }
}
