/*
 * Stores daily run scores in a Steam leaderboard whose name comes from GetLeaderboardName,
 * creating it if needed. Every request goes through CheckLeaderboard: it runs the request at once
 * when currentName still matches the current daily, or first finds the new day's leaderboard and
 * runs the request from OnLeaderboardFindResult. Requests and replies are paired through
 * CallResult objects created in InitCallbacks, so Initialize must succeed first. Each kind of
 * request keeps one pending callback field, so a second request of that kind made before the reply
 * replaces the stored callback.
 */
using System;
using System.Collections.Generic;
using Steamworks;

namespace Fenrirex.Steredenn {
	public class DailyrunServiceSteam : DailyrunService
	{
		#region CLIENT INIT

		/// <summary>
		/// Handle of the current daily's leaderboard; it is replaced only when a find succeeds.
		/// </summary>
		SteamLeaderboard_t steamDailyLeaderboard;

		/// <summary>
		/// Name the last find was started for. Comparing it with the current daily's name is how a
		/// day change is detected.
		/// </summary>
		string currentName;

		CallResult<LeaderboardFindResult_t> leaderboardFindResultCallback;

		CallResult<LeaderboardScoresDownloaded_t> leaderboardDailyScoreCallback;

		CallResult<LeaderboardScoresDownloaded_t> leaderboardDailyScoresDownloadedCallback;

		CallResult<LeaderboardScoreUploaded_t> leaderboardDailyScoreUploadedCallback;

		Action getLeaderboardCallback;

		Action addScoreCallback;

		Action addScoreFailure;

		Action<LeaderboardEntry> getDailyCallback;

		Action<LeaderboardEntry[], bool, bool> getScoresCallback;

		public DailyrunServiceSteam() {
			
		}
		
		public override void Initialize()
		{
			// Without Steam, the service is marked unavailable and no CallResult is created.
			// CheckLeaderboard then returns early, so later requests neither run nor call back.
			if(!SteamManager.Initialized) {
				IsServiceAvailable = false;
				Logger.LogError("STEAM - Daily run - Steam is not initialized!", "red");
				return;
			}
			Logger.Log("STEAM - Initializing daily run...", "default");
			InitCallbacks();
			// Starts the first find with no follow-up action, so the handle is ready for later
			// requests.
			GetCurrentLeaderboard(null);
			IsServiceAvailable = true;
		}

		void GetCurrentLeaderboard(Action callback)
		{
			if(!SteamManager.Initialized)
				return;
		
			// currentName is set when the find starts, not when its reply arrives.
			currentName = GetLeaderboardName(CurrentDaily);
		
			SteamAPICall_t findCurrentLb = SteamUserStats.FindOrCreateLeaderboard(currentName, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);

			leaderboardFindResultCallback.Set(findCurrentLb);

			getLeaderboardCallback = callback;
		}
		

