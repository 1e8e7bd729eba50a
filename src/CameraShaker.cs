#region using

using System.Collections;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Shakes Camera.main: each frame of the shake the camera is moved by a random offset of
    /// force x 0.1 world units, and put back when the shake ends. A shake started during another
    /// keeps the stronger force and the longer remaining time. Disable stops the current shake
    /// and ignores new ones until Enable.
    /// </summary>
    public static class CameraShaker
    {
        private const float UNITS_PER_FORCE = 0.1f;

        private static bool disabled;
        private static Loom shakeHost;
        private static float currentForce;
        private static float remainingTime;
        private static Transform shakenCamera;
        private static Vector3 appliedOffset;

        public static void ShakeCamera(float force, float duration)
        {
            if (disabled || force <= 0f || duration <= 0f)
                return;

            // The host is null when no shake runs (or when the host object is gone).
            if (shakeHost != null)
            {
                currentForce = Mathf.Max(currentForce, force);
                remainingTime = Mathf.Max(remainingTime, duration);
                return;
            }

            currentForce = force;
            remainingTime = duration;
            shakeHost = Loom.Current;
            shakeHost.StartCoroutine(Shake());
        }

        public static void Disable()
        {
            disabled = true;
            remainingTime = 0f;
            RemoveOffset();
        }

        public static void Enable()
        {
            disabled = false;
        }

        private static IEnumerator Shake()
        {
            while (remainingTime > 0f && !disabled)
            {
                RemoveOffset();

                var camera = Camera.main;
                if (camera == null)
                    break;

                float angle = Random.Range(0f, 2f * Mathf.PI);
                appliedOffset = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * (currentForce * UNITS_PER_FORCE);
                shakenCamera = camera.transform;
                shakenCamera.position = shakenCamera.position + appliedOffset;

                yield return null;
                remainingTime -= Time.deltaTime;
            }

            RemoveOffset();
            currentForce = 0f;
            remainingTime = 0f;
            shakeHost = null;
        }

        /// <summary>
        /// Takes back the last offset, so moves made to the camera meanwhile are kept.
        /// </summary>
        private static void RemoveOffset()
        {
            if (shakenCamera != null)
                shakenCamera.position = shakenCamera.position - appliedOffset;
            shakenCamera = null;
            appliedOffset = Vector3.zero;
        }
    }
}
