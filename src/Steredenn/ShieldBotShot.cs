/*
 * Bot that targets the nearest player and, instead of firing, turns its shield on at the first
 * Shoot. At that point it drops its Player tags, enables the shield collider and stops taking
 * damage, while each Shoot still spends one ammo. Unloading turns the shield collider off.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class ShieldBotShot : BotsShot {
		[Header("Bots: shield")]
		public ShieldBotShieldScript shield;

		private bool shieldEnabled = false;

		protected override void Awake() {
			launchDistanceBonus += 0.4f;
			base.Awake();
		}

		protected override void UpdateMe() {
			isRotating = true;
			if (currentTarget == null) {
				if (PlayerManagerScript.NearestPlayer != null) {
					currentTarget = PlayerManagerScript.NearestPlayer.Health;
				}
			}
			base.UpdateMe();
		}

		protected override Vector2 Shoot() {
			if (!shieldEnabled) {
				tag = "Untagged";
				shield.tag = "Untagged";
				shieldEnabled = true;
				shield.Enable();
				health.allowDamages = false;
			}
			ammoLeft -= 1;
			// Returns a zero vector because no projectile is fired.
			return Vector2.zero;
		}

		protected override void UnloadAnimation() {
			shield.Disable();
			base.UnloadAnimation();
		}

		internal override void Reset() {
			base.Reset();
			transform.rotation = Quaternion.identity;
			// Reset restores the Player tags, the shield state and the damage that Shoot
			// removed.
			this.tag = "Player";
			shield.tag = "Player";
			shieldEnabled = false;
			health.allowDamages = true;
			this.animator.Play("off");
			animator.Play("load");
		}

		void OnTriggerEnter2D(Collider2D c) {
			animator.Play("hit");
		}

		void OnCollisionEnter2D(Collision2D c) {
			animator.Play("hit");
		}
	}
}
