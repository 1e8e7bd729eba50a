/*
 * Sword variant of the drill shot: each impact shakes the camera and switches a "loaded" animation
 * to "fusion". At most once per EFFECTS_SPAWN_COOLDOWN, it also casts three rightward rays that
 * spawn sparks on enemy or neutral objects they cross. Bullets crossed by the rays are remembered,
 * so each one sparks only once until StopAttack clears the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class SwordShot : VrilleShot {
		public const float EFFECTS_SPAWN_COOLDOWN = 0.025f;

		[Header("Sword")]
		public int effectsPerHit = 4;

		float effectsCooldown;
		/// <summary>
		/// Bullet objects already sparked during the current attack.
		/// </summary>
		List<GameObject> hitObjects = new List<GameObject>();

		protected override void UpdateMe() {
			base.UpdateMe();
			if (effectsCooldown > 0) {
				effectsCooldown -= Time.deltaTime;
			}
		}

		public override void StopAttack() {
			base.StopAttack();
			this.hitObjects.Clear();
			this.effectsCooldown = 0;
		}

		protected override void PlayImpact() {
			CameraShaker.ShakeCamera(0.1f, 0.05f);
			if (effectsCooldown <= 0) {
				effectsCooldown = EFFECTS_SPAWN_COOLDOWN;
				Ray();
			}

			if (vrilleAnimator.Current.name == "loaded") {
				vrilleAnimator.Play("fusion");
			}
		}

		protected override void ChangeStopValues(StopMovingScript stop) {
			stop.SetValues(0f, 0.05f);
		}

		// Casts 3 rays forward from the drill, showing impact sparks
		void Ray() {
			// TOP
			Vector3 p = transform.position;
			// Rays start 0.75 units behind the center; the outer ones reach 1.35 units ahead and
			// the middle one reaches 1.65.
			p.x -= 0.75f;
			p.y += 0.35f;
			ParseRays(Physics2D.RaycastAll(p, Vector2.right, 2.1f));

			// BOT
			Vector3 p2 = transform.position;
			p2.x -= 0.75f;
			p2.y -= 0.35f;
			ParseRays(Physics2D.RaycastAll(p2, Vector2.right, 2.1f));

			// MIDDLE
			Vector3 p3 = transform.position;
			p3.x -= 0.75f;
			ParseRays(Physics2D.RaycastAll(p3, Vector2.right, 2.4f));
		}

		private void ParseRays(RaycastHit2D[] rays) {
			int bulletLayer = LayerMask.NameToLayer("Bullets");
			int specialBulletLayer = LayerMask.NameToLayer("BulletsEnemySpecial");
			foreach (RaycastHit2D hit in rays) {
				// Try mine sword to destroy objects
				// And sparks only to ONE object to avoid too many sparks
				bool alreadySparked = false;
				// Only bullets are deduplicated; other colliders can spark from every ray that
				// crosses them.
				if (hit.collider.gameObject.layer == bulletLayer || hit.collider.gameObject.layer == specialBulletLayer) {
					if (!hitObjects.Contains(hit.collider.gameObject)) {
						hitObjects.Add(hit.collider.gameObject);
					} else {
						alreadySparked = true;
					}
				}
				if (!alreadySparked) {
					SpawnEffect(hit, hit.transform);
				}
			}
		}

		void SpawnEffect(RaycastHit2D hit, Transform t) {
			if (t.gameObject.tag == "Enemy" || t.gameObject.tag == "Neutral") {

				// Sparks are scattered around the hit point within the bounds given to
				// RandomEx.GetVector2.
				var pos = hit.point + 
					RandomEx.GetVector2(-0.1f, 0.6f, -0.15f, 0.15f);
					

				SpecialEffectsBank.Create("ImpactSword", pos);
			}
		}
	}
}
