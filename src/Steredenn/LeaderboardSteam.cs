/*
 * Runs one Steam leaderboard. It finds the board, uploads scores with run details packed into an
 * int array, and downloads rows that it turns back into entries. Each request hands a Steam call
 * handle to a CallResult and keeps the caller's callback in a field, and the matching On...
 * handler uses that callback when Steam replies. So one request of each kind can be in flight at a
 * time, and a new one replaces the stored callback. Initialize must run first, because it creates
 * the CallResults and requests the board handle.
 */
namespace Fenrirex.Steredenn
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;
	using Steamworks;
    using Fenrirex.Steredenn;

	public class LeaderboardSteam : LeaderboardService
    {
		/// <summary>
		/// This name is passed to FindOrCreateLeaderboard, so changing it points every upload and
		/// download at a different board.
		/// </summary>
		const string LEADERBOARD_NAME = "Best Scores v1.00";

		#region Fields

		SteamLeaderboard_t steamLeaderboard;
		SteamLeaderboardEntries_t steamLeaderboardEntries;

		/// <summary>
		/// Keeps the current user's downloaded best so later requests can be answered without a
		/// download. Setting LastScore clears it.
		/// </summary>
		LeaderboardEntry bestScore;
		LeaderboardEntry lastScore;
		/// <summary>
		/// Holds the global rank Steam reported after the last successful upload, and stays -1
		/// until one succeeds.
		/// </summary>
		int lastRank = -1;

		#endregion

		#region Local callbacks

		Action addScoreCallback;
		Action addScoreFailure;
		Action<LeaderboardEntry> getBestScoreCallback;
		Action<LeaderboardEntry[], bool, bool> getScoresCallback;

		#endregion

		#region Steam callback handlers

		/// <summary>
		/// These are created in InitCallbacks. Calling Set on one of them before Initialize has run
		/// would dereference null.
		/// </summary>
		CallResult<LeaderboardFindResult_t> leaderboardFindResultCallback;
		CallResult<LeaderboardScoresDownloaded_t> leaderboardBestScoreCallback;
		CallResult<LeaderboardScoresDownloaded_t> leaderboardScoresDownloadedCallback;
		CallResult<LeaderboardScoreUploaded_t> leaderboardScoreUploadedCallback;

		#endregion

		#region Leaderboard columns

		/// <summary>
		/// These are the slot positions in the 64-int details array. Slots 6 and up hold one
		/// upgrade each, and any unused slot holds -1.
		/// </summary>
		const int INDEX_RUN = 0;
		const int INDEX_LEVEL = 1;
		const int INDEX_WPN1 = 2;
		const int INDEX_WPN2 = 3;
		const int INDEX_SEED = 4;
		const int INDEX_UBERSCORE = 5;
		const int INDEX_UPGRADES = 6;

		#endregion

		#region Service implementation

		/// <summary>
		/// When Steam is not running, the service is marked unavailable and none of the callbacks
		/// are created.
		/// </summary>
		public override void Initialize()
		{
			if (!SteamManager.Initialized)
			{
				IsServiceAvailable = false;

				Logger.LogError("STEAM - Leaderboards - Steam is not initialized!", "red");
				return;
			}

			Logger.Log("STEAM - Initializing leaderboards...");

			InitCallbacks();

			// The board handle arrives later in OnLeaderboardFindResult, yet the service is marked
			// available right away. Until that reply comes, steamLeaderboard keeps its default
			// value.
			var findLeaderboardHandle = SteamUserStats.FindOrCreateLeaderboard(LEADERBOARD_NAME, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
			leaderboardFindResultCallback.Set(findLeaderboardHandle);

			IsServiceAvailable = true;
		}

		void InitCallbacks()
		{
			leaderboardFindResultCallback = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
			leaderboardBestScoreCallback = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardBestResult);
			leaderboardScoresDownloadedCallback = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
			leaderboardScoreUploadedCallback = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
		}

		void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
		{
			if (pCallback.m_bLeaderboardFound == 0)
			{
				var message =
					"STEAM - [" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " +
					pCallback.m_hSteamLeaderboard + " -- " +
					pCallback.m_bLeaderboardFound;

				Logger.LogWarning(message);
			}
			else
			{
				Logger.Log("STEAM - Leaderboards OK");
			}

			// The handle is only stored when Steam reports the board was found, so a failed lookup
			// leaves the earlier value in place.
			if (pCallback.m_bLeaderboardFound != 0)
			{
				steamLeaderboard = pCallback.m_hSteamLeaderboard;
			}
		}

		#endregion


		#region Adding scores

		public override void AddGameScore(LeaderboardEntry score, Action callback, Action failure)
		{
			AddScore(LEADERBOARD_NAME, score, callback, failure);
		}

		/// <summary>
		/// The leaderboard argument is ignored: every upload goes to steamLeaderboard. When Steam
		/// is not running, failure fires at once.
		/// </summary>
		public override void AddScore(string leaderboard, LeaderboardEntry score, Action callback, Action failure)
		{
			if (!SteamManager.Initialized)
			{
				failure.Raise();
				return;
			}

			var score32 = 0;
			var uberscore = 0;

			// Steam scores are 32-bit. For 5,000,000,000 points, the uploaded score is capped at
			// int.MaxValue and the upper bits, 1, go into the details array. CreateEntry adds them
			// back on download.
			if (score.points > int.MaxValue)
			{
				score32 = int.MaxValue;
				uberscore = score.UberScore;
			}
			else
			{
				score32 = (int) score.points;
			}

			var details = GetEntryDetails(score, uberscore);

			// KeepBest means Steam keeps this score only if it beats the user's stored one.
			var uploadHandle = SteamUserStats.UploadLeaderboardScore(
				steamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score32, details, details.Length);

			leaderboardScoreUploadedCallback.Set(uploadHandle);

			addScoreCallback = callback;
			addScoreFailure = failure;
			// Setting LastScore also clears the best-score cache, so the next best-score request
			// downloads fresh data.
			LastScore = score;
		}

		void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
		{
			// Either an I/O failure or an unsuccessful Steam result runs the failure callback and
			// leaves lastRank as it was.
			if (bIOFailure || pCallback.m_bSuccess == 0)
			{
				var message =
					"STEAM - [" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " +
					pCallback.m_bSuccess + " -- " +
					pCallback.m_hSteamLeaderboard + " -- " +
					pCallback.m_nScore + " -- " +
					pCallback.m_bScoreChanged + " -- " +
					pCallback.m_nGlobalRankNew + " -- " +
					pCallback.m_nGlobalRankPrevious;

				Logger.LogWarning(message);
				Logger.LogError("STEAM - Score not uploaded!", "red");
				addScoreFailure.Raise();
				return;
			}
			else
			{
				Logger.Log("STEAM - Score upload OK");
			}

			lastRank = pCallback.m_nGlobalRankNew;

			if (addScoreCallback != null)
			{
				addScoreCallback.Invoke();
			}
		}

		#endregion

		#region Reading scores

		/// <summary>
		/// Without Steam, the callback gets an empty default entry. Otherwise it gets the cached
		/// best if there is one, or the result of a download for this user alone.
		/// </summary>
		public override void GetBestScoreForCurrentUser(Action<LeaderboardEntry> callback)
		{
			if (!SteamManager.Initialized)
			{
				callback.Raise(new LeaderboardEntry());
				return;
			}

			if (bestScore != null)
			{
				callback.Raise(bestScore);
				return;
			}

			var users = new CSteamID[] { SteamUser.GetSteamID() };

			var readHandle = SteamUserStats.DownloadLeaderboardEntriesForUsers(steamLeaderboard, users, users.Length);
			leaderboardBestScoreCallback.Set(readHandle);

			getBestScoreCallback = callback;
		}

		void OnLeaderboardBestResult(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
		{
			Debug.Log("STEAM - Leaderboards best result");

			LeaderboardEntrySteam score = null;

			// If the user has no row, both the cache and the callback get null. The null cache
			// means the next call downloads again.
			if (pCallback.m_cEntryCount > 0)
			{
				score = CreateEntry(pCallback.m_hSteamLeaderboardEntries, 0);
			}

			bestScore = score;

			getBestScoreCallback.Raise((LeaderboardEntry) score);
		}


		/// <summary>
		/// Callers count from 0 while Steam ranks start at 1, hence the increment. For from=0 and
		/// count=10, ranks 1 to 10 are requested. Without Steam the callback never runs.
		/// </summary>
		public override void Get(int from, int count, bool friendsOnly, Action<LeaderboardEntry[], bool, bool> callback)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}

			from++;
	
			var readHandle = SteamUserStats.DownloadLeaderboardEntries(
				steamLeaderboard, friendsOnly ? ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends : ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, from, from + count - 1);

			leaderboardScoresDownloadedCallback.Set(readHandle);

			getScoresCallback = callback;
		}

		void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
		{
			Debug.Log("STEAM - Leaderboards, downloaded " + pCallback.m_cEntryCount);

			var firstRank = -1;
			// This local shadows the lastRank field, so reading rows here never changes what
			// LastRank returns.
			var lastRank = -1;

			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

			for (int i = 0; i < pCallback.m_cEntryCount; i++)
			{
				var entry = CreateEntry(pCallback.m_hSteamLeaderboardEntries, i);
				entries.Add(entry);

				// Because of the else, a single-row download sets firstRank but leaves lastRank at
				// -1, so hasMore comes out false.
				if (i == 0)
				{
					firstRank = entry.rank;
				}
				else if (i == pCallback.m_cEntryCount - 1)
				{
					lastRank = entry.rank;
				}
			}

			if (getScoresCallback != null)
			{
				// hasLess is true when the page starts below rank 1. hasMore is true when the last
				// rank read is below the board's total entry count.
				var hasLess = firstRank > 1;
				var hasMore = lastRank > 0 && lastRank < SteamUserStats.GetLeaderboardEntryCount(steamLeaderboard);

				getScoresCallback.Invoke(entries.ToArray(), hasLess, hasMore);
			}
		}

		#endregion

		#region Entry data

		/// <summary>
		/// Fills all 64 slots with -1, writes the run columns, then places upgrades from slot 6
		/// onward. At most 58 upgrades fit, and any beyond that are dropped. A negative uberscore
		/// is stored as 0.
		/// </summary>
		public static int[] GetEntryDetails(LeaderboardEntry score, int uberscore)
		{
			int[] details = new int[8 * 8];

			for (int i = 0; i < details.Length; i++)
			{
				details[i] = -1;
			}

			details[INDEX_RUN] = score.run;
			details[INDEX_LEVEL] = score.level;
			details[INDEX_WPN1] = (int) score.wpn1;
			details[INDEX_WPN2] = (int) score.wpn2;
			details[INDEX_SEED] = score.seed;
			details[INDEX_UBERSCORE] = Mathf.Max(0, uberscore);

			for (int i = INDEX_UPGRADES; i < details.Length; i++)
			{
				int upgradeIndex = i - INDEX_UPGRADES;

				if (upgradeIndex >= 0 && upgradeIndex < score.upgrades.Length)
				{
					details[i] = (int) score.upgrades[upgradeIndex];
				}
			}

			return details;
		}

		/// <summary>
		/// Reads row i of a download and rebuilds a full entry. It undoes GetEntryDetails, restores
		/// the high score bits, looks up the player's persona name and attaches the avatar when
		/// Steam has one.
		/// </summary>
		public static LeaderboardEntrySteam CreateEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int i)
		{
			LeaderboardEntry_t steamEntry;
			int[] rawDetails = new int[8 * 8];

			// create the entry
			SteamUserStats.GetDownloadedLeaderboardEntry(hSteamLeaderboardEntries, i, out steamEntry, rawDetails, rawDetails.Length);
		
			var name = SteamFriends.GetFriendPersonaName(steamEntry.m_steamIDUser);
			var run = rawDetails[INDEX_RUN];
			var level = rawDetails[INDEX_LEVEL];
			// Padding of -1, or any value that is not positive, becomes weapon value 0.
			var weapon1 = (WeaponEnum) (rawDetails[INDEX_WPN1] > 0 ? rawDetails[INDEX_WPN1] : 0);
			var weapon2 = (WeaponEnum) (rawDetails[INDEX_WPN2] > 0 ? rawDetails[INDEX_WPN2] : 0);
			var seed = rawDetails[INDEX_SEED];

			int uberScore = Mathf.Max(0, rawDetails[INDEX_UBERSCORE]);

			var upgradeList = new List<UpgradeType>();

			for (int j = INDEX_UPGRADES; j < rawDetails.Length; j++)
			{
				var upgradeEnum = rawDetails[j];

				// Only positive values are kept, so -1 padding and upgrade value 0 are both
				// skipped.
				if (upgradeEnum > 0)
				{
					UpgradeType upgrade = (UpgradeType) upgradeEnum;
					upgradeList.Add(upgrade);
				}
			}

			var entry = new LeaderboardEntrySteam(steamEntry, name, run, level, weapon1, weapon2, upgradeList.ToArray(), seed);
			entry.AddUberscore(uberScore);

			var avatar = SteredennSteamUser.GetAvatar(steamEntry.m_steamIDUser);
			
			if (avatar != null)
			{
				entry.SetAvatar(Sprite.Create(avatar, new Rect(0.0f, 0.0f, avatar.width, avatar.height), new Vector2(0.5f, 0.5f)));
			}

			return entry;
		}

		#endregion

		#region Properties

		public override LeaderboardEntry LastScore
		{
			get 
			{
				return lastScore;
			}

			// Recording a new score invalidates the cached best, because that best may now be out
			// of date.
			protected set 
			{
				lastScore = value;
				bestScore = null;            
			}
		}

		public override int LastRank
		{
			get { return lastRank; }
		}

		public override bool DetailAvailable
		{
			get { return true; }
		}

		#endregion

		#region Unused stuff

		public override bool IsServiceAvailable { get; protected set; }

		public override void ShowLeaderboard(string leaderboard)
		{
		}

		#endregion

	}
}
