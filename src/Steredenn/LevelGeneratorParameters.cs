using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace Fenrirex.Steredenn
{
    public partial class LevelGeneratorParameters : MonoBehaviour
    {
        /// <summary>
        /// Read by the level generator once the game scene loads; this object outlives scene
        /// changes so the values set from the menu reach it.
        /// </summary>
        public int seed;
        public bool isDaily;
        public int level = 1;       // the current level of arena to start
        public int run = 1;
        public bool saveScore = true;
        public bool allowCargos = true;
        public bool doubleCargosOnly;
        public WeaponEnum weapon1;
        public WeaponEnum weapon2;
        public UpgradeType[] upgrades;

        // Use this for initialization
        void Start()
        {
            // game parameters object is always kept
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Runs after every scene load; only the scene named "Game" keeps the parameters, so
        /// returning to any other scene discards the previous run's settings.
        /// </summary>
        void OnLevelWasLoaded(int i)
        {
            // we went back to the menu, destroy parameters
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game")
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Creates a fresh parameters object each call. The upgrades list is copied to an array, so
        /// later changes to the caller's list do not affect the run; a null list stays null.
        /// </summary>
        public static void SetGameParameters(int seed, int run, bool saveScore, bool daily, WeaponEnum wpn1, WeaponEnum wpn2, bool allowcargos, bool doubleCargosOnly, List<UpgradeType> upgrades)
        {
            var gameparamsG = new GameObject("Level parameters");
            var gameparams = gameparamsG.AddComponent<LevelGeneratorParameters>();
            gameparams.seed = seed;
            gameparams.run = run;
            gameparams.saveScore = saveScore;
            gameparams.isDaily = daily;
            gameparams.weapon1 = wpn1;
            gameparams.weapon2 = wpn2;
            gameparams.allowCargos = allowcargos;
            gameparams.doubleCargosOnly = doubleCargosOnly;
            gameparams.upgrades = upgrades == null ? null : upgrades.ToArray();
        }

        /// <summary>
        /// The locals only get initial values so they are definitely assigned; GetDailyParameters
        /// overwrites all of them from the date. Daily runs always save the score.
        /// </summary>
        public static void SetDailyParameters(DateTime d)
        {
            var seed = -1;
            var run = 1;
            var wpn1 = WeaponEnum.SMG;
            var wpn2 = WeaponEnum.None;
            var allowcargos = true;
            var doubleCargosOnly = false;
            List<UpgradeType> upgrades = null;

            LevelGeneratorParameters.GetDailyParameters(d, out seed, out run, out wpn1, out wpn2, out allowcargos, out doubleCargosOnly, out upgrades);

            LevelGeneratorParameters.SetGameParameters(seed, run, true, true, wpn1, wpn2, allowcargos, doubleCargosOnly, upgrades);
        }

        /// <summary>
        /// The daily run of a date: the seed comes from the date (DailyrunService.GetSeedFromDate).
        /// Most days get the plain run (first loop, SMG alone, cargos, no starting upgrades). On a
        /// date CheckForSpecialDates names, the modifiers are drawn from the seed, so every player
        /// gets the same special run: two start weapons from WeaponBank (the second may be None),
        /// cargos allowed, none or double, one to three forced upgrades, and a run of 1 to 3.
        /// </summary>
        public static void GetDailyParameters(DateTime d, out int seed, out int run, out WeaponEnum wpn1, out WeaponEnum wpn2, out bool allowcargos, out bool doubleCargosOnly, out List<UpgradeType> upgrades)
        {
            seed = DailyrunService.GetSeedFromDate(d);
            run = 1;
            wpn1 = WeaponEnum.SMG;
            wpn2 = WeaponEnum.None;
            allowcargos = true;
            doubleCargosOnly = false;
            upgrades = null;

            if (!CheckForSpecialDates(d))
            {
                return;
            }

            var random = new System.Random(seed);

            // Sorted by enum so that the draw does not depend on the bank's loading order.
            var weapons = (WeaponBank.GetWeapons() ?? new List<WeaponScript>())
                .Select(w => w.weapon)
                .Where(w => w != WeaponEnum.None && w != WeaponEnum.Empty)
                .Distinct()
                .OrderBy(w => w)
                .ToList();
            if (weapons.Count > 0)
            {
                wpn1 = weapons[random.Next(weapons.Count)];
                weapons.Remove(wpn1);
                weapons.Add(WeaponEnum.None);
                wpn2 = weapons[random.Next(weapons.Count)];
            }

            // 0: cargos allowed, 1: no cargos, 2: double cargos only
            var cargoRule = random.Next(3);
            allowcargos = cargoRule != 1;
            doubleCargosOnly = cargoRule == 2;

            var offered = Enum.GetValues(typeof(UpgradeType)).Cast<UpgradeType>().Where(u => Upgrade.GetMaxCount(u) > 0).ToList();
            upgrades = new List<UpgradeType>();
            for (int count = random.Next(1, 4); count > 0; count--)
            {
                var upgrade = offered[random.Next(offered.Count)];
                offered.Remove(upgrade);
                upgrades.Add(upgrade);
            }

            run = random.Next(1, 4);
        }

        /// <summary>
        /// Chekc if the given date is a special date like Christmas
        /// </summary>
        /// <param name="d">The date to check</param>
        /// <returns>True if the date has a special score, false else</returns>
        public static bool CheckForSpecialDates(DateTime d)
        {
            // Each line ORs in one month/day pair, so the year is ignored and the same dates match
            // every year.
            bool specialDate = false;
            specialDate |= (d.Month == 1 && d.Day == 1);
            specialDate |= (d.Month == 2 && d.Day == 6);
            specialDate |= (d.Month == 4 && d.Day == 29);
            specialDate |= (d.Month == 9 && d.Day == 3);
            specialDate |= (d.Month == 10 && d.Day == 1);
            specialDate |= (d.Month == 10 && d.Day == 3);
            specialDate |= (d.Month == 12 && d.Day == 24);
            specialDate |= (d.Month == 12 && d.Day == 25);
            return specialDate;
        }
    }
}
