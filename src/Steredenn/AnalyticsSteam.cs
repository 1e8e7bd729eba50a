/*
 * Turns a few analytics events into Steam achievement progress and ignores the rest. EnemyKilled,
 * GameLaunched and PlayerDied forward to the AchievementSteam held in
 * GameServices.AchievementService, while every other event, including Initialize and Shutdown, has
 * an empty body. Each forwarding method first calls Check, which looks up the achievement service
 * lazily. Because of that, the order in which GameServices creates its services does not matter,
 * as long as the achievement service exists before the first event. Session and game ids are not
 * used.
 */
using System;
namespace Fenrirex.Steredenn {
	public class AnalyticsSteam : AnalyticsService
	{
		/// <summary>
		/// Cached achievement service; it stays null until Check finds a service of type
		/// AchievementSteam.
		/// </summary>
		AchievementSteam achievementsSteam = null;

		public AnalyticsSteam() { }

		public override void Initialize() { }

		public override void Shutdown() { }

		/// <summary>
		/// Returns whether events can be forwarded. While the cache is null, the lookup repeats on
		/// every call, so a service assigned later is still picked up. If
		/// GameServices.AchievementService is null or of another type, the cast gives null and the
		/// event is dropped without error.
		/// </summary>
		bool Check() 
		{
			if(achievementsSteam == null)
				achievementsSteam = GameServices.AchievementService as AchievementSteam;
			return achievementsSteam != null;
		}

		public override void SessionStarted(Guid sessionId, string version) { }

		public override void EnemySpawn(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark) { }

		public override void EnemyKilled(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark, WeaponEnum weapon) 
		{
			if(Check()) {
				// Every kill is reported with its ship, mark and weapon, whatever the game mode.
				// The spy check below is an extra step that applies only to a mark 0 spy killed
				// with the flamethrower.
				achievementsSteam.AddEnemyKilled(ship, mark, weapon);

				// @achievements: spy
				if(mark == 0 && ship == ShipEnum.Spy && weapon == WeaponEnum.Flamethrower)
					achievementsSteam.AddSpyBurned();
			}
		}

		public override void ChallengeLaunched(Guid sessionId, Guid gameId, int challengeId) { }

		public override void ChallengeCompleted(Guid sessionId, Guid gameId, int challengeId, float time, bool success) { }

		public override void GameLaunched(Guid sessionId, Guid gameId)
		{
			// Counts one launch per call; gameId is not checked, so each call adds to the count.
			if(Check())
				achievementsSteam.AddGameLaunch();
		}

		public override void GamePause(Guid sessionId, Guid gameId) { }

		public override void GameResume(Guid sessionId, Guid gameId) { }

		public override void GameReportProgress(Guid sessionId, Guid gameId, float timeElapsed, int run, int level, int wave) { }

		public override void GameEnded(Guid sessionId, Guid gameId, float duration, int level, int run, bool isDaily) { }

		public override void GameProgress(Guid sessionId, float progressPercent) { }

		public override void WaveStarted(Guid sessionId, Guid gameId, string waveName) { }

		public override void WaveEnded(Guid sessionId, Guid gameId, string waveName, float duration, long score, int missed, int damages, int combo) { }

		public override void NewScore(Guid sessionId, Guid gameId, LeaderboardEntry score) { }

		public override void ArenaCompleted(Guid sessionId, Guid gameId, int arenaid, float time, bool success, WeaponEnum wpn1, WeaponEnum wpn2) { }

		public override void ArenaLaunched(Guid sessionId, Guid gameId, int arenaId, WeaponEnum wpn1, WeaponEnum wpn2) { }

		public override void WeaponPicked(Guid sessionId, Guid gameId, WeaponEnum weapon) { }

		public override void PlayerDied(Guid sessionId, Guid gameId, int gameMode) 
		{
			// Every death is counted, regardless of gameMode.
			if(Check())
				achievementsSteam.AddPlayerDeath();
		}
		
		public override void UpgradeAcquired(Guid sessionId, Guid gameId, UpgradeType upgrade) { }

	}
}
