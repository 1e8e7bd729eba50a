using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Burns the object it is added to for a while, with a fire effect.
    /// </summary>
    public class FlameDamagesScript : MonoBehaviour
    {
        public const string BIG_FLAMES = "BigFlames";

        /// <summary>
        /// Burn time left, in seconds.
        /// </summary>
        public float duration;

        public void SetFireEffect(string effect)
        {
            throw new NotImplementedException();
        }
    }
}
