/*
 * Switches a module weapon on and off. Once the related upgrade is owned, the module runs only
 * while player one's current weapon is in that upgrade's weapon class and controls are not locked.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Automatic weapon
    /// </summary>
    [RequireComponent (typeof (AutocannonWeapon))]
    public class PlayerModuleScript : MonoBehaviour 
    {
		#region Inner declarations
		private PlayerModuleWeapon wpn;

		public UpgradeType relatedUpgrade = UpgradeType.WeaponBulletBonus;
		#endregion
		#region Unity
		void Awake()
		{
			wpn = this.GetComponent<PlayerModuleWeapon>();
			// The weapon starts disabled, so the first Update that enables it goes through
			// Activate.
			wpn.enabled = false;
		}

		void Update() 
		{ 
			if(!UpgradesListScript.HasUpgrade(relatedUpgrade)) {
				return;
			}

			// The autocannon module must be silenced when the player's weapon is not thematically appropriate
			PlayerScript p = PlayerManagerScript.Player1;
			bool activate = (p.CurrentWeapon.weaponClass == Upgrade.GetWeaponClass(relatedUpgrade));
			activate &= ! p.ControlsLocked;
			// Activate or Deactivate is called only when the state changes, so attack start and
			// stop each run once per change.
			if(wpn.enabled != activate) {
				wpn.enabled = activate;
				if(activate) {
					wpn.Activate();
				} else {
					wpn.Deactivate();
				}
			}
		}
		#endregion
    }
}
