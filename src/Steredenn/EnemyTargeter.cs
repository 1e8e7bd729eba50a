using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Picks targets for the player's homing shots and modules.
    /// </summary>
    public class EnemyTargeter : MonoBehaviour
    {
        /// <summary>
        /// A valid target for the seeker, or null.
        /// </summary>
        public HealthScript AquireTarget(GameObject seeker)
        {
            throw new NotImplementedException();
        }
    }
}
