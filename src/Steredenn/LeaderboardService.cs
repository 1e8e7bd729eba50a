/*
 * Abstract contract for the main highscore leaderboard: implementations add scores, page through
 * entries and report the last submitted score and its rank. Results come back through callbacks.
 * Get passes the page entries plus flags for whether earlier and later pages exist.
 */
using System;
namespace Fenrirex.Steredenn {
	public abstract class LeaderboardService : IScoreProvider
	{
		public abstract void Initialize();

		/// <summary>
		/// The base does nothing, so implementations with nothing to release need not override it.
		/// </summary>
		public virtual void Shutdown()
		{
		}

		public abstract void AddGameScore(LeaderboardEntry score, Action callback, Action failure);

		public abstract void AddScore(string leaderboard, LeaderboardEntry score, Action callback, Action failure);

		public abstract void ShowLeaderboard (string leaderboard);
		public abstract void GetBestScoreForCurrentUser(Action<LeaderboardEntry> callback);
		public abstract void Get(int from, int count, bool friendsOnly, Action<LeaderboardEntry[], bool, bool> callback);

		public abstract LeaderboardEntry LastScore { get; protected set; }
		public abstract int LastRank { get; }

		public abstract bool DetailAvailable { get; }

		public abstract bool IsServiceAvailable { get; protected set; }
	}
}
