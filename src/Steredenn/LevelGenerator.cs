using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Runs a game: levels, runs, waves and events, from the LevelGeneratorParameters.
    /// </summary>
    public class LevelGenerator : MonoBehaviour
    {
        public bool isDailyRun;

        public static LevelGenerator Instance { get; private set; }

        /// <summary>
        /// Current level, 1 being the intro level.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Current run, starting at 1; the loop is Run - 1.
        /// </summary>
        public int Run { get; private set; }

        public Progression Progression { get; private set; }

        public LeaderboardEntry LastScore { get; private set; }

        /// <summary>
        /// Called by an event when it is over.
        /// </summary>
        public void EventIsEnded(EventScript eventScript)
        {
            throw new NotImplementedException();
        }
    }
}
