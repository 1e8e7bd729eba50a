/*
 * Keeps main-mode progress (best level, best run, total play time, tutorial done) plus a derived
 * SuperplayUnlocked flag. Writing uses fixed keys, while reading walks whatever entries the stored
 * data holds.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Resume of results in the main game mode
    /// </summary>
    [Serializable]
    public class GameResult : ISerializable
    {
        public int bestLevel;
        public int bestRun;
        public float totalPlayTime;
        public bool tutorialDone;

        #region Constructors and serializers

        public GameResult()
        {

        }

        // For deserialization
        protected GameResult(SerializationInfo info, StreamingContext context)
        {
            // avoid crash for upgrading from 0.0.13 to 0.0.14
            var iter = info.GetEnumerator();
            // Walking the entries instead of asking for each key lets data that lacks a key still
            // load. Missing fields keep their defaults (0, 0f, false), and unknown names are
            // ignored.
            while(iter.MoveNext())
            {
                var entry = iter.Current;
                switch(entry.Name)
                {
                    case "bestLevel":
                        // Each cast unboxes, so the stored value must have exactly that type. This
                        // holds for data written by GetObjectData.
                        this.bestLevel = (int)entry.Value;
                        break;
                    case "bestRun":
                        this.bestRun = (int)entry.Value;
                        break;
                    case "totalPlayTime":
                        this.totalPlayTime = (float)entry.Value;
                        break;
                    case "tutorialDone":
                        this.tutorialDone = (bool)entry.Value;
                        break;

                }
            }


        }

        // For serialization
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("bestLevel", this.bestLevel);
            info.AddValue("bestRun", this.bestRun);
            info.AddValue("totalPlayTime", this.totalPlayTime);
            info.AddValue("tutorialDone", tutorialDone);
        }

        public bool SuperplayUnlocked
        {
            get
            {
                // True once the best run is above 1. For example, bestRun 2 unlocks it and bestRun
                // 1 does not.
                return this.bestRun > 1;
            }
        }
        #endregion
    }
}
