/*
 * Drives every LauncherScript on this object and its children as one weapon. Awake initializes
 * each launcher and leaves it deactivated. Starting an attack activates them, each attack sums the
 * shots they fire, and stopping resets and deactivates them. The status flags combine the
 * launchers with OR, while the UI values come from the first launcher only.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class LauncherWeaponScript : WeaponScript 
	{
		[Header("Launcher")]
		public bool oneShotPerPress = false;

		protected LauncherScript[] launchers;

		/// <summary>
		/// Set after a shot is fired and cleared on stop; with oneShotPerPress it blocks further
		/// shots until the press ends.
		/// </summary>
		protected bool hasAttacked = false;

		protected virtual void Awake()
		{
			launchers = GetComponentsInChildren<LauncherScript>();

			foreach(var l in launchers)
			{
				l.Initialize(this);
				l.Activated = false;
			}
		}

		public override int OnAttack()
		{
			int l = 0;

			if(enabled)
			{
				foreach(var launcher in launchers)
				{
					if(launcher != null)
					{
						l += launcher.Attack();
					}
				}
			}

			// Only an attack that actually produced shots counts toward the one-shot-per-press
			// limit.
			if(l > 0) 
				hasAttacked = true;

			return l;
		}

		public override void OnStartAttack()
		{
			foreach(var launcher in launchers)
			{
				if(launcher != null)
				{
					launcher.Activated = true;
					launcher.StartAttack();
				}
			}
		}

		public override void OnStopAttack()
		{
			foreach(var launcher in launchers)
			{
				if(launcher != null)
				{
					launcher.StopAttack();
					launcher.Activated = false;
				}
			}

			hasAttacked = false;
		}

		public override void UpgradeDamages(float percent)
		{
			foreach(var launcher in launchers)
			{
				if(launcher != null)
				{
					launcher.DamagesBonus += percent;
				}
			}
		}

		public override void UpgradeShootingRate(float percent)
		{
			foreach(var launcher in launchers)
			{
				if(launcher != null)
				{
					// Each upgrade subtracts a share of the base rate, so the steps add up
					// linearly. For example, a base of 0.25 upgraded twice by 0.1 gives 0.225 and
					// then 0.2, and the rate never goes below 0.01.
					launcher.shootingRate -= launcher.BaseShootingRate * percent;
					launcher.shootingRate = Mathf.Max(0.01f, launcher.shootingRate);
				}
			}
		}

		public override bool CanAttack
		{
			get
			{
				// The OneShotPerPressConstraint upgrade lifts the one-shot limit here; without it,
				// a second shot in the same press is refused.
				if(!UpgradesListScript.HasUpgrade(UpgradeType.OneShotPerPressConstraint) && oneShotPerPress && hasAttacked)
					return false;

				bool can = false;

				foreach(var launcher in launchers)
				{
					can |= launcher.CanAttack;
				}

				return can;
			}
		}

		public override bool PlayAttackAnimation
		{
			get
			{
				bool p = false;

				foreach(var launcher in launchers)
				{
					p |= launcher.PlayAttackAnimation;
				}

				return p;
			}
		}
		
		public override bool PlayCooldownAnimation
		{
			get
			{
				bool p = false;
				
				foreach(var launcher in launchers)
				{
					p |= launcher.PlayCooldownAnimation;
				}
				
				return p;
			}

			set
			{
				foreach(var launcher in launchers)
				{
					launcher.PlayCooldownAnimation = value;
				}
			}
		}

		public override float CooldownUI
		{
			get
			{
				if(launchers == null || launchers.Length == 0)
					return 0f;
				
				return launchers[0].CooldownUI;
			}
		}

		public override bool BlinkUI
		{
			get
			{
				if(launchers == null || launchers.Length == 0)
					return false;
				
				return launchers[0].BlinkUI;
			}
		}

		public override bool TriggerOnIsPressed
		{
			get
			{
				// With the upgrade, every class other than Contact and Shield fires while the
				// button is held; the HasUpgrade call returned inside this branch is always true.
				if(UpgradesListScript.HasUpgrade(UpgradeType.OneShotPerPressConstraint) && weaponClass != WeaponClass.Contact && weaponClass != WeaponClass.Shield)
					return UpgradesListScript.HasUpgrade(UpgradeType.OneShotPerPressConstraint);

				return !oneShotPerPress;
			}
		} 
	}
}
