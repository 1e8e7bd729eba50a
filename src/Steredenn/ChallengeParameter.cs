using UnityEngine;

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
    }
}
