/*
 * Base for player modules: a launcher weapon that finds its owning player and maps Activate and
 * Deactivate onto attack start and stop.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Automatic weapon module
    /// </summary>
    public class PlayerModuleWeapon : LauncherWeaponScript
    {
		#region Inner declarations
		protected PlayerScript player;
        #endregion

        #region Unity
        protected override void Awake ()
		{
			base.Awake ();
			player = GetComponentInParent<PlayerScript>();
		}

		public virtual void Activate()
		{
			OnStartAttack();
		}
		public virtual void Deactivate()
		{
			OnStopAttack();
		}
		#endregion
    }
}
