/*
 * Keeps all highscores in one list, saved through PlayerPrefsHelper under "Highscores" and cached
 * in cachedLines after the first load. Scores loads lazily, so calls work even if Initialize was
 * skipped. AddScore appends the entry, reorders the list and saves all of it. It then records the
 * entry separately under "LastScore", and LastRank looks that stored entry up in the list.
 * Leaderboard names are ignored, so every board shares the same list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn {
	public sealed class LeaderboardServiceLocal : LeaderboardService
	{
		static string saveKey = "Highscores";

		LeaderboardEntryList cachedLines = null;

		public LeaderboardServiceLocal()
		{
		}

		/// <summary>
		/// Loads only while the cache is empty. Unreadable data is logged and replaced: the new
		/// empty list is saved at once, overwriting what was stored.
		/// </summary>
		void LoadLocal()
		{
			Logger.Log("LOCAL HIGHSCORES - Loading local Highscores!", "default");
			if (cachedLines == null)
			{
				try {
					cachedLines = PlayerPrefsHelper.Load<LeaderboardEntryList> (saveKey);
				} catch(System.Exception e) {
					Logger.LogException (e);
					Logger.LogWarning ("LOCAL HIGHSCORES - Corrupted local data, erasing stuff", "#ff5000ff");
					cachedLines = null;
				}
				if (cachedLines == null) {
					cachedLines = new LeaderboardEntryList ();
					Logger.LogWarning ("LOCAL HIGHSCORES - New local highscore save!", "#ff5000ff");
					SaveLocal ();
				}
			}
		}

		void SaveLocal()
		{
			Logger.Log("LOCAL HIGHSCORES - Saving Highscores!", "default");
			if (cachedLines != null)
				PlayerPrefsHelper.Save(saveKey, cachedLines);
		}

		public override void Initialize()
		{
			LoadLocal();
		}

		public override void AddGameScore(LeaderboardEntry score, System.Action callback, System.Action failure)
		{
			AddScore(string.Empty, score, callback, failure);
		}

		public override void AddScore(string leaderboard, LeaderboardEntry score, System.Action callback, System.Action failure)
		{			
			Scores.Add (score);
			// Reorder runs before SaveLocal, so the saved list is stored in its new order.
			Scores.Reorder ();

			LastScore = score;

			SaveLocal ();

			// The callback runs synchronously, before AddScore returns.
			if (callback != null)
				callback.Invoke ();
		}

		public override void ShowLeaderboard(string leaderboard)
		{
		}

		public override void GetBestScoreForCurrentUser(System.Action<LeaderboardEntry> callback)
		{
			if(callback != null)
				callback.Invoke (Scores.FirstOrDefault ());
		}

		public override void Get(int from, int count, bool friendsOnly, System.Action<LeaderboardEntry[], bool, bool> callback)
		{
			var list = new List<LeaderboardEntry> ();
			int last = 0;
			// Skip and Take return fewer than count entries near the end of the list, and none
			// when from is past it.
			foreach (var c in  Scores.Skip (from).Take (count)) {
				list.Add (c);
				last = UnityEngine.Mathf.Max (last, c.rank);
			}

			// hasPrevious is true only when from minus count is not negative and entries exist
			// from that index. For example, from 20 and count 10 checks entries 10 to 19. hasNext
			// checks the entries right after this page.
			int cnt = from - count;
			bool hasPrevious = cnt >= 0 && Scores.Skip (cnt).Take (count).Count () > 0;
			bool hasNext = Scores.Skip (from + count).Take (count).Count () > 0;

			// The callback is deferred through a short timer, so it runs after Get returns.
			Loom.RunCoroutine (Timer.Start (.01f, () =>
			{
				if(callback != null)
					callback.Invoke(list.ToArray(), hasPrevious, hasNext);
			}));

		}

		public LeaderboardEntryList Scores {
			get {
				if (cachedLines == null) {
					LoadLocal ();
				}
				return cachedLines;
			}

			private set {
				cachedLines = value;
			}
		}

		public override LeaderboardEntry LastScore {
			get {
				try {
					// Read from PlayerPrefs on every access, not cached. Corrupt data yields a new
					// empty entry.
					return PlayerPrefsHelper.Load<LeaderboardEntry>("LastScore");
				} catch(System.Exception e) {
					Logger.LogException (e);
					Logger.LogWarning ("LOCAL HIGHSCORES - Corrupted local data, erasing LastScore", "#ff5000ff");
					return new LeaderboardEntry ();
				}
			}

			protected set {
				PlayerPrefsHelper.Save ("LastScore", value);
			}
		}

		public override int LastRank {
			get {
				var last = LastScore;
				// Because of that, Contains matches only if LeaderboardEntry compares by value;
				// the rank returned is one-based, as ranks are elsewhere.
				if (Scores.Contains (last)){
					// Index 0 gives rank 1; -1 means the last score is not in the list.
					return Scores.IndexOf (last) + 1;
				}
				else return -1;
			}
		}

		public override bool DetailAvailable { 
			get { return false; }
		}

		public override bool IsServiceAvailable { get { return true; } protected set {
			
			}
		}
	}
}
