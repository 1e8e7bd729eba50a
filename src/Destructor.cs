using UnityEngine;

namespace Fenrirex
{
    /// <summary>
    /// This script will destroy the gameObject once timeToLive has elapsed.
    /// </summary>
    public class Destructor : MonoBehaviour
    {
        public float timeToLive;

        void Start()
        {
            // The delay is in seconds, counted from Start.
            Destroy(this.gameObject, this.timeToLive);
        }
    }
}
