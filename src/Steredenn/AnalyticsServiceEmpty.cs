/*
 * Provides an analytics service that accepts every AnalyticsService event and discards it. Each
 * override has an empty body, so no event data is stored, logged or sent. It can stand wherever an
 * AnalyticsService is expected but nothing should be tracked. Since it keeps no state, its methods
 * may be called in any order and any number of times. Shutdown is not overridden here, so the base
 * class's version applies.
 */
using System;
namespace Fenrirex.Steredenn {
	
	/// <summary>
	/// Empty analytics service
	/// </summary>
	public class AnalyticsServiceEmpty : AnalyticsService
	{
		/// <summary>
		/// Holds no fields, so construction takes no arguments and sets nothing up.
		/// </summary>
		public AnalyticsServiceEmpty()
		{
		}

		/// <summary>
		/// Does nothing, so calling it more than once, or not at all, changes nothing.
		/// </summary>
		public override void Initialize()
		{
		}

		public override void SessionStarted(Guid sessionId, string version)
		{
		}

		public override void EnemySpawn(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark)
		{
		}

		public override void EnemyKilled(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark, WeaponEnum weapon)
		{
		}

		public override void ChallengeLaunched(Guid sessionId, Guid gameId, int challengeId)
		{
		}

		public override void ChallengeCompleted(Guid sessionId, Guid gameId, int challengeId, float time, bool success)
		{
		}

		public override void GameLaunched(Guid sessionId, Guid gameId)
		{
		}

		public override void GamePause(Guid sessionId, Guid gameId)
		{
		}

		public override void GameResume(Guid sessionId, Guid gameId)
		{
		}

		public override void GameReportProgress(Guid sessionId, Guid gameId, float timeElapsed, int run, int level, int wave)
		{
		}

		public override void GameEnded(Guid sessionId, Guid gameId, float duration, int level, int run, bool isDaily)
		{
		}

		public override void GameProgress(Guid sessionId, float progressPercent)
		{
		}

		public override void WaveStarted(Guid sessionId, Guid gameId, string waveName)
		{
		}

		public override void WaveEnded(Guid sessionId, Guid gameId, string waveName, float duration, long score, int missed, int damages, int combo)
		{
		}

		/// <summary>
		/// The entry is never read, so a null score causes no error here.
		/// </summary>
		public override void NewScore(Guid sessionId, Guid gameId, LeaderboardEntry score)
		{
		}

		public override void ArenaCompleted(Guid sessionId, Guid gameId, int arenaid, float time, bool success, WeaponEnum wpn1, WeaponEnum wpn2)
		{
		}

		public override void ArenaLaunched(Guid sessionId, Guid gameId, int arenaId, WeaponEnum wpn1, WeaponEnum wpn2)
		{
		}

		public override void WeaponPicked(Guid sessionId, Guid gameId, WeaponEnum weapon)
		{
		}

		public override void PlayerDied(Guid sessionId, Guid gameId, int gameMode)
		{
		}

		public override void UpgradeAcquired(Guid sessionId, Guid gameId, UpgradeType upgrade)
		{
		}
	}
}
