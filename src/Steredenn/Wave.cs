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
    }
}
