/*
 * Runs one challenge scene from start to result. Awake takes the challenge from a
 * ChallengeParameter if one exists, then sets the player's start position, weapons and hp before
 * the player's own Start runs. Start launches PlayWaves, which shows the HUD, plays each wave to
 * its end and adds up kills and misses. Meanwhile Update counts time, follows hp and fails the
 * challenge at once on death or on a continuously checked condition. End can be reached from
 * either side; it sets isOver, which stops both loops, then saves the result and opens the panel.
 */
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Holds the challenge being played in the scene: starts the player as the challenge says,
    /// plays its waves in turn, tracks its conditions and shows the result.
    /// </summary>
    public class ChallengeScript : MonoBehaviour
    {
        /// <summary>
        /// May be set in the Inspector; a ChallengeParameter found in Awake replaces it.
        /// </summary>
        public Challenge challenge;

        /// <summary>
        /// Activated and shown when the challenge ends.
        /// </summary>
        public ChallengeOverPanel challengeOverPanel;

        private PlayerScript player;
        private ScoreScript score;
        private WaveScript currentWave;

        /// <summary>
        /// isRunning turns true once the HUD is shown; Update counts only while it is true and
        /// isOver is false.
        /// </summary>
        private bool isRunning;
        private bool isOver;

        // Tracked values
        private float hp;
        /// <summary>
        /// Seconds of play since the waves began; the value freezes once the challenge ends.
        /// </summary>
        private float elapsedTime;
        private int enemiesKilled;
        private int enemiesMissed;
        /// <summary>
        /// Sum of the counts reported by the player's OnAttack; it stays 0 when no challenge or no
        /// player was found in Awake.
        /// </summary>
        private int shots;

        void Awake()
        {
            ChallengeParameter parameter = FindObjectOfType<ChallengeParameter>();
            if (parameter != null)
            {
                challenge = parameter.challenge;
            }

            // The player is set before its Start, which builds its weapons and takes its hp
            player = FindObjectOfType<PlayerScript>();
            if (challenge != null && player != null)
            {
                player.transform.position = challenge.startPosition;
                player.startWeapon1 = challenge.startWeapon1;
                player.startWeapon2 = challenge.startWeapon2;

                // A challenge without start hp keeps the ship's own
                HealthScript health = player.GetComponent<HealthScript>();
                // A start hp of zero or less keeps the hp the ship already has.
                if (challenge.startHp > 0)
                {
                    health.hp = challenge.startHp;
                }
                hp = health.hp;

                player.OnAttack += (weapon, count) => shots += count;
            }

            score = FindObjectOfType<ScoreScript>();
        }

        void Start()
        {
            if (challenge == null)
            {
                Logger.LogError("CHALLENGE - No challenge to play!", "red");
                return;
            }

            Logger.Log("CHALLENGE - Playing " + challenge.title, "default");
            StartCoroutine(PlayWaves());
        }

        void Update()
        {
            if (!isRunning || isOver)
            {
                return;
            }

            elapsedTime += Time.deltaTime;
            if (GameUI.instance != null)
            {
                GameUI.instance.SetTimerValue(elapsedTime);
            }

            // The player's death fails the challenge
            if (player == null)
            {
                // A destroyed Unity object compares equal to null, so this branch runs on death;
                // hp is forced to 0 for the saved and shown result.
                hp = 0;
                End(false);
                return;
            }
            // Kept current every frame, so conditions and End see the latest value.
            hp = player.Health.hp;

            // A condition checked all along fails the challenge as soon as it turns false
            foreach (ChallengeEndCondition condition in challenge.winConditions)
            {
                // Optional conditions never fail the run; they only add stars in GetStars.
                if (!condition.optional && !condition.checkOnlyAtTheEnd && !condition.GetResult(GetValue(condition.type)))
                {
                    Logger.Log("CHALLENGE - Condition failed: " + condition, "default");
                    End(false);
                    return;
                }
            }
        }

        private IEnumerator PlayWaves()
        {
            // The HUD comes after the game UI has hidden it at its start
            yield return null;

            if (GameUI.instance != null)
            {
                // The score display is hidden unless some condition is about score.
                if (challenge.GetCondition(ChallengeEndConditionType.Score) == null)
                {
                    GameUI.instance.HideScore();
                }
                GameUI.instance.ShowGameUI();
            }

            isRunning = true;

            foreach (WaveFormat format in challenge.waves)
            {
                // A wave set from Unity takes priority; otherwise the editor wave is looked up by
                // name.
                Wave wave = format.waveFromUnity != null ? format.waveFromUnity : EditorWavesBank.GetWaveByName(format.waveFromEditor.name);
                currentWave = WaveScript.Play(wave);

                while (!currentWave.IsEnded)
                {
                    // When Update has already ended the challenge, the loop stops here: no later
                    // wave starts and no kills are added.
                    if (isOver)
                    {
                        yield break;
                    }
                    yield return null;
                }

                // Kills count as enemies to kill minus those missed; for example, 12 to kill with
                // 2 missed adds 10.
                enemiesKilled += currentWave.EnemiesToKill - currentWave.EnemiesMissed;
                enemiesMissed += currentWave.EnemiesMissed;
                if (score != null)
                {
                    score.CommitScore(new LevelScore
                    {
                        enemiesToKill = currentWave.EnemiesToKill,
                        enemiesMissed = currentWave.EnemiesMissed,
                        waveType = wave.waveType
                    });
                }
                // Cleared so GetValue stops adding this wave's misses, which are now part of
                // enemiesMissed.
                currentWave = null;
            }

            // Last wave played: every condition is checked
            if (!isOver)
            {
                // Every non-optional condition is tested here, including the checkOnlyAtTheEnd
                // ones; a dead player fails whatever the conditions say.
                End(player != null && AreConditionsMet());
            }
        }

        private float GetValue(ChallengeEndConditionType type)
        {
            switch (type)
            {
                case ChallengeEndConditionType.RemainingHP:
                    return hp;
                case ChallengeEndConditionType.Time:
                    return elapsedTime;
                case ChallengeEndConditionType.Score:
                    // Without a ScoreScript, a score condition sees 0.
                    return score != null ? score.Total : 0;
                case ChallengeEndConditionType.EnemiesKilled:
                    return enemiesKilled;
                case ChallengeEndConditionType.EnemiesMissed:
                    // The wave being played counts its misses as they happen
                    return enemiesMissed + (currentWave != null ? currentWave.EnemiesMissed : 0);
                case ChallengeEndConditionType.Shots:
                    return shots;
                default:
                    return 0;
            }
        }

        private bool AreConditionsMet()
        {
            foreach (ChallengeEndCondition condition in challenge.winConditions)
            {
                if (!condition.optional && !condition.GetResult(GetValue(condition.type)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One star for the success, one per optional condition met.
        /// </summary>
        private int GetStars(bool success)
        {
            // For example, a success with two optional conditions, one of which holds, gives 2
            // stars; a failure can still earn stars from optional conditions.
            int stars = success ? 1 : 0;
            foreach (ChallengeEndCondition condition in challenge.winConditions)
            {
                if (condition.optional && condition.GetResult(GetValue(condition.type)))
                {
                    stars++;
                }
            }
            return stars;
        }

        private void End(bool success)
        {
            // Set first, so Update and PlayWaves both stop calling End and it runs only once.
            isOver = true;
            Logger.Log("CHALLENGE - " + challenge.title + (success ? " completed" : " failed") + " in " + elapsedTime + "s", "default");

            if (!challenge.disableSave && GameSaveHandler.IsReady)
            {
                if (challenge.type == ChallengeType.Arena)
                {
                    // Arena results are split by one or two weapons; None and Empty both count as
                    // no second weapon.
                    bool oneWeapon = challenge.startWeapon2 == WeaponEnum.None || challenge.startWeapon2 == WeaponEnum.Empty;
                    GameSaveHandler.Save.SetArenaResult(challenge, success, elapsedTime, oneWeapon ? 1 : 2);
                }
                else
                {
                    GameSaveHandler.Save.SetChallengeResult(challenge, success, elapsedTime, score != null ? (int)score.Total : 0, hp, GetStars(success));
                }
                // Written only when the save system is ready and the challenge allows saving.
                GameSaveHandler.SaveGame();
            }

            if (challengeOverPanel != null)
            {
                challengeOverPanel.gameObject.SetActive(true);
                challengeOverPanel.SetData(challenge, challenge.title, success, hp, elapsedTime);
                challengeOverPanel.Show();
            }
        }
    }
}
