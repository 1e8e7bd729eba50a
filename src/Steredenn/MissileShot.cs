/*
 * Missile that switches to the "Neutral" tag and "Elements" layer once timeBeforeTagChange seconds
 * have passed after Reset, and goes back to its starting tag and layer on the next Reset. When
 * destroyed, it plays the explosion sound and effects only if it is visible or was actually hit.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class MissileShot : DestructableShotScript {
		// When the missile is launched, it can't explode on its owner
		// Change tag after cooldown
		public float timeBeforeTagChange = 2;

		// Private vars
		private float cooldown;
		private string startTag;
		private int startLayer;

		// Init vars
		protected override void Start() {
			base.Start();

			// Captured in Start, so a Reset that runs before Start skips restoring them.
			this.startTag = tag;
			this.startLayer = gameObject.layer;
		}

		protected override void UpdateMe() {
			base.UpdateMe();

			// A timeBeforeTagChange of zero or less leaves the tag unchanged for good.
			if (cooldown > 0) {
				cooldown -= Time.deltaTime;
				if (cooldown <= 0) {
					tag = "Neutral";
					gameObject.layer = LayerMask.NameToLayer("Elements");
				}
			}
		}

		internal override void Reset() {
			base.Reset();
			this.cooldown = this.timeBeforeTagChange;
			if (!string.IsNullOrEmpty(this.startTag)) {
				this.tag = this.startTag;
				this.gameObject.layer = this.startLayer;
			}
		}

		public override void DestroyShotProperly(bool hit) {
			// Guards against playing the effects twice.
			if (!this.isDestroying) {
				// Make sure missile is really dead
				if (this.SpriteRenderer.isVisible || hit) {
					SoundsBank.PlayOneShot(SoundsList.MissileExplose, transform);
					SpecialEffectsBank.Create("BossDestroyer-MissileFire", transform.position);
					SpecialEffectsBank.Create("ExplosionSmall01", transform.position);
				}
				base.DestroyShotProperly(hit);
			}
		}
	}
}
