using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Weapon the driller of which expands into an area of damages
	/// rather than simply riding a circle in a continuous manner.
	/// </summary>
	public class JawWeapon : DrillerWeapon {

		private int stopFrameWatchdog = 0;
		public override void OnStartAttack ()
		{
			if(CanAttack) {
				// Stamping the frame cancels any pending delayed stop from a previous release.
				stopFrameWatchdog = Time.frameCount;
				ResetVrille();
				base.OnStartAttack();
			}
		}

		public override void OnStopAttack ()
		{
			stopFrameWatchdog = Time.frameCount;
			int localWatchDog = stopFrameWatchdog;
			// The stop is delayed 0.45 seconds; it runs only if no newer start or stop changed the
			// stamp meanwhile.
			StartCoroutine(Timer.Start(0.45f, () => {
					if(this.stopFrameWatchdog == localWatchDog) {
						base.OnStopAttack();
					}
				}
			));
			// Short cooldown after release, independent of shootingRate.
			this.shootCooldown = 0.35f;
		}

		protected override void ResetCollider ()
		{
			// Collider shutdown is deferred 0.05 seconds so the last expanded pass can still
			// register hits.
			StartCoroutine(Timer.Start(0.05f, () => { 
				drillerCollider2d.enabled = false;
				vrilleInstance.DisableSubColliders();
				}
			));

		}

		protected override float ColliderTriggerTime { get { return 0.45f; } }
	}

}
