/*
 * Drives an endless game made of runs of levels. Awake takes the seed, run, level and options from
 * a LevelGeneratorParameters, or otherwise picks a random seed at run 1, level 1, and reseeds
 * GameRandom. Start hooks player damage and launches PlayRun, which loops forever: each level
 * plays random bank waves, cargos and the level's boss through PlayWave, which commits one
 * LevelScore per wave, then offers upgrades and waits for the background change. Update counts
 * level time and keeps the player's weapons; once the players are dead it calls GameOver, which
 * stops every coroutine, then records and sends the score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Runs a game: levels, runs, waves and events, from the LevelGeneratorParameters.
    /// </summary>
    public class LevelGenerator : MonoBehaviour
    {
        /// <summary>
        /// Distance between two offered upgrades, stacked at the right of the screen.
        /// </summary>
        private const float UPGRADES_SPACING = 2.5f;
        /// <summary>
        /// Horizontal offset of the offered upgrades from the camera.
        /// </summary>
        private const float UPGRADES_X = 3f;

        /// <summary>
        /// A cargo comes in from past the right edge, where it takes no damage yet.
        /// </summary>
        private const float CARGO_X = 10f;

        /// <summary>
        /// Overwritten by LevelGeneratorParameters when one is found; it decides whether GameOver
        /// sends the score to the daily board.
        /// </summary>
        public bool isDailyRun;

        [Header("Levels")]
        /// <summary>
        /// Each level's boss wave, in order; the last one closes the loop.
        /// </summary>
        public Wave[] bossWaves;

        /// <summary>
        /// Bank waves played in each level before its cargos and its boss.
        /// </summary>
        public int wavesPerLevel = 5;

        /// <summary>
        /// Cargos in each level, before the CargoBonus upgrades.
        /// </summary>
        public int cargosPerLevel = 1;

        [Header("Upgrades")]
        public UpgradePickableScript upgradePrefab;
        /// <summary>
        /// An upper bound: fewer upgrades are offered when fewer types remain below their maximum
        /// count.
        /// </summary>
        public int upgradesCount = 3;

        [Header("Game over")]
        public GameOverPanel gameOverPanel;

        /// <summary>
        /// Points to the most recent LevelGenerator to run Awake.
        /// </summary>
        public static LevelGenerator Instance { get; private set; }

        /// <summary>
        /// Current level, 1 being the intro level.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Current run, starting at 1; the loop is Run - 1.
        /// </summary>
        public int Run { get; private set; }

        public Progression Progression { get; private set; }

        public LeaderboardEntry LastScore { get; private set; }

        /// <summary>
        /// Kept for the leaderboard entry built in GameOver.
        /// </summary>
        private int seed;
        private bool saveScore = true;
        private bool allowCargos = true;
        private bool doubleCargosOnly;
        /// <summary>
        /// Upgrade types the player owns from the start; null when there are none.
        /// </summary>
        private UpgradeType[] forcedUpgrades;

        private ScoreScript score;
        private BackgroundLoaderScript backgroundLoader;
        private PlayerScript player;
        /// <summary>
        /// Last weapons seen while the ship lived; they stay None until Update has run with a
        /// living player.
        /// </summary>
        private WeaponEnum weapon1 = WeaponEnum.None;
        private WeaponEnum weapon2 = WeaponEnum.None;

        private float levelTime;
        /// <summary>
        /// Damage and hit counts for the current wave, reset by PlayWave and raised by OnPlayerHit.
        /// </summary>
        private int waveDamages;
        private int waveHits;
        private bool gameOver;

        void Awake()
        {
            Instance = this;

            var parameters = FindObjectOfType<LevelGeneratorParameters>();
            if (parameters != null)
            {
                seed = parameters.seed;
                Run = parameters.run;
                Level = parameters.level;
                isDailyRun = parameters.isDaily;
                saveScore = parameters.saveScore;
                allowCargos = parameters.allowCargos;
                doubleCargosOnly = parameters.doubleCargosOnly;
                forcedUpgrades = parameters.upgrades;
            }
            else
            {
                // Random.Range with int bounds excludes the maximum, so the seed runs from 0 to
                // int.MaxValue - 1.
                seed = UnityEngine.Random.Range(0, int.MaxValue);
                Run = 1;
                Level = 1;
            }
            // The seed replays the run's backdrops, events and waves.
            GameRandom.Reseed(seed);
            Progression = new Progression();
            Logger.Log("LEVEL - Seed " + seed + ", run " + Run + ", level " + Level, "default");

            GameServices.GenerateGameid();
            GameServices.AnalyticsService.GameLaunched(GameServices.SessionId, GameServices.GameId);

            score = FindObjectOfType<ScoreScript>();
            backgroundLoader = FindObjectOfType<BackgroundLoaderScript>();
            if (backgroundLoader != null)
            {
                // Each loaded backdrop sets the score's background multiplier through
                // OnBackgroundLoaded.
                backgroundLoader.OnBackgroundLoaded += OnBackgroundLoaded;
            }
        }

        void Start()
        {
            player = PlayerManagerScript.Player1;
            if (player != null)
            {
                player.Health.OnDamage += OnPlayerHit;
            }
            StartCoroutine(PlayRun());
        }

        void Update()
        {
            if (gameOver)
            {
                return;
            }

            levelTime += Time.deltaTime;
            // Death is checked before the weapons are read from Player1 below.
            if (PlayerManagerScript.PlayersAreDead)
            {
                GameOver();
                return;
            }

            // Kept while the ship lives, for the score of the run.
            player = PlayerManagerScript.Player1;
            weapon1 = player.Weapon1 != null ? player.Weapon1.weapon : WeaponEnum.None;
            weapon2 = player.Weapon2 != null ? player.Weapon2.weapon : WeaponEnum.None;
        }

        #region Levels

        private IEnumerator PlayRun()
        {
            // The ship has its weapons after its first frame.
            yield return null;
            // Forced upgrades are applied after that first frame has passed.
            RecordForcedUpgrades();

            bool first = true;
            while (true)
            {
                // The intro plays for the first level of the session, whatever its number, and
                // again each time a new run restarts at level 1.
                if (first || Level == 1)
                {
                    GameUI.instance.ShowGameUI();
                    GameUI.instance.StartIntro();
                }
                first = false;

                // Reset for each level, so the time saved below is this level's own.
                levelTime = 0f;
                yield return PlayLevel();
                yield return OfferUpgrades();

                // Read before the background change, because Update keeps adding to levelTime
                // while the change runs.
                float time = levelTime;
                // For example, with 4 boss waves, finishing level 4 ends the loop, so Run goes up
                // and Level goes back to 1; finishing level 3 moves to level 4.
                bool loopEnded = Level >= bossWaves.Length;
                if (loopEnded)
                {
                    GameUI.instance.ShowVictory();
                    Run++;
                    Level = 1;
                }
                else
                {
                    Level++;
                }
                Logger.Log("LEVEL - Next: run " + Run + ", level " + Level, "default");

                // The level reached is saved with the time the level took.
                if (GameSaveHandler.IsReady)
                {
                    // Saves the level about to be played, together with the time the finished
                    // level took.
                    GameSaveHandler.Save.SetGameResult(Run, Level, time);
                    GameSaveHandler.SaveGame();
                }

                bool changing = true;
                // The second flag is true when the next level is the last of the loop, for example
                // level 4 of 4.
                backgroundLoader.ChangeLevel(loopEnded, !loopEnded && Level == bossWaves.Length, null, () =>
                {
                    if (loopEnded)
                    {
                        // Hidden WAIT_DURATION (real time) after the change, so the victory text is typed in full first.
                        StartCoroutine(Timer.StartRealtime(VictoryWidget.WAIT_DURATION, GameUI.instance.HideVictory));
                    }
                    changing = false;
                });
                // The next level starts only after the loader's callback has run.
                while (changing)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Bank waves picked with GameRandom, the cargos, then the level's boss wave.
        /// </summary>
        private IEnumerator PlayLevel()
        {
            var waves = new List<Wave>();
            // Boss waves are left out of the bank; the level's boss comes from bossWaves instead.
            List<Wave> bank = WaveBank.GetWaves().Where(w => w.waveType != WaveType.Boss).ToList();
            for (int i = 0; i < wavesPerLevel && bank.Count > 0; i++)
            {
                // Waves are drawn with replacement, so one wave can appear twice in a level; an
                // empty bank gives no bank waves.
                waves.Add(bank[GameRandom.Range(0, bank.Count)]);
            }

            if (allowCargos)
            {
                // For example, 1 cargo per level plus a cumulated CargoBonus of 2 gives 3 cargo
                // waves; the bonus is truncated to an int.
                int cargos = cargosPerLevel + (int)UpgradesListScript.GetCumulatedValue(UpgradeType.CargoBonus);
                GameObject cargo = EnemiesPrefabsBank.GetPrefabs(doubleCargosOnly ? ShipEnum.CargoDouble : ShipEnum.Cargo);
                // When the bank has no prefab for that cargo ship, no cargo wave is added.
                for (int i = 0; i < cargos && cargo != null; i++)
                {
                    waves.Add(new Wave
                    {
                        name = cargo.name,
                        elements = new[] { new WaveElement { prefab = cargo, position = new Vector3(CARGO_X, 0f) } }
                    });
                }
            }

            foreach (Wave wave in waves)
            {
                yield return PlayWave(wave);
            }

            foreach (var cosmetic in FindObjectsOfType<CosmeticEventScript>())
            {
                cosmetic.StopEventForBoss();
            }
            // Level is clamped to the number of boss waves, so level 6 with 4 boss waves plays
            // bossWaves[3].
            yield return PlayWave(bossWaves[Mathf.Min(Level, bossWaves.Length) - 1]);
        }

        private IEnumerator PlayWave(Wave wave)
        {
            // Every wave type other than Boss and Labyrinth is scored as KillAll.
            score.SetWaveType(wave.waveType == WaveType.Boss ? ScoreWaveType.Boss : wave.waveType == WaveType.Labyrinth ? ScoreWaveType.Labyrinth : ScoreWaveType.KillAll);
            bool isEvent = wave.waveType == WaveType.RandomEvent;
            if (isEvent)
            {
                score.SetEventMultiplier(wave.eventMultiplier, I18n.GetString(wave.eventMultiplierNameKey));
            }

            waveDamages = 0;
            waveHits = 0;
            // Wave time is measured on levelTime, which Update advances, so a wave's elapsed time
            // is levelTime at its end minus this start.
            float start = levelTime;
            WaveScript current = WaveScript.Play(wave);
            while (!current.IsEnded)
            {
                yield return null;
            }

            if (isEvent)
            {
                // The live multiplier is reset to 1 before the commit so later waves are not
                // multiplied; the commit still records the event's own multiplier.
                score.SetEventMultiplier(1f, string.Empty);
            }
            score.CommitScore(new LevelScore
            {
                eventMultiplier = isEvent ? wave.eventMultiplier : 1f,
                waveElapsedTime = levelTime - start,
                enemiesToKill = current.EnemiesToKill,
                enemiesMissed = current.EnemiesMissed,
                damages = waveDamages,
                hits = waveHits,
                noDamageBonus = waveDamages == 0,
                noSurvivorBonus = current.EnemiesMissed == 0,
                bossKilled = wave.waveType == WaveType.Boss,
                waveType = wave.waveType
            });
        }

        /// <summary>
        /// Offers upgrades the run can still take; returns once the picked one's animation ended.
        /// </summary>
        private IEnumerator OfferUpgrades()
        {
            if (upgradePrefab == null)
            {
                yield break;
            }

            // Without an upgrade list, every type counts as unowned.
            List<Upgrade> owned = UpgradesListScript.instance != null ? UpgradesListScript.instance.upgrades : new List<Upgrade>();
            // A type stays available while fewer copies are owned than Upgrade.GetMaxCount allows.
            List<UpgradeType> types = Enum.GetValues(typeof(UpgradeType)).Cast<UpgradeType>()
                .Where(t => owned.Count(u => u.type == t) < Upgrade.GetMaxCount(t)).ToList();

            var offered = new List<UpgradePickableScript>();
            bool ended = false;
            Vector3 camera = Camera.main.transform.position;
            // For example, upgradesCount 3 with only 2 types left offers 2.
            int count = Mathf.Min(upgradesCount, types.Count);
            for (int i = 0; i < count; i++)
            {
                UpgradeType type = types[GameRandom.Range(0, types.Count)];
                // Removing the drawn type stops one offer from showing the same type twice.
                types.Remove(type);

                UpgradePickableScript pickable = Instantiate(upgradePrefab);
                // Centres the column on the camera: with count 3 the vertical offsets are 1, 0 and
                // -1 times UPGRADES_SPACING, that is 2.5, 0 and -2.5.
                pickable.transform.position = new Vector3(camera.x + UPGRADES_X, camera.y + ((count - 1) / 2f - i) * UPGRADES_SPACING, 0f);
                pickable.upgrade = new Upgrade(type, Upgrade.GetDefaultValue(type), Upgrade.GetDefaultSecondValue(type));
                pickable.Pickable = true;
                pickable.Open();
                // The handler reads offered when the pick happens, so it sees every pickable added
                // in this loop.
                pickable.OnPick += () =>
                {
                    foreach (var other in offered)
                    {
                        if (other != pickable)
                        {
                            other.CloseAndDestroy(1f);
                        }
                    }
                };
                // The lambda captures ended, so the pickable's event turns it true while this
                // coroutine waits.
                pickable.OnPickAnimationEnded += () => ended = true;
                offered.Add(pickable);
            }

            // With nothing offered this returns at once; otherwise it waits until the picked
            // upgrade's animation ends.
            while (offered.Count > 0 && !ended)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The daily run's upgrades are owned from the start, as a pick records them.
        /// </summary>
        private void RecordForcedUpgrades()
        {
            if (forcedUpgrades == null || UpgradesListScript.instance == null)
            {
                return;
            }
            foreach (UpgradeType type in forcedUpgrades)
            {
                // Each forced type gets its default values; a type listed twice is added and
                // applied twice.
                var upgrade = new Upgrade(type, Upgrade.GetDefaultValue(type), Upgrade.GetDefaultSecondValue(type));
                UpgradesListScript.instance.upgrades.Add(upgrade);
                upgrade.ApplyUpgrade();
            }
        }

        /// <summary>
        /// Called by an event when it is over.
        /// </summary>
        public void EventIsEnded(EventScript eventScript)
        {
            // Searches the event's parents for the WaveScript it belongs to; an event outside any
            // wave is ignored.
            WaveScript wave = eventScript.GetComponentInParent<WaveScript>();
            if (wave != null)
            {
                wave.EventIsEnded(eventScript);
            }
        }

        #endregion

        #region Score

        private void OnBackgroundLoaded(BackgroundScript background)
        {
            if (background != null && score != null)
            {
                score.SetBackgroundMultiplier(background.backgroundScoreMultipler, I18n.GetString(background.backgroundMultiplerNameKey));
            }
        }

        private void OnPlayerHit(float damage, GameObject source)
        {
            // Damage is rounded up, so a hit of 0.2 counts as 1; any hit therefore rules out the
            // no-damage bonus.
            waveDamages += Mathf.CeilToInt(damage);
            waveHits++;
            // The whole current combo is passed to LoseCombo on every hit.
            score.LoseCombo(score.Combo);
        }

        /// <summary>
        /// Waves stop; the score is kept, saved and sent, then the game over panel shows.
        /// </summary>
        private void GameOver()
        {
            gameOver = true;
            // Stops PlayRun and the wave it is waiting on, so no further level, upgrade offer or
            // level save follows.
            StopAllCoroutines();
            Logger.Log("LEVEL - Game over at run " + Run + ", level " + Level, "default");

            var user = GameServices.UserService != null ? GameServices.UserService.User : null;
            UpgradeType[] upgrades = UpgradesListScript.instance != null ? UpgradesListScript.instance.upgrades.Select(u => u.type).ToArray() : null;
            // The entry's score is Total plus TotalWave; without a user it carries the id "-1" and
            // an empty name.
            LastScore = new LeaderboardEntry(-1, user != null ? user.id : "-1", user != null ? user.userName : string.Empty,
                score.Total + score.TotalWave, Level, Run, weapon1, weapon2, upgrades, seed);

            if (GameSaveHandler.IsReady)
            {
                // Unlike PlayRun, this saves the current level and the time spent in it so far.
                GameSaveHandler.Save.SetGameResult(Run, Level, levelTime);
                GameSaveHandler.SaveGame();
            }

            // Daily runs go only to the daily board; other runs go to the leaderboard only when
            // saveScore is set.
            if (isDailyRun)
            {
                GameServices.DailyrunService.AddDailyScore(LastScore, null, null);
            }
            else if (saveScore)
            {
                GameServices.LeaderboardService.AddGameScore(LastScore, null, null);
            }
            GameServices.AnalyticsService.PlayerDied(GameServices.SessionId, GameServices.GameId, 0);

            GameUI.instance.HideGameGUI();
            if (gameOverPanel != null)
            {
                gameOverPanel.gameObject.SetActive(true);
                gameOverPanel.Show();
            }
        }

        #endregion
    }
}
