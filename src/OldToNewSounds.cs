/*
 * Maps legacy sound keys to FMOD event names. Start copies the inspector list into a dictionary
 * that ignores case, and GetCompatible returns the mapped event, or the key unchanged when there
 * is no mapping or it is empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrirex
{
    [System.Serializable]
    public class OldToNewSoundsEntry
    {
        public string gameKey;
        public string fmodEvent;
    }

    public class OldToNewSounds : MonoBehaviour
    {
        public List<OldToNewSoundsEntry> compatibilityList = new List<OldToNewSoundsEntry>();
        public bool logWarnings;

        Dictionary<string, string> cache = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);

        void Start()
        {
            foreach (var entry in compatibilityList)
            {
                // Dictionary.Add throws on a null gameKey or on a repeat, and "Step" and "step"
                // count as a repeat here.
                cache.Add(entry.gameKey, entry.fmodEvent);
            }
        }

        public string GetCompatible(string key)
        {
            string result = string.Empty;

            // Before Start has run the cache is empty, so every key comes back unchanged; a null
            // key throws here.
            if (!cache.TryGetValue(key, out result))
            {
                return key;
            }

            if (string.IsNullOrEmpty(result))
            {
                return key;
            }

            if (logWarnings)
            {
                // The mapped event is printed before the requested key.
                Logger.LogWarning("SOUNDS - Old sound to rename: " + result + " -> " + key, "#ff5000ff");
            }

            return result;
        }
    }
}
