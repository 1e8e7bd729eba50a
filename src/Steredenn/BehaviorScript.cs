using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Moves an enemy along its behavior's pattern points and tells when it attacks.
    /// </summary>
    public class BehaviorScript : MonoBehaviour
    {
        /// <summary>
        /// The pattern followed.
        /// </summary>
        public EntityBehavior behavior;

        /// <summary>
        /// Multiplies the pattern speed.
        /// </summary>
        public float speedFactor = 1f;

        /// <summary>
        /// True while the current point allows attacking.
        /// </summary>
        public bool Attack { get; private set; }

        /// <summary>
        /// True once the last point is passed.
        /// </summary>
        public bool IsEnded { get; private set; }

        /// <summary>
        /// Movement of the current frame.
        /// </summary>
        public Vector3 Movement { get; private set; }

        /// <summary>
        /// Pause at the current point, in seconds.
        /// </summary>
        public float PauseTime { get; private set; }

        public float Speed { get; private set; }

        /// <summary>
        /// Starts the pattern again.
        /// </summary>
        public void Reset(bool restart)
        {
            throw new NotImplementedException();
        }

        public void EnableShield()
        {
            throw new NotImplementedException();
        }

        public void DisableShield()
        {
            throw new NotImplementedException();
        }
    }
}
