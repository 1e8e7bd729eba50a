using BulletMLLib;
using UnityEngine;

namespace Fenrirex.BulletML
{
    /// <summary>
    /// Runs a BulletML pattern from its object while enabled, aiming at the player.
    /// </summary>
    public class BulletSourceScript : MonoBehaviour
    {
        /// <summary>
        /// The pattern's XML; null means no pattern.
        /// </summary>
        public TextAsset xmlFile;

        // The parsed pattern and the file it was read from
        BulletMLNode pattern;
        TextAsset patternFile;

        // The top of the running pattern
        BulletObject top;

        void Update()
        {
            // A new xmlFile starts over, as Reset does.
            if (xmlFile != patternFile)
            {
                Reset();
            }

            if (top != null)
            {
                top.Update();
            }
        }

        /// <summary>
        /// Restarts the pattern from the top.
        /// </summary>
        public void Reset()
        {
            if (xmlFile != patternFile)
            {
                patternFile = xmlFile;
                pattern = xmlFile != null ? BulletMLNode.Parse(xmlFile.text) : null;
            }

            top = null;
            if (pattern != null)
            {
                top = new BulletObject(BulletManagerScript.Instance, gameObject);
                top.StartPattern(pattern);
            }
        }
    }
}
