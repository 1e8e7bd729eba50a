using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A wave of enemies, parent of the enemies it holds.
    /// </summary>
    public class WaveScript : MonoBehaviour
    {
        /// <summary>
        /// Called from each child enemy's start, while the enemy is still disabled.
        /// </summary>
        public void TriggerWave(GenericEnemyScript enemy)
        {
            throw new NotImplementedException();
        }
    }
}