		/// <summary>
		/// Each CallResult routes one kind of Steam reply to its handler. The two download objects
		/// keep a request for the player's own entry apart from a page request.
		/// </summary>
		void InitCallbacks()
		{
			leaderboardFindResultCallback = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
			leaderboardDailyScoreCallback = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardDailyScoreDownloaded);
			leaderboardDailyScoresDownloadedCallback = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardDailyScoresDownloaded);
			leaderboardDailyScoreUploadedCallback = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardDailyScoreUploaded);
		}

		void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
		{			
			if(pCallback.m_bLeaderboardFound == 0) {
				Logger.LogWarning("STEAM - [" + LeaderboardFindResult_t.k_iCallback +" - DailyLeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound, "#ff5000ff");
			}
			else
				Logger.Log("STEAM - Daily Leaderboards OK " + GetLeaderboardName(CurrentDaily), "default");

			// The stored action runs whether or not the leaderboard was found. On failure,
			// steamDailyLeaderboard keeps its previous value.
			if(pCallback.m_bLeaderboardFound != 0) {
				steamDailyLeaderboard = pCallback.m_hSteamLeaderboard;
			}
			EventEx.Raise(getLeaderboardCallback);
		}
		
		#endregion

		#region ADD SCORE

		public override void AddDailyScore(LeaderboardEntry score, Action callback, Action failure)
		{
			CheckLeaderboard(() => {
				int p = 0;
				int sp = 0;
				// Steam scores are 32-bit. Points above Int32.MaxValue are uploaded as
				// Int32.MaxValue, with UberScore handed to GetEntryDetails. For example,
				// 3,000,000,000 points upload as 2,147,483,647; otherwise sp stays 0.
				if(score.points > Int32.MaxValue) {
					p = Int32.MaxValue;
					sp = score.UberScore;
				}
				else
					p = (int)score.points;
	
				int[] data = LeaderboardSteam.GetEntryDetails(score, sp);
				// KeepBest makes Steam keep the player's higher score, so a lower upload does not
				// replace a better one.
				SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(steamDailyLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, p, data, data.Length);
				leaderboardDailyScoreUploadedCallback.Set(hSteamAPICall);
				
				addScoreCallback = callback;
				addScoreFailure = failure;
			});
		}

		void OnLeaderboardDailyScoreUploaded (LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
		{
			// An I/O failure or an unsuccessful upload raises the stored failure action, and the
			// success callback is not called in that case.
			if(bIOFailure || pCallback.m_bSuccess == 0) {
				Logger.LogWarning("STEAM - [" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess + " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " + pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " + pCallback.m_nGlobalRankPrevious, "#ff5000ff");
				Logger.LogError("STEAM - Score not uploaded!", "red");
				EventEx.Raise(addScoreFailure);
				return;
			}
			else
				Logger.Log("STEAM - Daily score upload OK", "default");

			if(addScoreCallback != null)
				addScoreCallback();
		}
		#endregion


		#region GET MY SCORE

		public override void GetDailyScore(Action<LeaderboardEntry> callback) 
		{
			CheckLeaderboard(()=> {
				// Requests only the local user's entry.
				var users = new CSteamID[] { SteamUser.GetSteamID() };
				SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntriesForUsers(steamDailyLeaderboard, users, users.Length);
				leaderboardDailyScoreCallback.Set(hSteamAPICall);

				getDailyCallback = callback;
			});
		}

		void OnLeaderboardDailyScoreDownloaded (LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
		{
			UnityEngine.Debug.Log("STEAM - Daily best");
			LeaderboardEntrySteam score = null;
			// If the user has no entry on this daily's leaderboard, the callback receives null.
			if(pCallback.m_cEntryCount > 0) {
				score = LeaderboardSteam.CreateEntry(pCallback.m_hSteamLeaderboardEntries, 0);
			}
			EventEx.Raise(getDailyCallback, (LeaderboardEntry)score);
		}

		#endregion


		#region GET SCORES

		public override void Get(int from, int count, bool friendsOnly, Action<LeaderboardEntry[], bool, bool> callback)
		{
			CheckLeaderboard(()=> {
				// Steam ranks start at 1, so a zero-based start becomes one-based; the range ends
				// count ranks later.
				from++;
				// For from 0 and count 10, the request asks for ranks 1 to 10.
				SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(steamDailyLeaderboard, friendsOnly ? ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends : ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, from, from + count - 1);
				leaderboardDailyScoresDownloadedCallback.Set(hSteamAPICall);

				getScoresCallback = callback;
			});
		}

		void OnLeaderboardDailyScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
		{
			UnityEngine.Debug.Log("STEAM - Daily Leaderboard, downloaded " + pCallback.m_cEntryCount);
			int first = -1;
			int last = -1;
			var entries = new List<LeaderboardEntry>();
			for(var i = 0; i < pCallback.m_cEntryCount; ++i) {
				LeaderboardEntrySteam score = LeaderboardSteam.CreateEntry(pCallback.m_hSteamLeaderboardEntries, i);
				entries.Add(score);
				// first is the rank of entry 0, and last is the rank of the final entry when more
				// than one entry arrives.
				if(i == 0)
					first = score.rank;
				else if(i == pCallback.m_cEntryCount-1)
					last = score.rank;
			}

			if(getScoresCallback != null)  {
				// For example, ranks 11 to 20 on a board of 35 entries make both hasPrevious and
				// hasNext true. With no entries, first stays -1, so hasPrevious is false.
				bool hasPrevious = first > 1;
				bool hasNext = last < SteamUserStats.GetLeaderboardEntryCount(steamDailyLeaderboard);
				getScoresCallback(entries.ToArray(), hasPrevious, hasNext);
			}
		}
		#endregion
		
		#region UTILS
		void CheckLeaderboard(Action callback)
		{
			// When Steam is not initialized, the action is dropped without being called.
			if(!SteamManager.Initialized)
				return;
			if(currentName != GetLeaderboardName(CurrentDaily))
				GetCurrentLeaderboard(callback);
			else
				EventEx.Raise(callback);
		}
		
		#endregion

		public override bool IsDailyrunAvailable 
		{ 
			get {
				return true;
			}
		}

		/// <summary>
		/// Set only by Initialize.
		/// </summary>
		public override bool IsServiceAvailable { get; protected set; }
	}
}
