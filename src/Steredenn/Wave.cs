using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A wave configuration, kept in the wave banks under its object name.
    /// </summary>
    public class Wave : ScriptableObject
    {
        public WaveType waveType;
        public WaveElement[] elements;

        /// <summary>
        /// Score multiplier of a random event wave while it runs, shown under the I18n key.
        /// </summary>
        public float eventMultiplier = 1f;
        public string eventMultiplierNameKey = string.Empty;
    }
}
