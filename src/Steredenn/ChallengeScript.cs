using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Holds the challenge being played in the scene.
    /// </summary>
    public class ChallengeScript : MonoBehaviour
    {
        public Challenge challenge;
    }
}
