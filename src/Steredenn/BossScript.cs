using System;
using System.Collections;
using System.Collections.Generic;
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Base for bosses: combat phases, parts, music and the death sequence.
    /// </summary>
    public class BossScript : EnemyScript
    {
        /// <summary>
        /// The bosses in the order of the game (ArenaBossPanel, GameOverPanel): their rank is the
        /// boss music number.
        /// </summary>
        private static readonly ShipEnum[] BossOrder = new ShipEnum[]
        {
            ShipEnum.Bomber, ShipEnum.Frigate, ShipEnum.Destroyer, ShipEnum.Cruiser,
            ShipEnum.Carrier, ShipEnum.Battleship, ShipEnum.Mothership
        };

        /// <summary>
        /// Seconds the warning titles stay before they are hidden.
        /// </summary>
        private const float WARNING_DELAY = 2f;

        /// <summary>
        /// Explosions of the death sequence, and the seconds between two.
        /// </summary>
        private const int DEATH_EXPLOSIONS = 8;
        private const float DEATH_EXPLOSIONS_INTERVAL = 0.25f;

        /// <summary>
        /// Name of the phase played to the parts while the boss moves before a phase.
        /// </summary>
        private const string MOVE_PHASE_NAME = "temporary";

        /// <summary>
        /// The boss mark (MK-1, MK-2...).
        /// </summary>
        public int markNumber = 1;

        /// <summary>
        /// Where the health effects are played.
        /// </summary>
        public Transform healthEffectPosition;

        /// <summary>
        /// The combat phases; the first one starts when the boss arrives on screen.
        /// </summary>
        [Header("Phases")]
        public CombatPhase[] phases = new CombatPhase[0];

        protected PlayerScript player;

        protected List<BossPartScript> parts = new List<BossPartScript>();

        /// <summary>
        /// Raised at the end of the death sequence.
        /// </summary>
        public event Action OnObliteration;

        private BulletSourceScript bullets;
        private CombatPhase currentPhase;
        private bool arrived;

        /// <summary>
        /// Raised by each new phase and by the death: a pending change of an older count is dropped.
        /// </summary>
        private int phaseCount;

        public virtual string BossName
        {
            get { return ShipType.ToString(); }
        }

        public virtual string BossMark
        {
            get { return "MK-" + ConvertMark(markNumber); }
        }

        public override int Mark
        {
            get { return markNumber; }
        }

        /// <summary>
        /// The mark as displayed after "MK-": its Roman numeral (1 gives I, 4 gives IV).
        /// </summary>
        public static string ConvertMark(int mark)
        {
            if (mark <= 0)
            {
                return mark.ToString();
            }

            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var roman = new System.Text.StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                while (mark >= values[i])
                {
                    roman.Append(numerals[i]);
                    mark -= values[i];
                }
            }
            return roman.ToString();
        }

        /// <summary>
        /// The ship's line in the language files; empty for a ship without one.
        /// </summary>
        public static string GetCatchPhrase(ShipEnum ship)
        {
            string key = "Boss_Catchphrase_" + ship;
            return I18n.HasString(key) ? I18n.GetString(key) : string.Empty;
        }

        #region Start

        protected override void AwakeMe()
        {
            base.AwakeMe();

            // Parts know their boss before any of them starts.
            parts = new List<BossPartScript>(GetComponentsInChildren<BossPartScript>());
            foreach (var part in parts)
            {
                part.Boss = this;
            }

            // The boss's own source: the first one that is not a part's.
            foreach (var source in bulletSources)
            {
                if (source.GetComponentInParent<BossPartScript>() == null)
                {
                    bullets = source;
                    break;
                }
            }
        }

        protected override void StartMe()
        {
            base.StartMe();

            player = PlayerManagerScript.Player1;
        }

        /// <summary>
        /// The first time the boss is seen: parts start, music, warning, encounter, first phase.
        /// </summary>
        protected override void OnScreen()
        {
            base.OnScreen();

            if (arrived)
            {
                return;
            }
            arrived = true;

            foreach (var part in parts)
            {
                if (part != null)
                {
                    part.BossStarted();
                }
            }

            PlayBossMusic();
            GameUI.instance.warningPanel.Display(BossName, BossMark, GetCatchPhrase(ShipType), WARNING_DELAY, null);

            if (GameSaveHandler.IsReady)
            {
                GameSaveHandler.Save.unlocks.UnlockBossEncounter(ShipType, markNumber);
            }
            if (LevelGenerator.Instance != null)
            {
                LevelGenerator.Instance.Progression.BossEncountered(ShipType, markNumber);
            }
            Logger.Log("BOSS - " + BossName + " " + BossMark + " arrives", "default");

            if (phases.Length > 0)
            {
                PlayPhase(phases[0].phaseName);
            }
        }

        protected virtual void PlayBossMusic()
        {
            MusicPlayer.PlayBossMusic(Array.IndexOf(BossOrder, ShipType) + 1);
        }

        #endregion

        #region Phases

        /// <summary>
        /// Applies the combat phase with that name to the boss and its parts.
        /// </summary>
        protected virtual void PlayPhase(string phaseName)
        {
            if (destroyed)
            {
                return;
            }

            CombatPhase phase = Array.Find(phases, p => p.phaseName == phaseName);
            if (phase == null)
            {
                Logger.LogError("BOSS - " + this + ": missing phase " + phaseName, "red");
                return;
            }

            Logger.Log("BOSS - Phase " + phaseName, "default");
            phaseCount++;
            currentPhase = null;
            StartCoroutine(RunPhase(phase, phaseCount));
        }

        private IEnumerator RunPhase(CombatPhase phase, int count)
        {
            if (phase.killAllBullets)
            {
                foreach (var shot in FindObjectsOfType<ShotScript>())
                {
                    if (shot != null && shot.destructable && shot.tag != "Player")
                    {
                        shot.DestroyShotProperly(false);
                    }
                }
            }

            if (phase.moveBeforeChange)
            {
                // Parts that played the last phase and play this one stay, without bullets.
                var move = new CombatPhase()
                {
                    phaseName = MOVE_PHASE_NAME,
                    TemporaryPhase = true,
                    changes = new CombatPhaseChange[] { new CombatPhaseChange() { nextPhaseName = phase.phaseName } }
                };
                PlayToParts(move);

                // The path waits, and the boss holds its fire, while it moves.
                EntityBehavior path = behavior.behavior;
                behavior.behavior = null;
                behavior.Reset(true);
                var target = new Vector3(phase.positionExpected.x, phase.positionExpected.y, transform.position.z);
                while (transform.position != target)
                {
                    Vector3 way = target - transform.position;
                    float step = phase.moveSpeedDuringChange * Time.deltaTime;
                    transform.position = way.magnitude > step ? transform.position + way.normalized * step : target;
                    yield return null;
                    if (count != phaseCount)
                    {
                        behavior.behavior = path;
                        yield break;
                    }
                }
                behavior.behavior = path;
                behavior.Reset(true);
            }

            if (phase.behavior != null)
            {
                behavior.behavior = phase.behavior;
                behavior.Reset(true);
            }
            if (bullets != null)
            {
                bullets.xmlFile = phase.bulletmlPattern;
                bullets.Reset();
            }
            if (Collider2D != null)
            {
                Collider2D.enabled = phase.colliderEnabled;
            }
            PlayToParts(phase);
            currentPhase = phase;

            int loop = LevelGenerator.Instance != null ? LevelGenerator.Instance.Run - 1 : 0;
            var blockers = GetBlockersPatterns();
            if (loop >= 1 && blockers.Length > 0)
            {
                StartCoroutine(blockers[UnityEngine.Random.Range(0, blockers.Length)](loop));
            }

            // Time and random changes, each checked once its duration is over (random ones again
            // every duration).
            var checks = new float[phase.changes.Length];
            for (int i = 0; i < checks.Length; i++)
            {
                checks[i] = phase.changes[i].duration;
            }
            float elapsed = 0f;
            while (count == phaseCount)
            {
                var matches = new List<CombatPhaseChange>();
                for (int i = 0; i < checks.Length; i++)
                {
                    CombatPhaseChange change = phase.changes[i];
                    if (change.changeMode == CombatPhaseChangeMode.PartsKilled || elapsed < checks[i])
                    {
                        continue;
                    }
                    if (change.changeMode == CombatPhaseChangeMode.Time)
                    {
                        checks[i] = float.MaxValue;
                        matches.Add(change);
                    }
                    else
                    {
                        checks[i] += change.duration;
                        if (UnityEngine.Random.Range(0f, 1f) < change.changeProbability)
                        {
                            matches.Add(change);
                        }
                    }
                }
                if (matches.Count > 0)
                {
                    ChangePhase(phase, matches);
                    yield break;
                }

                yield return null;
                elapsed += Time.deltaTime;
            }
        }

        private void PlayToParts(CombatPhase phase)
        {
            foreach (var part in parts)
            {
                if (part != null)
                {
                    part.PhasePlayed(phase);
                }
            }
        }

        /// <summary>
        /// Plays one of the changes: at random if the phase says so, else the first.
        /// </summary>
        private void ChangePhase(CombatPhase phase, List<CombatPhaseChange> matches)
        {
            var change = matches[0];
            if (phase.randomChangeIfMultipleMatch)
            {
                change = matches[UnityEngine.Random.Range(0, matches.Count)];
            }
            PlayPhase(change.nextPhaseName);
        }

        public override void Trigger(GameObject source, string eventName)
        {
            base.Trigger(source, eventName);

            if (destroyed || currentPhase == null || eventName != BossPartScript.PartKilledTrigger)
            {
                return;
            }

            // A mandatory part still alive among the phase's active parts keeps the phase.
            foreach (var part in parts)
            {
                if (part != null && part.mandatory && part.IsActive && part.Health.hp > 0)
                {
                    return;
                }
            }

            var matches = new List<CombatPhaseChange>();
            foreach (var change in currentPhase.changes)
            {
                if (change.changeMode == CombatPhaseChangeMode.PartsKilled)
                {
                    matches.Add(change);
                }
            }
            if (matches.Count > 0)
            {
                ChangePhase(currentPhase, matches);
            }
        }

        /// <summary>
        /// Bullet-shield patterns; each takes the loop number, 1 or more.
        /// </summary>
        protected virtual Func<int, IEnumerator>[] GetBlockersPatterns()
        {
            return new Func<int, IEnumerator>[0];
        }

        /// <summary>
        /// Fires one bullet-shield bullet from position, angle in degrees.
        /// </summary>
        protected void CreateShieldBullet(float speed, Vector3 position, float angle)
        {
            var manager = BulletManagerScript.Instance;
            // BulletML directions run clockwise from up.
            var bullet = new BulletObject(manager, null)
            {
                Direction = (90f - angle) * Mathf.Deg2Rad,
                Speed = speed
            };
            BulletScript script = manager.CreateBulletFromBank(bullet, null);
            script.transform.position = position;
        }

        #endregion

        #region Death

        protected void PlayBossHealthEffect(string effect, Vector3 position)
        {
            SpecialEffectsBank.Create(effect, position);
        }

        /// <summary>
        /// Hands the fight over to a boss spawned by this one.
        /// </summary>
        protected void RaiseNewBossSpawn(BossScript boss)
        {
            foreach (var enemy in FindObjectsOfType<GenericEnemyScript>())
            {
                enemy.OnBossSpawn(boss);
            }
        }

        /// <summary>
        /// At 0 hp: the parts stop, the defeat is recorded, then the explosions before the boss goes.
        /// </summary>
        protected override void Destroyed(HealthScript h, GameObject source)
        {
            destroyed = true;
            phaseCount++;
            DisableMe();

            foreach (var part in parts)
            {
                if (part != null)
                {
                    part.BossDestroyed();
                }
            }

            MusicPlayer.PlayBossDeathEffect(true);

            if (GameSaveHandler.IsReady)
            {
                GameSaveHandler.Save.unlocks.UnlockBossDefeat(ShipType, markNumber);
            }
            if (LevelGenerator.Instance != null)
            {
                LevelGenerator.Instance.Progression.BossKilled(ShipType, markNumber);
            }
            Logger.Log("BOSS - " + BossName + " " + BossMark + " destroyed", "default");

            StartCoroutine(Obliterate());
        }

        private IEnumerator Obliterate()
        {
            Bounds bounds = SpriteRenderer.bounds;
            for (int i = 0; i < DEATH_EXPLOSIONS; i++)
            {
                SpecialEffectsBank.Create("ExplosionHUGE", RandomEx.GetVector2(bounds));
                SoundsBank.PlayOneShot(SoundsList.BossExplosion, transform);
                CameraShaker.ShakeCamera(1f, DEATH_EXPLOSIONS_INTERVAL);
                yield return new WaitForSeconds(DEATH_EXPLOSIONS_INTERVAL);
            }

            SoundsBank.PlayOneShot(SoundsList.BossDestroyed, transform);
            if (OnObliteration != null)
            {
                OnObliteration();
            }
            Destroy(gameObject);
        }

        #endregion
    }
}
