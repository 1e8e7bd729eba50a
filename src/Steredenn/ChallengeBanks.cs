/*
 * Builds and caches the lists of challenges and arena boss fights the game offers. GetChallenges
 * makes six fixed challenges, each with one win condition and a wave taken from WaveBank.
 * GetArenas makes one boss fight per entry of the parallel ARENA_SHIPS and ARENA_MARKS arrays and
 * finds each boss prefab in EnemiesPrefabsBank. Each list is rebuilt when its bank's instance
 * differs from the one it was built with, so both lists depend on those singletons being loaded
 * before the call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// The challenges and arenas of the game.
    /// </summary>
    public static class ChallengeBanks
    {
        /// <summary>
        /// The arena bosses, in ArenaBossPanel's order.
        /// </summary>
        private static readonly ShipEnum[] ARENA_SHIPS =
        {
            ShipEnum.Bomber, ShipEnum.Bomber, ShipEnum.Bomber, ShipEnum.Bomber,
            ShipEnum.Frigate, ShipEnum.Frigate, ShipEnum.Frigate,
            ShipEnum.Destroyer, ShipEnum.Destroyer,
            ShipEnum.Cruiser, ShipEnum.Carrier, ShipEnum.Battleship, ShipEnum.Mothership
        };

        /// <summary>
        /// Mark of each boss in ARENA_SHIPS, matched by index, so both arrays must keep the same
        /// order; for example, entry 5 is the Frigate of mark 2.
        /// </summary>
        private static readonly int[] ARENA_MARKS = { 1, 2, 3, 4, 1, 2, 3, 1, 2, 1, 1, 1, 1 };

        /// <summary>
        /// Spawn position of every arena boss; z is 0 because the two-argument constructor is used.
        /// </summary>
        private static readonly Vector3 BOSS_POSITION = new Vector3(3, 0);

        /// <summary>
        /// Hit points the player starts each arena with, whatever the boss.
        /// </summary>
        private const int ARENA_HP = 10;

        // Lists are built once from the banks; new banks (a new session) build them again
        private static List<Challenge> arenas;
        private static EnemiesPrefabsBank arenasBank;
        private static List<Challenge> challenges;
        private static WaveBank challengesBank;

        public static List<Challenge> GetChallenges()
        {
            // The list is rebuilt whenever WaveBank.instance is another object than at the last
            // build, including when it was null then and is set now.
            if (challenges == null || challengesBank != WaveBank.instance)
            {
                challengesBank = WaveBank.instance;

                // One challenge per condition, each unlocked a level later
                challenges = new List<Challenge>
                {
                    CreateChallenge("Survivor", 0, WeaponEnum.SMG, WeaponEnum.None, 5,
                        ChallengeEndConditionType.RemainingHP, ChallengeEndConditionOperator.GreaterOrEqual, 3, false),
                    CreateChallenge("Against the clock", 1, WeaponEnum.SMG, WeaponEnum.Shotgun, 3,
                        ChallengeEndConditionType.Time, ChallengeEndConditionOperator.LessOrEqual, 60, false),
                    CreateChallenge("High score", 2, WeaponEnum.Shotgun, WeaponEnum.None, 3,
                        ChallengeEndConditionType.Score, ChallengeEndConditionOperator.GreaterOrEqual, 1000, true),
                    CreateChallenge("Destroyer", 3, WeaponEnum.Laser, WeaponEnum.None, 3,
                        ChallengeEndConditionType.EnemiesKilled, ChallengeEndConditionOperator.GreaterOrEqual, 5, true),
                    CreateChallenge("Perfect", 4, WeaponEnum.SMG, WeaponEnum.Laser, 3,
                        ChallengeEndConditionType.EnemiesMissed, ChallengeEndConditionOperator.Equal, 0, false),
                    CreateChallenge("Sniper", 5, WeaponEnum.Laser, WeaponEnum.Shotgun, 3,
                        ChallengeEndConditionType.Shots, ChallengeEndConditionOperator.LessOrEqual, 100, false)
                };
            }
            // Every caller shares this list, so changing it changes what later calls return until
            // the next rebuild.
            return challenges;
        }

        public static int GetChallengesCount()
        {
            return GetChallenges().Count;
        }

        public static List<Challenge> GetArenas()
        {
            if (arenas == null || arenasBank != EnemiesPrefabsBank.instance)
            {
                arenasBank = EnemiesPrefabsBank.instance;

                arenas = new List<Challenge>();
                // ARENA_MARKS is read with the same index, so it must be at least as long as
                // ARENA_SHIPS.
                for (int i = 0; i < ARENA_SHIPS.Length; i++)
                {
                    arenas.Add(CreateArena(ARENA_SHIPS[i], ARENA_MARKS[i]));
                }
            }
            return arenas;
        }

        /// <summary>
        /// One boss fight, won by beating the boss; the weapons are chosen in the arena menu.
        /// </summary>
        private static Challenge CreateArena(ShipEnum ship, int mark)
        {
            var arena = new Challenge();
            arena.type = ChallengeType.Arena;
            // For example, Frigate with mark 2 gives "Frigate MK-" followed by whatever
            // BossScript.ConvertMark returns for 2.
            arena.title = ship + " MK-" + BossScript.ConvertMark(mark);
            arena.startHp = ARENA_HP;
            // A single boss wave; its prefab is null when the bank holds no boss of that ship and
            // mark.
            arena.waves = new WaveFormat[]
            {
                new WaveFormat
                {
                    waveFromUnity = new Wave
                    {
                        name = arena.title,
                        waveType = WaveType.Boss,
                        elements = new WaveElement[] { new WaveElement { prefab = GetBossPrefab(ship, mark), position = BOSS_POSITION } }
                    }
                }
            };
            return arena;
        }

        private static Challenge CreateChallenge(string title, int index, WeaponEnum weapon1, WeaponEnum weapon2, int hp,
            ChallengeEndConditionType type, ChallengeEndConditionOperator op, float value, bool checkOnlyAtTheEnd)
        {
            var challenge = new Challenge();
            challenge.type = ChallengeType.Challenge;
            challenge.title = title;
            // Levels count from 1, so index 0 is level 1.
            challenge.level = index + 1;
            challenge.startWeapon1 = weapon1;
            challenge.startWeapon2 = weapon2;
            challenge.startHp = hp;
            // When checkOnlyAtTheEnd is false, ChallengeScript tests the condition every frame and
            // fails at once; when it is true, the condition is tested only after the last wave.
            challenge.winConditions.Add(new ChallengeEndCondition { type = type, op = op, value = value, checkOnlyAtTheEnd = checkOnlyAtTheEnd });

            List<Wave> waves = WaveBank.GetWaves();
            // The wave is picked by index modulo the bank size, so index 5 with 4 waves gives
            // waves[1]; with no waves at all the challenge gets a null wave.
            Wave wave = waves != null && waves.Count > 0 ? waves[index % waves.Count] : null;
            challenge.waves = new WaveFormat[] { new WaveFormat { waveFromUnity = wave } };
            return challenge;
        }

        /// <summary>
        /// The ship's prefab whose boss has that mark, null if the bank has none.
        /// </summary>
        private static GameObject GetBossPrefab(ShipEnum ship, int mark)
        {
            if (EnemiesPrefabsBank.instance == null)
            {
                Logger.LogError("Missing " + typeof(EnemiesPrefabsBank).Name + "!", "red");
                return null;
            }

            // The first source of that ship type whose BossScript has that mark wins; null entries
            // and other ship types are skipped.
            foreach (EnemyType enemy in EnemiesPrefabsBank.instance.sources)
            {
                BossScript boss = enemy != null && enemy.shipType == ship ? enemy.GetComponent<BossScript>() : null;
                if (boss != null && boss.markNumber == mark)
                {
                    return enemy.gameObject;
                }
            }
            return null;
        }
    }
}
