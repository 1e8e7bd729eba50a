using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// One enemy of a wave: the prefab to spawn and where.
    /// </summary>
    [Serializable]
    public class WaveElement
    {
        public GameObject prefab;
        public Vector3 position;
    }
}
