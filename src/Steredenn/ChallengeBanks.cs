using System;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// The challenges and arenas of the game.
    /// </summary>
    public static class ChallengeBanks
    {
        public static List<Challenge> GetChallenges()
        {
            throw new NotImplementedException();
        }

        public static int GetChallengesCount()
        {
            throw new NotImplementedException();
        }

        public static List<Challenge> GetArenas()
        {
            throw new NotImplementedException();
        }
    }
}
