/*
 * Indexes weapon scripts by their weapon enum once the base bank has loaded them, and counts how
 * many real weapons each weapon class holds. Lists, single lookups and those counts are served
 * through static members. The enum index and the counters are filled only in LoadData, so
 * GetWeapon and the count properties depend on a load having run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// A data bank containing all the weapons.
	/// </summary>
	public class WeaponBank : Bank<WeaponScript,WeaponScript,WeaponBank>
	{
		#region Implementation
		
		protected override void LoadData()
		{
			// The base load fills data first. The enum index and the counters are then rebuilt
			// from it, starting at zero so that a repeated load does not add to old totals.
			base.LoadData();

			weapons = new Dictionary<WeaponEnum, WeaponScript>();
			bulletCount = 0;
			laserCount = 0;
			heavyCount = 0;
			meleeCount = 0;
			botsCount = 0;
			shieldCount = 0;

			foreach (WeaponScript w in data.Values)
			{
				// When two scripts share an enum value, the first one stays in the index and the
				// later one is only logged. The later one still goes on to be counted below.
				if (!weapons.ContainsKey(w.weapon))
					weapons.Add(w.weapon, w);
				else
					Logger.LogError("WEAPONS - Duplicated wepaon! " + w, "red");

				// Placeholder entries (class Empty, or weapon None or Empty) are indexed above but
				// skipped here, so they never add to class totals.
				if (w.weaponClass == WeaponClass.Empty || w.weapon == WeaponEnum.None || w.weapon == WeaponEnum.Empty)
					continue;

				switch (w.weaponClass)
				{
				case WeaponClass.Bullets : bulletCount++; break;
				case WeaponClass.Energy : laserCount++; break;
				case WeaponClass.Heavy : heavyCount++; break;
				case WeaponClass.Bots : botsCount++; break;
				case WeaponClass.Contact : meleeCount++; break;
				case WeaponClass.Shield : shieldCount++; break;
				}
			}
		}
		
		protected override string NameFor(WeaponScript source)
		{
			return source.name;
		}
		
		protected override WeaponScript ExtractFrom(WeaponScript source)
		{
			return source;
		}
		#endregion

		public static List<WeaponScript> GetWeapons()
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(WeaponBank).Name + "!", "red");
				return null;
			} 
			return instance.data.Select(w => w.Value).ToList(); 
		}

		/// <summary>
		/// Return weapons that are droppable bby cargos
		/// </summary>
		public static List<WeaponScript> GetDroppableWeapons()
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(WeaponBank).Name + "!", "red");
				return null;
			} 
			// None and Empty entries are left out even if they are marked droppableByCargo.
			return instance.data.Where(w => w.Value.weapon != WeaponEnum.None && w.Value.weapon != WeaponEnum.Empty && w.Value.droppableByCargo).Select(w => w.Value).ToList(); 
		}
		
		public static WeaponScript GetWeapon(WeaponEnum weapon)
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(WeaponBank).Name + "!", "red");
				return null;
			} 
			// The weapons index is static but assigned only in LoadData, so this lookup depends on
			// a load having already happened.
			if (!weapons.ContainsKey(weapon))
			{
				Logger.LogError(instance.DataName + " missing " + weapon + "!", "red");
				return null;
			}
			return weapons[weapon];
		}

		/// <summary>
		/// This index is static and shared, while the counters below belong to the instance and are
		/// read through it.
		/// </summary>
		private static Dictionary<WeaponEnum, WeaponScript> weapons;

		private int bulletCount = 0;
		private int laserCount = 0;
		private int heavyCount = 0;
		private int meleeCount = 0;
		private int botsCount = 0;
		private int shieldCount = 0;

		public static int GetCount(WeaponClass c)
		{
			switch (c)
			{
			case WeaponClass.Bullets : return BulletsCount;
			case WeaponClass.Energy : return EnergyCount;
			case WeaponClass.Heavy : return HeavyCount;
			case WeaponClass.Bots : return BotsCount; 
			case WeaponClass.Contact : return MeleeCount;
			case WeaponClass.Shield : return ShieldsCount;
			// Classes with no counter, such as Empty, report 0.
			default : return 0;
			}
		}

		public static int BulletsCount { get { return WeaponBank.instance.bulletCount; } }
		public static int EnergyCount { get { return WeaponBank.instance.laserCount; } }
		public static int HeavyCount { get { return WeaponBank.instance.heavyCount; } }
		public static int MeleeCount { get { return WeaponBank.instance.meleeCount; } }
		public static int BotsCount { get { return WeaponBank.instance.botsCount; } }
		public static int ShieldsCount { get { return WeaponBank.instance.shieldCount; } }

	}
}
