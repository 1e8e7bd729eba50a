using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// The game's intro sequence, played before the first level.
    /// </summary>
    public class IntroScript : MonoBehaviour
    {
        /// <summary>
        /// The intro backdrop.
        /// </summary>
        public GameObject background;

        public void PlayIntroAndLaunchGame()
        {
            throw new NotImplementedException();
        }
    }
}
