using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Carries the challenge to launch from the menu into the challenge scene (Challenge.LaunchChallenge).
    /// </summary>
    public class ChallengeParameter : MonoBehaviour
    {
        public Challenge challenge;

        /// <summary>
        /// Name of the scene the challenge is played in.
        /// </summary>
        public string challengeScene;

        void Awake()
        {
            // Kept across the load, and across reloads of the challenge scene (retry)
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Any other scene (back to the menu) discards the challenge.
        /// </summary>
        void OnLevelWasLoaded(int i)
        {
            if (SceneManager.GetActiveScene().name != challengeScene)
            {
                Destroy(gameObject);
            }
        }
    }
}
