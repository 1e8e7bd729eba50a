using System.Linq;
using UnityEngine;
using System.Collections;

namespace Fenrirex.Steredenn
{

    /// <summary>
    /// Drives the periodic Steam stats refresh and the debug counters. IsQuitting is static, so
    /// every instance shares it and it persists across scene loads.
    /// </summary>
    public class SteredennGameScript : MonoBehaviour
    {
        /// <summary>
        /// Quit means main menu, app going to close, lose, victory.
        /// </summary>
        public static bool IsQuitting = false;

        [Header("Performances")]
        public int targetFps = 60;

        [Header("Steam: Achievements & Stats")]
        public float achievementsRefreshRateInSeconds = 1f;
        /// <summary>
        /// Counts down in unscaled time, so pausing or slow motion (timeScale 0) does not hold back
        /// the achievements refresh.
        /// </summary>
        private float updateAchievementCooldown = 0f;

        [Header("Debug")]
        public bool displayDebugInfos = true;

        public UILabel fpsCounter;
        public UILabel bulletCounter;

        #region INFO COUNTERS
        private float fps;
        /// <summary>
        /// Static and shared. The counters wait in scaled time, so they stop updating while
        /// timeScale is 0.
        /// </summary>
        private static float refreshRateInSeconds = 0.5f;
        #endregion

        private void Start()
        {
            StartPerformanceCounters();

            updateAchievementCooldown = achievementsRefreshRateInSeconds;
        }

        private void Update()
        {
            updateAchievementCooldown -= Time.unscaledDeltaTime;
            if (updateAchievementCooldown <= 0f)
            {
                // The cooldown is reset to the full interval rather than having the interval added
                // back. A long frame therefore delays the next refresh instead of firing two in a
                // row.
                updateAchievementCooldown = achievementsRefreshRateInSeconds;
                // REFRESH STEAMWORKS SERVICE (AchievementService AND StatService)
                ((AchievementSteam)GameServices.AchievementService).UpdateStatsAndAchievements();
            }
        }

        private void OnApplicationQuit()
        {
            IsQuitting = true;
        }

        /// <summary>
        /// Init game debug performance fps and bullet counters
        /// </summary>
        private void StartPerformanceCounters()
        {
            fps = 0;

            if (displayDebugInfos)
            {
                if (fpsCounter != null)
                {
                    fpsCounter.gameObject.SetActive(true);
                    StartCoroutine(GetFramerate());
                }

                if (bulletCounter != null)
                {
                    bulletCounter.gameObject.SetActive(true);
                }
            }
            else
            {
                if (fpsCounter != null)
                {
                    fpsCounter.gameObject.SetActive(false);
                }

                if (bulletCounter != null)
                {
                    bulletCounter.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Performance counters update
        /// </summary>
        IEnumerator GetFramerate()
        {
            while (true)
            {
                // Uses only the last frame's delta, so the value is instantaneous rather than
                // averaged. For example, a delta of 0.0167 s shows as 060 FPS.
                fps = 1.0f / Time.deltaTime;

                if (fpsCounter != null)
                {
                    fpsCounter.text = fps.ToString("000") + " FPS";
                }

                if (bulletCounter != null)
                {
                    int bulletCount = 0;
                    // Counts one hit per collider on the "Bullets" layer, using a radius 8 circle
                    // cast from the origin along (1,1) for a distance of 8. Bullets outside that
                    // swept area are not counted.
                    RaycastHit2D[] all = Physics2D.CircleCastAll(Vector2.zero, 8, Vector2.one, 8f, (1 << LayerMask.NameToLayer("Bullets")));
                    bulletCount = all.Length;
                    bulletCounter.text = bulletCount.ToString("000") + " Bullets";
                }

                yield return new WaitForSeconds(refreshRateInSeconds);
            }
        }

        /// <summary>
        /// Calculate full game progress on steam:
        /// Level progress: Game will borthe a maximum 40% of the global game progress
        /// Challenges progress: Challenges will borthe a maximum 20% of the global game progress
        /// Arenas progress: Arenas will borthe a maximum 20% of the global game progress
        /// Weapons progress: Weapons will borthe a maximum 20% of the global game progress
        /// </summary>
        public static float GetAndReportGameProgress()
        {
            // Until the save is ready, this reports nothing to analytics and returns 0.
            if (GameSaveHandler.IsReady == false || GameSaveHandler.Save == null)
                return 0f;

            float progress = 0f;

            // Divided by 6, so bestLevel 6 gives the full 40%. For example, bestLevel 3 gives 0.4
            // * 0.5 = 0.2. Nothing clamps higher levels.
            int bestLevel = GameSaveHandler.Save.game.bestLevel;
            // Best level ever reached 40% progress
            float gameProgress = 0.4f * (bestLevel / 6f);

            int challengesCompletedCount = GameSaveHandler.Save.challenges.Where(c => c.completed).Count();
            // The counts are cast to float so that partial completion is not truncated to 0. For
            // example, 5 of 20 challenges gives 0.2 * 0.25 = 0.05.
            int challengesCount = ChallengeBanks.GetChallengesCount();
            // Completed challenges count 20% progress
            float challengesProgress = 0.2f * ((float)challengesCompletedCount / (float)challengesCount);

            // An arena counts once, whichever weapon mode completed it.
            int arenasCompletedCount = GameSaveHandler.Save.arenas.Where(c => c.completedOneWeapon || c.completedTwoWeapons).Count();
            int arenasCount = ChallengeBanks.GetArenas().Count;
            // Completed arenas count 20% progress
            float arenasProgress = 0.2f * ((float)arenasCompletedCount / (float)arenasCount);

            int weaponsGotCount = 0;
            int weaponsCount = WeaponBank.GetDroppableWeapons().Count;
            // Got Weapon count 20% progress
            float weaponsProgress = 0.2f * ((float)weaponsGotCount / (float)weaponsCount);

            // The weights sum to 1.0, so the result stays within 0..1 while each count is within
            // its total.
            progress = gameProgress + challengesProgress + arenasProgress + weaponsProgress;


            // Every call sends an analytics event, not only the first one.
            GameServices.AnalyticsService.GameProgress(GameServices.SessionId, progress);
            return progress;
        }
    }
}
