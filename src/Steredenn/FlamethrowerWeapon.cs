/*
 * Switches between the flamethrower's two cannon objects with the attack. Both start disabled in
 * Awake; each press enables one of them, and releasing disables it.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// The Flamethrower weapon (projection de napalm)
	/// </summary>
	public class FlamethrowerWeapon : LauncherWeaponScript 
	{
		#region Inner declarations
		/// <summary>
		/// The intern object occuring the shooting
		/// </summary>
		[Header("Flamethrower")]
		public FlamethrowerCannon baseCannon;

		public FlamethrowerCannon upgradedCannon;

		private FlamethrowerCannon currentCannon = null;
		#endregion


		#region Unity
		protected override void Awake ()
		{
			baseCannon.Disable();
			upgradedCannon.Disable();
			base.Awake ();
		}
		#endregion

		#region Events
		public override void OnStartAttack ()
		{
			base.OnStartAttack ();

			// The upgrade is checked on every press, so a heavy bonus picked up later applies from
			// the next press onward.
			if(UpgradesListScript.HasUpgrade(UpgradeType.WeaponHeavyBonus)) {
				currentCannon = upgradedCannon;
			} else {
				currentCannon = baseCannon;
			}
			currentCannon.Enable();
		}
		public override void OnStopAttack ()
		{
			base.OnStopAttack ();
			// Null when no attack was started, so a stop without a matching start only runs the
			// base behavior.
			if(currentCannon != null) {
				currentCannon.Disable();
				currentCannon = null;
			}
		}
		#endregion
	}
}
