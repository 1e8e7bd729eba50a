using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A named sprite animation played by SimpleAnimator.
    /// </summary>
    [Serializable]
    public class SimpleAnimation
    {
        public string name;
        public Sprite[] frames;

        /// <summary>
        /// Frames shown per second.
        /// </summary>
        public float frameRate = 12f;

        /// <summary>
        /// Seconds one play of the animation lasts at normal speed.
        /// </summary>
        public float Duration
        {
            get { return frames == null || frameRate <= 0f ? 0f : frames.Length / frameRate; }
        }
    }
}
