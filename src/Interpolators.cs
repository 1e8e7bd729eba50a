#region using

using System;
using System.Collections;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Coroutines that move a value from "from" to "to" over a duration. Each frame the handler
    /// gets the current value (the first call, at once, gets "from"); the last call gets exactly
    /// "to", then onComplete runs. "from" may be above "to". The Realtime versions ignore
    /// Time.timeScale, so they also run while the game is paused.
    /// </summary>
    public static class Interpolators
    {
        #region Curves

        /// <summary>
        /// Slow start: t².
        /// </summary>
        public static readonly AnimationCurve EaseInCurve = CreateCurve(0f, 2f);

        /// <summary>
        /// Slow end: 1 - (1 - t)².
        /// </summary>
        public static readonly AnimationCurve EaseOutCurve = CreateCurve(2f, 0f);

        /// <summary>
        /// Slow start and end: 3t² - 2t³.
        /// </summary>
        public static readonly AnimationCurve EaseInOutCurve = CreateCurve(0f, 0f);

        /// <summary>
        /// Constant speed: t.
        /// </summary>
        public static readonly AnimationCurve LinearCurve = CreateCurve(1f, 1f);

        /// <summary>
        /// A curve from (0, 0) to (1, 1) with the given slopes at both ends.
        /// </summary>
        private static AnimationCurve CreateCurve(float startSlope, float endSlope)
        {
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(0f, 0f) { inTangent = startSlope, outTangent = startSlope });
            curve.AddKey(new Keyframe(1f, 1f) { inTangent = endSlope, outTangent = endSlope });
            return curve;
        }

        #endregion

        #region Interpolations

        public static IEnumerator Linear(float from, float to, float duration, Action<float> handler,
            Action onComplete = null)
        {
            return Run(null, duration, false, p => handler(Lerp(from, to, p)), onComplete);
        }

        public static IEnumerator Linear(Vector3 from, Vector3 to, float duration, Action<Vector3> handler,
            Action onComplete = null)
        {
            return Run(null, duration, false, p => handler(Lerp(from, to, p)), onComplete);
        }

        public static IEnumerator LinearRealtime(float from, float to, float duration, Action<float> handler,
            Action onComplete = null)
        {
            return Run(null, duration, true, p => handler(Lerp(from, to, p)), onComplete);
        }

        /// <summary>
        /// The value follows curve.Evaluate(elapsed / duration), 0 giving "from" and 1 giving "to".
        /// </summary>
        public static IEnumerator Curve(AnimationCurve curve, float from, float to, float duration,
            Action<float> handler, Action onComplete = null)
        {
            return Run(curve, duration, false, p => handler(Lerp(from, to, p)), onComplete);
        }

        public static IEnumerator Curve(AnimationCurve curve, Vector3 from, Vector3 to, float duration,
            Action<Vector3> handler, Action onComplete = null)
        {
            return Run(curve, duration, false, p => handler(Lerp(from, to, p)), onComplete);
        }

        public static IEnumerator CurveRealtime(AnimationCurve curve, float from, float to, float duration,
            Action<float> handler, Action onComplete = null)
        {
            return Run(curve, duration, true, p => handler(Lerp(from, to, p)), onComplete);
        }

        /// <summary>
        /// Calls step with the eased progress each frame until the duration has passed, then with
        /// exactly 1, then onComplete.
        /// </summary>
        private static IEnumerator Run(AnimationCurve curve, float duration, bool realtime, Action<float> step,
            Action onComplete)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                float t = elapsed / duration;
                step(curve != null ? curve.Evaluate(t) : t);
                yield return null;
                elapsed += realtime ? Time.unscaledDeltaTime : Time.deltaTime;
            }

            step(1f);

            if (onComplete != null)
                onComplete();
        }

        private static float Lerp(float from, float to, float progress)
        {
            return progress == 1f ? to : from + (to - from) * progress;
        }

        private static Vector3 Lerp(Vector3 from, Vector3 to, float progress)
        {
            return progress == 1f ? to : from + (to - from) * progress;
        }

        #endregion
    }
}
