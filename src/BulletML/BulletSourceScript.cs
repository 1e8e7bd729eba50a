using System;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// Runs a BulletML pattern from its object while enabled.
    /// </summary>
    public class BulletSourceScript : MonoBehaviour
    {
        /// <summary>
        /// The pattern's XML; null means no pattern.
        /// </summary>
        public TextAsset xmlFile;

        /// <summary>
        /// Restarts the pattern from the top.
        /// </summary>
        public void Reset()
        {
            throw new NotImplementedException();
        }
    }
}
