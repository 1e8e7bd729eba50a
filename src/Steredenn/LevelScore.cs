/*
 * Holds the results of one wave. ScoreScript.CommitScore reads waveType, damages, hits and
 * enemiesMissed from it to decide the combo bonuses.
 */
namespace Fenrirex.Steredenn
{
    public class LevelScore
    {
        public float eventMultiplier;
        public float waveElapsedTime;
        public int enemiesToKill;
        public int enemiesMissed;
        /// <summary>
        /// 0 earns the no-damage combo bonus, and also the dodge bonus on labyrinth waves.
        /// </summary>
        public int damages;
        /// <summary>
        /// Exactly 1, together with the AllowOneMiss upgrade, still counts as a clean labyrinth.
        /// </summary>
        public int hits;
        public bool noDamageBonus;
        public bool noSurvivorBonus;
        public bool bossKilled;
        /// <summary>
        /// Cosmetic and RandomEvent values make CommitScore skip every combo bonus.
        /// </summary>
        public WaveType waveType;
    }
}
