namespace Fenrirex.Steredenn
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Result data of Steredenn game.
    /// </summary>
    [System.Serializable]
    public class UnlockResult : ISerializable
    {
        #region Fields

        /// <summary>
        /// Each list is written to the save as a count followed by one entry per index, so the key
        /// names here must match those used when reading.
        /// </summary>
        public List<UnlockBossResult> bosses;
        public List<UnlockWeaponResult> weapons;
        public List<UnlockUpgradeResult> upgrades;

        #endregion

        #region Constructors

        /// <summary>
        /// A fresh unlock record always starts with the SMG counted once as a Bullets weapon, so
        /// new players have it unlocked.
        /// </summary>
        public UnlockResult()
        {
            bosses = new List<UnlockBossResult>();
            weapons = new List<UnlockWeaponResult>();
            upgrades = new List<UnlockUpgradeResult>();
            UnlockWeapon(WeaponEnum.SMG, WeaponClass.Bullets);
        }

        /// <summary>
        /// Reads the lists in the order weapons, bosses, upgrades. A save missing a count or an
        /// indexed key throws here instead of yielding an empty list.
        /// </summary>
        protected UnlockResult(SerializationInfo info, StreamingContext context)
        {
            var weaponsCount = info.GetInt32("weapons.Count");
            weapons = new List<UnlockWeaponResult>(weaponsCount);
            for (int i = 0; i < weaponsCount; i++)
            {
                // get the object with the name containing the indexator i
                // then cast the returned object to the recorded saved type
                // (expected type should be type of [object i] on save side)
                var sr = (UnlockWeaponResult)info.GetValue("weapons[" + i + "]", typeof(UnlockWeaponResult));
                weapons.Add(sr);
            }

            var bossCount = info.GetInt32("bosses.Count");
            // The boss list is sized from the weapon count. That only affects initial capacity;
            // bossCount still decides how many entries are read.
            bosses = new List<UnlockBossResult>(weaponsCount);
            for (int i = 0; i < bossCount; i++)
            {
                // get the object with the name containing the indexator i
                // then cast the returned object to the recorded saved type
                // (expected type should be type of [object i] on save side)
                var ut = (UnlockBossResult)info.GetValue("bosses[" + i + "]", typeof(UnlockBossResult));
                bosses.Add(ut);
            }

            var upgradeCount = info.GetInt32("upgrades.Count");
            upgrades = new List<UnlockUpgradeResult>(upgradeCount);
            for (int i = 0; i < upgradeCount; i++)
            {
                // get the object with the name containing the indexator i
                // then cast the returned object to the recorded saved type
                // (expected type should be type of [object i] on save side)
                var uu = (UnlockUpgradeResult)info.GetValue("upgrades[" + i + "]", typeof(UnlockUpgradeResult));
                upgrades.Add(uu);
            }
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Writes each list as "&lt;name&gt;.Count" plus "&lt;name&gt;[i]" keys, for example two
        /// weapons give "weapons.Count"=2, "weapons[0]", "weapons[1]". The constructor above reads
        /// back these exact names.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("weapons.Count", weapons.Count);
            for (int i = 0; i < weapons.Count; i++)
            {
                info.AddValue("weapons[" + i + "]", weapons[i]);
            }

            info.AddValue("bosses.Count", bosses.Count);
            for (int i = 0; i < bosses.Count; i++)
            {
                info.AddValue("bosses[" + i + "]", bosses[i]);
            }

            info.AddValue("upgrades.Count", upgrades.Count);
            for (int i = 0; i < upgrades.Count; i++)
            {
                info.AddValue("upgrades[" + i + "]", upgrades[i]);
            }
        }

        #endregion

        #region LevelComplete

        /// <summary>
        /// Called when a boss is encountered.
        /// </summary>
        public void UnlockBossEncounter(ShipEnum ship, int mark)
        {
            // Entries are keyed by ship and mark together, so the same ship at mark 1 and mark 2
            // has separate counters.
            var bossResult = bosses.Where(b => b.ship == ship && b.mark == mark).FirstOrDefault();
            if (bossResult != null)
            {
                bossResult.encounters++;
            }
            else
            {
                // The first encounter creates the entry with one encounter and no victories.
                bosses.Add(new UnlockBossResult() { encounters = 1, victories = 0, ship = ship, mark = mark });
            }
        }

        /// <summary>
        /// Called when a boss is defeated.
        /// </summary>
        public void UnlockBossDefeat(ShipEnum ship, int mark)
        {
            var bossResult = bosses.Where(b => b.ship == ship && b.mark == mark).FirstOrDefault();
            if (bossResult != null)
            {
                bossResult.victories++;
            }
            else
            {
                // A defeat with no prior encounter record counts as both the first encounter and
                // the first victory, so victories never exceed encounters from this path.
                bosses.Add(new UnlockBossResult() { encounters = 1, victories = 1, ship = ship, mark = mark });
            }
        }

        /// <summary>
        /// Returns true if a boss was encountered for a level.
        /// </summary>
        /// <returns>True if the boss of the level was encountered.</returns>
        public bool IsBossEncountered(ShipEnum ship, int mark)
        {
            return bosses.Where(b => b.ship == ship && b.mark == mark).Count() > 0;
        }

        /// <summary>
        /// Returns true if a boss was defeated for a level.
        /// </summary>
        /// <returns>True if the boss of the level was defeated.</returns>
        public bool IsBossDefeated(ShipEnum ship)
        {
            // Ignores entries with mark 0 or below: only a victory at a positive mark counts as
            // defeating the ship.
            return bosses.Where(b => b.ship == ship && b.mark > 0 && b.victories > 0).Count() > 0;
        }
        
        /// <summary>
        /// Returns true if a boss was defeated for a level.
        /// </summary>
        /// <returns>True if the boss of the level was defeated.</returns>
        public bool IsBossDefeated(ShipEnum ship, int mark)
        {
            return bosses.Where(b => b.ship == ship && b.mark == mark && b.victories > 0).Count() > 0;
        }

        #endregion

        #region WeaponPickup

        /// <summary>
        /// Called when a weapon is picked up
        /// </summary>
        public void UnlockWeapon(WeaponEnum wpn, WeaponClass wpnClass)
        {
            // Weapons are keyed by weapon alone; a repeat pickup bumps the count and overwrites
            // the stored class with the latest one given.
            var weapon = weapons.Where(b => b.weapon == wpn).FirstOrDefault();
            if (weapon != null)
            {
                weapon.count++;
                weapon.weaponClass = wpnClass;
            }
            else
            {
                weapons.Add(new UnlockWeaponResult() { count = 1, weapon = wpn, weaponClass = wpnClass });
            }
        }

        /// <summary>
        /// Returns true if the weapon was picked up.
        /// </summary>
        /// <returns>True if the weapon is unlocked.</returns>
        public bool IsWeaponUnlocked(WeaponEnum wpn)
        {
            return weapons.Where(b => b.weapon == wpn && b.IsUnlocked).Count() > 0;
        }

        /// <summary>
        /// Returns the amount of unlocked weapon of a weapon class.
        /// </summary>
        /// <returns>The amount of unlocked weapon of a weapon class.</returns>
        public int GetUnlockedWeaponCountForClass(WeaponClass c)
        {
            // Only the listed classes are counted; any other WeaponClass value returns 0 without
            // looking at the list.
            switch (c)
            {
                case WeaponClass.Bullets:
                case WeaponClass.Energy:
                case WeaponClass.Contact:
                case WeaponClass.Heavy:
                case WeaponClass.Shield:
                case WeaponClass.Bots:
                    // Counts distinct weapon entries of the class with at least one pickup, not
                    // the total number of pickups.
                    return weapons.Where(b => b.weaponClass == c && b.count > 0).Count();
            }
            return 0;
        }

        #endregion

        #region UpgradeUnlock

        /// <summary>
        /// Called when a Upgrade is unlocked
        /// </summary>
        public void UnlockUpgrade(UpgradeType upgrade)
        {
            // Guards against a null list on an instance whose constructor did not run.
            if (upgrades == null)
            {
                upgrades = new List<UnlockUpgradeResult>();
            }

            var up = upgrades.Where(b => b.upgrade == upgrade).FirstOrDefault();
            if (up != null)
            {
                up.count++;
            }
            else
            {
                upgrades.Add(new UnlockUpgradeResult() { count = 1, upgrade = upgrade });
            }
        }

        #endregion
    }
}
