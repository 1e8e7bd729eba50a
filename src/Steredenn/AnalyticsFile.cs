/*
 * Records analytics events as semicolon-separated lines in a CSV file in the current directory.
 * Initialize creates a file stamped with the current local time and writes a ten-column header.
 * Each event override maps its arguments onto the fixed columns through Write, leaving unused
 * columns null. Shutdown flushes and closes the writer. If creation fails, the exception is logged
 * and stats stays null, so every later Write does nothing.
 */
using System;
using System.IO;

namespace Fenrirex.Steredenn
{
    public class AnalyticsFile : AnalyticsService
    {
        /// <summary>
        /// Null until OpenFile succeeds; Write and Shutdown both check it.
        /// </summary>
        private StreamWriter stats;
        private string filename;

        public AnalyticsFile()
	    {
	    }

        public override void Initialize()
        {
            OpenFile();
        }

        private void OpenFile()
        {
            // The name holds day, month, two-digit year, then hours, minutes and seconds. Two
            // Initialize calls in the same second give the same name, and File.Create overwrites
            // an existing file.
            filename = "steredenn - stats - " + DateTime.Now.ToString("ddMMyy-HHmmss") + ".csv";
            try
            {
                stats = new StreamWriter(File.Create(filename));
                Logger.Log("ANALYTICS - Creating file", "default");

                // Ten header fields, matching the ten values of Write, each followed by a
                // semicolon, so every line ends with ';'.
                string hdr = string.Format("Session Id;Event;Game Id;Game Mode;Param 0;Param 1;Param 2;Param 3;Param 4;Param 5;");

                stats.WriteLine(hdr);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        public override void Shutdown()
        {
            Logger.Log("ANALYTICS - Closing file.", "default");
            if (stats != null)
            {
                stats.Flush();
                stats.Close();
            }
        }

        /// <summary>
        /// string.Format renders null arguments as empty text, so unused parameters become empty
        /// columns. Other values use their ToString, so enums appear by name and numbers follow the
        /// current culture's format.
        /// </summary>
        private void Write(Guid sessionId, string eventName, object gameId, int gameMode, object p1, object p2, object p3, object p4, object p5, object p6)
        {
            if (stats != null)
            {
                string newLine = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};", 
                                                sessionId,
                                                eventName,
                                                gameId,
                                                gameMode,
                                                p1,
                                                p2,
                                                p3,
                                                p4,
                                                p5,
                                                p6);

                stats.WriteLine(newLine);
            }
        }
        
        public override void SessionStarted(Guid sessionId, string version)
        {
            // Session-level events have no game, so they pass null as gameId and -1 as the mode.
            Write(sessionId, "SessionStarted", null, -1, version, null, null, null, null, null);
        }
        
        public override void EnemySpawn(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark)
        {
            // The mode column gets the caller's gameMode here, while other events pass a fixed 0,
            // 1 or -1.
            Write(sessionId, "EnemySpawn", gameId, gameMode, ship, mark, null, null, null, null);
        }
        
        public override void EnemyKilled(Guid sessionId, Guid gameId, int gameMode, ShipEnum ship, int mark, WeaponEnum weapon)
        {
            Write(sessionId, "EnemyKilled", gameId, gameMode, ship, mark, weapon, null, null, null);
        }
        
        public override void ChallengeLaunched(Guid sessionId, Guid gameId, int challengeId)
        {
            // Challenge, arena, weapon and upgrade events always write 1 in the mode column.
            Write(sessionId, "ChallengeLaunched", gameId, 1, challengeId, null, null, null, null, null);
        }
        
        public override void ChallengeCompleted(Guid sessionId, Guid gameId, int challengeId, float time, bool success)
        {
            Write(sessionId, "ChallengeCompleted", gameId, 1, challengeId, time, success, null, null, null);
        }
        
        public override void GameLaunched(Guid sessionId, Guid gameId)
        {
            Write(sessionId, "GameLaunched", gameId, 0, null, null, null, null, null, null);
        }
        
        public override void GamePause(Guid sessionId, Guid gameId)
        {
            Write(sessionId, "GamePause", gameId, 0, null, null, null, null, null, null);
        }
        
        public override void GameResume(Guid sessionId, Guid gameId)
        {
            Write(sessionId, "GameResume", gameId, 0, null, null, null, null, null, null);
        }
        
        public override void GameReportProgress(Guid sessionId, Guid gameId, float timeElapsed, int run, int level, int wave)
        {
            // Columns are timeElapsed, run, level, wave.
            Write(sessionId, "GameReportProgress", gameId, 0, timeElapsed, run, level, wave, null, null);
        }
        
        public override void GameEnded(Guid sessionId, Guid gameId, float duration, int level, int run, bool isDaily)
        {
            // The run column comes before the level column, the reverse of the parameter order, so
            // both progress events share one column layout.
            Write(sessionId, "GameEnded", gameId, 0, duration, run, level, isDaily, null, null);
        }
        
        public override void GameProgress(Guid sessionId, float progressPercent)
        {
            Write(sessionId, "GameProgress", null, -1, progressPercent, null, null, null, null, null);
        }
        
        public override void WaveStarted(Guid sessionId, Guid gameId, string waveName)
        {
            Write(sessionId, "WaveStarted", gameId, -1, waveName, null, null, null, null, null);
        }
        
        public override void WaveEnded(Guid sessionId, Guid gameId, string waveName, float duration, long score, int missed, int damages, int combo)
        {
            // The only event that fills all six parameter columns.
            Write(sessionId, "WaveEnded", gameId, -1, waveName, duration, score, missed, damages, combo);
        }
       
        public override void NewScore(Guid sessionId, Guid gameId, LeaderboardEntry score)
        {
            // The entry is written through its ToString.
            Write(sessionId, "NewScore", gameId, -1, score, null, null, null, null, null);
        }

	    public override void ArenaCompleted(Guid sessionId, Guid gameId, int arenaid, float time, bool success, WeaponEnum wpn1, WeaponEnum wpn2)
	    {
		    Write(sessionId, "ArenaCompleted", gameId, 1, arenaid, time, success, wpn1, wpn2, null);
	    }

	    public override void ArenaLaunched(Guid sessionId, Guid gameId, int arenaId, WeaponEnum wpn1, WeaponEnum wpn2)
	    {
		    Write(sessionId, "ArenaLaunched", gameId, 1, arenaId, wpn1, wpn2, null, null, null);
	    }

        public override void WeaponPicked(Guid sessionId, Guid gameId, WeaponEnum weapon)
        {
	        Write(sessionId, "WeaponPicked", gameId, 1, weapon, null, null, null, null, null);
        }

        public override void PlayerDied(Guid sessionId, Guid gameId, int gameMode)
        {
	        Write(sessionId, "PlayerDied", gameId, gameMode, null, null, null, null, null, null);
        }

        public override void UpgradeAcquired(Guid sessionId, Guid gameId, UpgradeType upgrade)
        {
            Write(sessionId, "UpgradeAcquired", gameId, 1, upgrade, null, null, null, null, null);
        }
    }
}
