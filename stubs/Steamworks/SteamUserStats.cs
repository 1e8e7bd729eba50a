// Stand-in for Steamworks.NET: SteamUserStats, the user's stats and achievements and the leaderboards kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        class Entry
        {
            public ulong user;
            public int score;
            public int[] details;
            public long order;
        }

        class Board
        {
            public string name;
            public ELeaderboardSortMethod sort;
            public readonly List<Entry> entries = new List<Entry>();

            /// <summary>Best first; equal scores keep the order in which they were reached.</summary>
            public List<Entry> Ranked()
            {
                var ordered = sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending
                    ? entries.OrderBy(e => e.score)
                    : entries.OrderByDescending(e => e.score);
                return ordered.ThenBy(e => e.order).ToList();
            }
        }

        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        static readonly HashSet<string> achieved = new HashSet<string>();
        static readonly List<string> achievedSinceStore = new List<string>();
        static readonly List<Board> boards = new List<Board>();
        static readonly List<(LeaderboardEntry_t entry, int[] details)[]> downloads = new List<(LeaderboardEntry_t entry, int[] details)[]>();
        static long uploads;

        internal static void Reset()
        {
            stats.Clear();
            achieved.Clear();
            achievedSinceStore.Clear();
            boards.Clear();
            downloads.Clear();
        }

        static ulong GameID
        {
            get { return (ulong) new CGameID(SteamUtils.GetAppID()); }
        }

        #region Stats and achievements

        /// <summary>Answered by a UserStatsReceived_t broadcast.</summary>
        public static bool RequestCurrentStats()
        {
            SteamAPI.Broadcast(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>Every stat exists and starts at 0.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            // Always returns true; an unknown name reads as 0. Steam returns false for a stat that
            // is not in the schema.
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            // Accepts any name and returns true. Steam returns false for a name that is not a stat
            // in the schema.
            stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            // Always returns true; an unknown name reads as not achieved. Steam returns false for
            // a name that is not in the schema.
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (achieved.Add(pchName))
            {
                achievedSinceStore.Add(pchName);
            }
            return true;
        }

        /// <summary>There is no achievement schema: the display name is the API name and other attributes are empty.</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return pchKey == "name" ? pchName : string.Empty;
        }

        /// <summary>Answered by UserStatsStored_t, then UserAchievementStored_t for each achievement set since the last store.</summary>
        public static bool StoreStats()
        {
            SteamAPI.Broadcast(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            foreach (var name in achievedSinceStore)
            {
                SteamAPI.Broadcast(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            }
            achievedSinceStore.Clear();
            return true;
        }

        #endregion

        #region Leaderboards

        static Board BoardOf(SteamLeaderboard_t handle)
        {
            var index = (int) handle.m_SteamLeaderboard - 1;
            return index >= 0 && index < boards.Count ? boards[index] : null;
        }

        /// <summary>
        /// The display type is ignored and the board is always found. A board that already exists
        /// keeps its first sort method, whatever this call asks for.
        /// </summary>
        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            var index = boards.FindIndex(b => b.name == pchLeaderboardName);
            if (index < 0)
            {
                boards.Add(new Board { name = pchLeaderboardName, sort = eLeaderboardSortMethod });
                index = boards.Count - 1;
            }
            return SteamAPI.Answer(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t((ulong) index + 1),
                m_bLeaderboardFound = 1,
            });
        }

        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
        {
            var board = BoardOf(hSteamLeaderboard);
            return board == null ? 0 : board.entries.Count;
        }

        /// <summary>KeepBest replaces the user's entry (score and details) only with a better score; ranks are 1-based, 0 = none.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            var board = BoardOf(hSteamLeaderboard);
            if (board != null)
            {
                var user = SteamUser.GetSteamID().m_SteamID;
                SteamFriends.names[user] = SteamFriends.GetPersonaName();
                var entry = board.entries.Find(e => e.user == user);
                result.m_nGlobalRankPrevious = board.Ranked().IndexOf(entry) + 1;
                var better = entry == null
                    || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate
                    || (board.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? nScore < entry.score : nScore > entry.score);
                if (better)
                {
                    if (entry == null)
                    {
                        entry = new Entry { user = user };
                        board.entries.Add(entry);
                    }
                    result.m_bScoreChanged = (byte) (entry.score != nScore || result.m_nGlobalRankPrevious == 0 ? 1 : 0);
                    entry.score = nScore;
                    entry.details = (pScoreDetails ?? new int[0]).Take(cScoreDetailsCount).ToArray();
                    entry.order = ++uploads;
                }
                result.m_nGlobalRankNew = board.Ranked().IndexOf(entry) + 1;
                result.m_bSuccess = 1;
            }
            return SteamAPI.Answer(result);
        }

        /// <summary>Global: ranks nRangeStart..nRangeEnd (1-based, inclusive). Friends: the user has no friends here, so only the user's own entry.</summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
            {
                return Download(hSteamLeaderboard, (e, rank) => e.user == SteamUser.GetSteamID().m_SteamID);
            }
            // Any request other than Friends is read as a global range of absolute ranks. Steam
            // treats the around-user request as offsets from the user's own rank.
            return Download(hSteamLeaderboard, (e, rank) => rank >= nRangeStart && rank <= nRangeEnd);
        }

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
        {
            var users = prgUsers.Take(cUsers).Select(u => u.m_SteamID).ToList();
            return Download(hSteamLeaderboard, (e, rank) => users.Contains(e.user));
        }

        static SteamAPICall_t Download(SteamLeaderboard_t hSteamLeaderboard, Func<Entry, int, bool> wanted)
        {
            var board = BoardOf(hSteamLeaderboard);
            var ranked = board == null ? new List<Entry>() : board.Ranked();
            var picked = Enumerable.Range(1, ranked.Count).Where(rank => wanted(ranked[rank - 1], rank)).ToList();
            downloads.Add(picked.Select(rank => (new LeaderboardEntry_t
            {
                m_steamIDUser = new CSteamID(ranked[rank - 1].user),
                m_nGlobalRank = rank,
                m_nScore = ranked[rank - 1].score,
            }, ranked[rank - 1].details)).ToArray());
            return SteamAPI.Answer(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong) downloads.Count),
                m_cEntryCount = picked.Count,
            });
        }

        /// <summary>Copies at most cDetailsMax of the entry's details into pDetails.</summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default(LeaderboardEntry_t);
            var set = (int) hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1;
            if (set < 0 || set >= downloads.Count || index < 0 || index >= downloads[set].Length)
            {
                return false;
            }
            pLeaderboardEntry = downloads[set][index].entry;
            var details = downloads[set][index].details;
            if (pDetails != null)
            {
                Array.Copy(details, pDetails, Math.Min(details.Length, Math.Min(cDetailsMax, pDetails.Length)));
            }
            return true;
        }

        #endregion
    }
}
