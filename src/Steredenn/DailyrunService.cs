/*
 * Defines the daily run: which day is current, the seed and leaderboard name derived from that
 * day, and the abstract score operations that a back end implements. The day rolls over at
 * dailyHour UTC, read through the replaceable UtcNow clock. So CurrentDaily always falls on that
 * hour of some day, and NextDailyRun is exactly one day later. Back ends key their data by
 * CurrentDaily or by GetLeaderboardName(CurrentDaily), so both change together at the rollover.
 */
using System;
using System.Collections.Generic;

namespace Fenrirex.Steredenn {
	public abstract class DailyrunService : IScoreProvider
	{
		// hour of daily run
		// the day changes at this hour UTC
		// default value is 2AM
		static int dailyHour = 2;
		
		/// <summary>
		/// Formats the date as year, month and day digits with the invariant culture and parses
		/// them as an int. Each calendar day therefore maps to one eight-digit seed, and the time
		/// of day has no effect. If formatting or parsing throws, the error is logged and 42 is
		/// returned.
		/// </summary>
		public static int GetSeedFromDate(DateTime date)
		{
			// default value
			int seed = 42;
			try {
				var day = date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
				seed = int.Parse(day);
			}
			catch(Exception e) {
				Logger.LogError("Daily run seed error!", "red");
				Logger.LogException(e);
			}
			return seed;
		}

		public static string GetLeaderboardName(DateTime date)
		{
			string name = "Daily Run - " + date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            int seed = -1;
            Int32 run = 1;
            WeaponEnum weapon1 = WeaponEnum.SMG;
	        WeaponEnum weapon2 = WeaponEnum.None;
            bool isCargoAllowed = true;
            bool isDoubleCargo = false;
		    List<UpgradeType> upgradeList = null;
		
            LevelGeneratorParameters.GetDailyParameters(date, out seed, out run, out weapon1, out weapon2, out isCargoAllowed, out isDoubleCargo, out upgradeList);
		
            // The out values come from GetDailyParameters for this date. A " -" separator is
            // added, followed by each setting that differs from the plain daily. With SMG, no
            // second weapon, cargos allowed, no upgrade list and run 1, the name is just the
            // prefix and the date.
            if (weapon1 != WeaponEnum.SMG || weapon2 != WeaponEnum.None || !isCargoAllowed || isDoubleCargo || upgradeList != null || run > 1)
                name += " -";
            if (weapon1 != WeaponEnum.SMG)
                name += " " + WeaponBank.GetWeapon(weapon1).displayName;
            if (weapon2 != WeaponEnum.Empty && weapon2 != WeaponEnum.None)
                name += " & " + WeaponBank.GetWeapon(weapon2).displayName;

            if (!isCargoAllowed)
                name += " without Cargos";
            else if (isDoubleCargo)
                name += " with Double cargos";

            if (upgradeList != null && upgradeList.Count > 0)
                name += " with " + upgradeList.Count + " upgrades";
            
            // Run 3 reads as "in loop 2"; run 1 adds nothing.
            if (run > 1)
                name += " in loop " + (run - 1);

			return name;
		}

		/// <summary>
		/// The UTC clock the dailies follow (DateTime.UtcNow).
		/// </summary>
		public static Func<DateTime> UtcNow = () => DateTime.UtcNow;

		public DateTime CurrentDaily {
			get {
				var now = UtcNow();
				// Today's date at dailyHour UTC; before that hour, the previous day's daily is
				// still the current one.
				var date = new DateTime(now.Year, now.Month, now.Day, dailyHour, 0, 0, DateTimeKind.Utc); 
				if (now < date)
					date = date.AddDays(-1);
				return date;
			}
		}

		public DateTime NextDailyRun {
			get {
				// Always 24 hours after CurrentDaily, so it falls at the same dailyHour on the
				// following day.
				return CurrentDaily.AddDays(1);
			}
		}

		public abstract void Initialize();
		
		public abstract void AddDailyScore(LeaderboardEntry score, Action callback, Action failure);

		public abstract void GetDailyScore(Action<LeaderboardEntry> callback);
	
		public abstract void Get(int from, int count, bool friendsOnly, Action<LeaderboardEntry[], bool, bool> callback);

		public abstract bool IsDailyrunAvailable { get; }

		public abstract bool IsServiceAvailable { get; protected set; }

	}
}
