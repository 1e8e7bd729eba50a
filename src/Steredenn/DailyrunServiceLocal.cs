/*
 * Keeps the daily run score on this machine through PlayerPrefsHelper, with one entry per daily
 * under a key built from CurrentDaily, so each new daily starts with no stored score. Each
 * operation does its work at once and then delivers its result through a half-second real-time
 * timer run by Loom. Callers therefore receive callbacks asynchronously. The stored entry is
 * reported with rank 1.
 */
using System;

namespace Fenrirex.Steredenn {
	public class DailyrunServiceLocal : DailyrunService
	{

		static string saveKey = "Dailyrun {0}";

		string GetKey()
		{
			return string.Format(saveKey, CurrentDaily.ToString("ddMMyyyy"));
		}

		public DailyrunServiceLocal() {
			
		}

		public override void Initialize()
		{
		}

	   public override void AddDailyScore(LeaderboardEntry score, Action callback, Action failure)
		{
			PlayerPrefsHelper.Save(GetKey(), score);

			Loom.RunCoroutine(Timer.StartRealtime(0.5f, ()=> { EventEx.Raise(callback); }));
		}

		public override void GetDailyScore(Action<LeaderboardEntry> callback) 
		{
			LeaderboardEntry score = null;
			try {
				score = PlayerPrefsHelper.Load<LeaderboardEntry>(GetKey());
				if (score != null)
					score.rank = 1;
			}
			catch(Exception e) {
				Logger.LogException(e);
			}

			Loom.RunCoroutine(Timer.StartRealtime(0.5f, () => {
				EventEx.Raise(callback, score);
			}));
		}

		/// <summary>
		/// from, count and friendsOnly are ignored. The page holds the stored entry or nothing, and
		/// both paging flags are passed as false.
		/// </summary>
		public override void Get(int from, int count, bool friendsOnly, Action<LeaderboardEntry[], bool, bool> callback) 
		{
			LeaderboardEntry score = null;
			try {
				score = PlayerPrefsHelper.Load<LeaderboardEntry>(GetKey());
			}
			catch(Exception e) {
				Logger.LogException(e);
			}

			LeaderboardEntry[] scores = new LeaderboardEntry[0];

			if(score != null) {
				score.rank = 1;
				scores = new LeaderboardEntry[] {score};
			}

			Loom.RunCoroutine(Timer.StartRealtime(0.5f, () => {
				EventEx.Raise(callback, scores, false, false);
			}));
		}


		public override bool IsDailyrunAvailable 
		{ 
			get {
				return true;
			}
		}

		public override bool IsServiceAvailable { 
			get {
				return true;
			}

			protected set {
				
			}

		}
	}
}
