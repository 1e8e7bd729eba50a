using System;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Abstract set of analytics events. Every event takes the session Guid first, and most take a
    /// game Guid. Implementations decide how events are recorded; AnalyticsFile writes them as CSV
    /// lines.
    /// </summary>
    public abstract class AnalyticsService
    {
        /// <summary>
        /// Must be called before any event, so an implementation can open its output.
        /// </summary>
        public abstract void Initialize();
        
        public abstract void SessionStarted(Guid sessionId, string version);
        
        public abstract void EnemySpawn(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark);
        
        public abstract void EnemyKilled(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark, WeaponEnum weapon);
        
        public abstract void ChallengeLaunched(Guid sessionId, Guid gameId, int challengeId);
        
        public abstract void ChallengeCompleted(Guid sessionId, Guid gameId, int challengeId, float time, bool success);
        
        public abstract void GameLaunched(Guid sessionId, Guid gameId);
        
        public abstract void GameReportProgress(Guid sessionId, Guid gameId, float timeElapsed, int run, int level, int wave);
        
        /// <summary>
        /// Parameter order is duration, level, run; AnalyticsFile writes run before level.
        /// </summary>
        public abstract void GameEnded(Guid sessionId, Guid gameId, float duration, int level,  int run, bool isDailyRun);
        
        public abstract void WaveStarted(Guid sessionId, Guid gameId, string waveName);
        public abstract void WaveEnded(Guid sessionId, Guid gameId, string waveName, float duration, long score, int missed, int damages, int combo);
       
        public abstract void NewScore(Guid sessionId, Guid gameId, LeaderboardEntry score);

	    public abstract void ArenaCompleted(Guid sessionId, Guid gameId, int arenaid, float time, bool success, WeaponEnum wpn1, WeaponEnum wpn2);
	    public abstract void ArenaLaunched(Guid sessionId, Guid gameId, int arenaId, WeaponEnum wpn1, WeaponEnum wpn2);

	    public abstract void GamePause(Guid sessionId, Guid gameId);
        
        public abstract void GameResume(Guid sessionId, Guid gameId);

        public abstract void GameProgress(Guid sessionId, float progressPercent);
        
        public abstract void WeaponPicked(Guid sessionId, Guid gameId, WeaponEnum weapon);
        public abstract void PlayerDied(Guid sessionId, Guid gameId, int gameMode);
        public abstract void UpgradeAcquired(Guid sessionId, Guid gameId, UpgradeType upgrade);

        /// <summary>
        /// Empty by default, so an implementation with nothing to release need not override it.
        /// </summary>
        public virtual void Shutdown()
	    {
	    }
    }
}
