using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// One step of a movement pattern: where to go, how, and what to do on the way and on arrival.
    /// </summary>
    [Serializable]
    public class PatternPoint
    {
        /// <summary>
        /// Target, relative to the previous point.
        /// </summary>
        public Vector2 relativePosition;

        public BezierType bezier;

        /// <summary>
        /// Fraction of the entity's speed used to reach this point (1 = full speed).
        /// </summary>
        public float speedPercent = 1f;

        public bool attackWhileMoving;

        /// <summary>
        /// Seconds spent at the point before moving on.
        /// </summary>
        public float pauseDuration;

        public bool attackOnPause;
    }
}
