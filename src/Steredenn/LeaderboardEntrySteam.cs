/*
 * Wraps a downloaded Steam row and maps its global rank, user id and 32-bit score onto the shared
 * entry fields. The raw Steam struct is kept alongside.
 */
namespace Fenrirex.Steredenn
{
	using Steamworks;
	using System;
	using UnityEngine;

	[Serializable]
	public class LeaderboardEntrySteam : LeaderboardEntry
	{
		/// <summary>
		/// Holds the raw Steam row exactly as downloaded, so its score field never includes the
		/// extra points that AddUberscore adds.
		/// </summary>
		public LeaderboardEntry_t entry;

		public LeaderboardEntrySteam(LeaderboardEntry_t steamEntry, string name, int run, int level, WeaponEnum wpn1, WeaponEnum wpn2, UpgradeType[] upgrades, int seed)
			: base(steamEntry.m_nGlobalRank, steamEntry.m_steamIDUser.ToString(), name, steamEntry.m_nScore, level, run, wpn1, wpn2, upgrades, seed)
		{
			this.entry = steamEntry;
		}

		/// <summary>
		/// Puts back the points above Int32.MaxValue that the upload kept in the details.
		/// </summary>
		public void AddUberscore(int uberScore)
		{
			// An uberScore of 1 adds 4,294,967,296 points, the reverse of UberScore.
			points += (long) uberScore << 32;
		}
	}
}
