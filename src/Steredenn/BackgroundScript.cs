/*
 * Marks a backdrop prefab with a special flag, a score multiplier and its name key, plus a
 * HyperspaceStarted hook that does nothing unless overridden.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Fenrirex.Steredenn
{
    public class BackgroundScript : MonoBehaviour
    {
        public bool isSpecial = false;
        [FormerlySerializedAs("backgroundMultiplerDisplayName")]
        public string backgroundMultiplerNameKey = String.Empty;
        public float backgroundScoreMultipler = 1f;

        public virtual void HyperspaceStarted()
        {

        }
    }
}
