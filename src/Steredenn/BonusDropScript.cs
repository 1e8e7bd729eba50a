/*
 * Picks which weapon a bonus pickup drops by weighting every droppable weapon from the weapon
 * bank. Each weapon is weighted against the current level, and weapons already held, started with,
 * or dropped before are left out. GetWeapon reads the player's two equipped weapons and the level
 * from the level generator, asks BuildWeaponProbabilityList for weighted candidates, and draws one
 * with GameRandom.RandomProbability. Each drawn weapon and its class are appended to two parallel
 * history lists, which keep later drops from repeating it until ResetHistory or
 * ResetHistoryForType clears entries. The most recent instance registers itself in the static
 * Instance during Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// This class determines bonus drop and subdrop
    /// IMPORTANT: this class is NOT determining initial weapons and subweapons
    /// </summary>
    public class BonusDropScript : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the latest instance and cleared in OnDestroy only while it still points
        /// at this one, so destroying an older instance does not unregister a newer one.
        /// </summary>
        public static BonusDropScript Instance;

        /// <summary>
        /// Weapons already dropped, one entry per drop, kept at the same positions as their classes
        /// in previousWeaponsClasses so ResetHistoryForType can remove matching pairs by index.
        /// </summary>
        List<WeaponEnum> previousWeapons;
		List<WeaponClass> previousWeaponsClasses;

		PlayerScript player;
        /// <summary>
        /// Player 1's starting weapon, read once in Awake, or None if no player exists then;
        /// BuildWeaponProbabilityList gives it a weight of 0.
        /// </summary>
        WeaponEnum startWeapon;

        private void Awake()
        {
            Instance = this;
            previousWeapons = new List<WeaponEnum>() ;
			previousWeaponsClasses = new List<WeaponClass>();

			//Set primary weapon as the player one -> can't be dropped
			player = PlayerManagerScript.Player1;
            startWeapon = WeaponEnum.None;
            if (player != null) {
                startWeapon = player.startWeapon1;
            }
		}

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public WeaponEnum GetWeapon()
        {
            WeaponEnum playerSelectedWeapon1 = WeaponEnum.None;
            WeaponEnum playerSelectedWeapon2 = WeaponEnum.None;

            if (player != null)
            {
                playerSelectedWeapon1 = player.Weapon1.weapon;
                if (player.Weapon2 != null)
                {
                    playerSelectedWeapon2 = player.Weapon2.weapon;
                }
            }

            // Without a level generator a random level from 1 to 6 is used, because Random.Range
            // with ints excludes the upper bound.
            int level = 1;
            bool skipLevelDifference = false;
            if (LevelGenerator.Instance != null)
            {
                // From the second run on, the level-distance weighting is skipped, so every
                // eligible weapon starts from the same base weight of 1.
                if (LevelGenerator.Instance.Run > 1)
                {
                    skipLevelDifference = true;
                }
                level = LevelGenerator.Instance.Level;
            }
            else
            {
                level = UnityEngine.Random.Range(1, 7);
            }

            Logger.Log("WEAPON - Selecting weapon for level " + level);

            //For each entry in weaponBank, assign a score
            List<KeyValuePair<float, WeaponScript>> filteredWeapon = BuildWeaponProbabilityList(playerSelectedWeapon1, playerSelectedWeapon2, level, skipLevelDifference);

            // With one or no candidate left the draw would be forced or impossible, so the history
            // is cleared and the list rebuilt; equipped and starting weapons stay excluded on the
            // second pass.
            if (filteredWeapon.Count <= 1)
            {
                //Reset the history if no valid weapon
                previousWeapons.Clear();
                previousWeaponsClasses.Clear();
                //And call again
                filteredWeapon = BuildWeaponProbabilityList(playerSelectedWeapon1, playerSelectedWeapon2, level, skipLevelDifference);
            }

            WeaponScript selectedWeapon = GameRandom.RandomProbability(filteredWeapon);
            if (selectedWeapon == null)
            {
                Logger.LogError("WEAPON - Drop failed. Proba = " + filteredWeapon.Count);
            }
            // Both history lists are appended together so the weapon and its class stay at the
            // same index.
            previousWeapons.Add(selectedWeapon.weapon);
			previousWeaponsClasses.Add(selectedWeapon.weaponClass);

			Logger.Log("WEAPON - Selected " + selectedWeapon.displayName);

            return selectedWeapon.weapon;
        }
       
        /// <summary>
        /// Weights each droppable weapon: start at 1, scale by the distance between the weapon's
        /// level and the current level, add the class's upgrade bonus, then set it to 0 if it is in
        /// the history, equipped, the start weapon, or the SMG. Returns (weight, weapon) pairs.
        /// </summary>
        List<KeyValuePair<float, WeaponScript>> BuildWeaponProbabilityList(WeaponEnum playerWeapon1, WeaponEnum playerWeapon2, int level, bool skipLevelDifference)
        {
            List<KeyValuePair<float, WeaponScript>> filteredWeapon = new List<KeyValuePair<float, WeaponScript>>();
            List<WeaponScript> drops = WeaponBank.GetDroppableWeapons();

            foreach (WeaponScript weapon in drops)
            {
                float proba = 1f;

                //Quick calculation of level difference
                int indexDifference = weapon.level - level;

                //Based on level difference
                //Drops more rare weapons making the system believe you are one level up     
                if (!skipLevelDifference)
                {
                    // indexDifference is weapon level minus current level. At level 3 a level-1
                    // weapon gets 0.7, a level-5 weapon 0.6 and a level-9 weapon 0, so weapons
                    // above the current level lose weight faster than those below.
                    if (indexDifference == -1) proba = 0.8f;
                    else if (indexDifference == -2) proba = 0.7f;
                    else if (indexDifference == -3) proba = 0.6f;
                    else if (indexDifference == -4) proba = 0.5f;
                    else if (indexDifference <= -5) proba = 0.4f;
                    else if (indexDifference == 1) proba = 0.8f;
                    else if (indexDifference == 2) proba = 0.6f;
                    else if (indexDifference == 3) proba = 0.3f;
                    else if (indexDifference == 4) proba = 0.15f;
                    else if (indexDifference == 5) proba = 0.01f;
                    else if (indexDifference >= 6) proba = 0f;
                }

				//Upgrade rate
				proba += UpgradesListScript.GetWeaponDropRateBonusForClass(weapon.weaponClass);

                //If not obtainable, chances to drop are 0
                if (previousWeapons.Contains(weapon.weapon) || weapon.weapon == playerWeapon1 || weapon.weapon == playerWeapon2 || weapon.weapon == startWeapon || weapon.weapon == WeaponEnum.SMG)
                {
                    proba = 0f;

                }

                // Only positive weights are kept. A positive upgrade bonus can bring back a weapon
                // that level distance zeroed, but not one excluded by history or ownership,
                // because that 0 is assigned after the bonus.
                if (proba > 0)
                {
                    filteredWeapon.Add(new KeyValuePair<float, WeaponScript>(proba, weapon));
                }
            }

			return filteredWeapon;
        }

        /// <summary>
        /// Remove all elements from the history.
        /// </summary>
        public void ResetHistory()
        {
            previousWeapons.Clear();
			previousWeaponsClasses.Clear();
		}

        /// <summary>
        /// Remove all history elements matching a specific weapon class.
        /// </summary>
        /// <param name="c"></param>
        public void ResetHistoryForType(WeaponClass c)
        {
            // Records the positions whose class is c, then filters both lists by each entry's
            // IndexOf position. Example: history [A, B, C] with classes [x, y, x] and c = x gives
            // positions 0 and 2, leaving [B] and [y].
            List<int> weaponsToForget = new List<int>();
			for (int i = 0; i < previousWeaponsClasses.Count; i++)
            {
				if (previousWeaponsClasses[i] == c)
                {
					weaponsToForget.Add(i);
				}
			}
            previousWeapons = previousWeapons.Where(p => !weaponsToForget.Contains(previousWeapons.IndexOf(p))).ToList();
            previousWeaponsClasses = previousWeaponsClasses.Where(p => !weaponsToForget.Contains(previousWeaponsClasses.IndexOf(p))).ToList();
        }
    }

}
