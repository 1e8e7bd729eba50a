/*
 * Shows the gatling sprite while the weapon is equipped and hides it otherwise. Each press plays a
 * load animation and keeps a loaded pose, releasing plays unload, and each call that really fires
 * plays the attack animation.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// The Gatling weapon (canon furet)
	/// </summary>
	public class GatlingWeapon : LauncherWeaponScript 
	{
		#region Inner declarations
		/// <summary>
		/// The intern object occuring the shooting
		/// </summary>
		[Header("Gatling")]
		public GameObject gatlingSprite;

		// Deals with the gatling animations
		public SimpleAnimator gatlingAnimator;

		#endregion
	

		#region Unity
		public override void Start ()
		{
			base.Start ();
			gatlingSprite.SetActive(false);
		}
		public override void StartWeapon ()
		{
			base.StartWeapon ();
			gatlingSprite.SetActive(true);
		}
		public override void StopWeapon ()
		{
			base.StopWeapon ();
			gatlingSprite.SetActive(false);
		}
		#endregion
		#region Attack
		public override void OnStartAttack ()
		{
			base.OnStartAttack ();
			// Shown here too, so starting an attack also displays the cannon if it was hidden.
			gatlingSprite.SetActive(true);
			gatlingAnimator.Play("load");
			gatlingAnimator.SetDefault("loaded");
		}
		public override void OnStopAttack ()
		{
			base.OnStopAttack ();
			gatlingAnimator.Play("unload");
			gatlingAnimator.RestoreDefault();
		}

		public override int OnAttack ()
		{
			int shotCount = base.OnAttack ();
			// The attack animation plays only when the base launcher reported at least one shot;
			// calls that fire nothing leave the animation as it is.
			if(shotCount > 0) {
				gatlingAnimator.Play("attack", false, true);
			}
			return shotCount;
		}
		#endregion
	}
}
