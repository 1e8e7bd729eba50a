/*
 * A shield whose expiry only disables its collider. When the attack stops, it tells its catcher to
 * release before the base shield lowers itself, and the UI blinks once duration is empty.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class BulletCatcherShieldWeapon : GenericShieldWeapon
	{
		public BulletCatcherShieldScript catcher;

		protected override void CooldownOver ()
		{
			shieldCollider2d.enabled = false;
		}

		public override void OnStopAttack ()
		{
			this.catcher.ReleaseTheKraken();

			base.OnStopAttack ();
		}
			
		public float Cooldown
		{
			get
			{
				return this.duration;
			}
		}

		public override bool BlinkUI
		{
			get {
				return this.duration <= 0;
			}
		}
	}
}
