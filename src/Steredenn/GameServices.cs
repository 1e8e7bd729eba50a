using System;
namespace Fenrirex.Steredenn {
	public class GameServices 
	{
		public static Guid SessionId;
		public static Guid GameId;

		// User service, this gets userdata (name, authtoken, etc.)
		public static UserService UserService;

		// Analytics service, this tracks player's actions (spawns, kills, ship changes, etc)
		public static AnalyticsService AnalyticsService;

		// Leaderboard service, this reports and fetches highscores
		public static LeaderboardService LeaderboardService;

		// Achievement service, this tracks and displays achievements
		public static AchievementService AchievementService;

		// Storage service, this saves and loads game state
		public static StorageService StorageService;

		// Dailyrun service
		public static DailyrunService DailyrunService;

		/// <summary>
		/// Creation happens before any Initialize because the analytics service looks up
		/// AchievementService by field.
		/// </summary>
		public static void Initialize()
		{
			SessionId = System.Guid.NewGuid();
			Logger.Log("SERVICES - Session ID " + SessionId, "default");

			UserService = new UserServiceSteam();
			LeaderboardService = new LeaderboardSteam();
			AchievementService = new AchievementSteam();
			StorageService = new StorageServiceLocal();
			AnalyticsService = new AnalyticsSteam();
			DailyrunService = new DailyrunServiceSteam();

			UserService.Initialize();
			StorageService.Initialize();
			AnalyticsService.Initialize();
			LeaderboardService.Initialize();
			AchievementService.Initialize();
			DailyrunService.Initialize();
		}

		public static void GenerateGameid()
		{
			// Called per game, so each game gets its own id within a session.
			GameId = System.Guid.NewGuid();
		}

		public static void Shutdown()
		{
			// DailyrunService is not shut down here and the base has no Shutdown for it.
			UserService.Shutdown();
			StorageService.Shutdown();
			AnalyticsService.Shutdown();
			LeaderboardService.Shutdown();
			AchievementService.Shutdown();
		}
	}
}
