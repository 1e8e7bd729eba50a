using System;
using UnityEngine;
using UnityEngine.SceneManagement;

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

        /// <summary>
        /// Keeps this object and its backdrop across the load into "Game": the backdrop loader
        /// takes the backdrop for the first level and its first scene clearing destroys the intro.
        /// </summary>
        public void PlayIntroAndLaunchGame()
        {
            DontDestroyOnLoad(gameObject);
            if (background != null)
            {
                background.transform.parent = null;
                DontDestroyOnLoad(background);
            }

            Logger.Log("INTRO - Launching the game", "default");
            SceneManager.LoadScene("Game");
        }
    }
}
