using System;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A source of leaderboard lines (the main leaderboard or a daily run).
    /// </summary>
    public interface IScoreProvider
    {
        /// <summary>
        /// Requests the lines from rank "from"; the callback gets them, then whether earlier and
        /// later lines exist.
        /// </summary>
        void Get(int from, int count, bool friendsOnly, Action<LeaderboardEntry[], bool, bool> callback);
    }
}
