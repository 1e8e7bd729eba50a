/*
 * Catches incoming reflectable shots on the shield, holds copies of them in place and launches
 * them later. OnShotCollision is reached through the base trigger handler. It spawns a copy with
 * CreateBullet only while parent.Cooldown is positive, then parents that copy to the shield with
 * its collider and mover turned off. Update keeps each held copy at its recorded offset, and
 * ReleaseTheKraken re-enables the copies, detaches them and empties the dictionary.
 */
using System;
using System.Collections.Generic;
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class BulletCatcherShieldScript : GenericPlayerShieldScript {
		public BulletCatcherShieldWeapon parent;

		/// <summary>
		/// Held copies, each mapped to its offset from the shield at the moment it was caught.
		/// </summary>
		private Dictionary<ShotScript, Vector2> readyToShootBullets = new Dictionary<ShotScript, Vector2>();

		void Awake() {
		}

		protected override void OnShotCollision(ShotScript s) {
			// Non spawn bullet
			if (s.canBeReflected && parent.Cooldown > 0f) {
				BulletScript bs = s.GetComponent<BulletScript>();
				if (bs != null && bs.Bullet != null) {
					// Treats Direction as radians and adds a quarter turn: a Direction of 0 gives
					// an angle of 90 and, on the next line, a direction of (0, 1).
					float angle = (bs.Bullet.Direction * 180 / (float)Math.PI) + 90f;
					Vector2 direction = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
					ShotScript created = this.CreateBullet(s.damage, s.transform.position, direction, angle);
					if (created != null) {
						created.transform.parent = this.transform;
						created.GetComponent<Collider2D>().enabled = false;
						MoveScript move = created.GetComponent<MoveScript>();
						move.enabled = false;
						this.readyToShootBullets.Add(created, created.transform.position - transform.position);
					}
				}
			}
			// The incoming shot is destroyed whether or not a copy was made.
			s.DestroyShotProperly(true);
		}

		/// <summary>
		/// Update (parented) positions
		/// </summary>
		void Update() {
			foreach (ShotScript s in this.readyToShootBullets.Keys) {
				s.transform.localPosition = this.readyToShootBullets[s];
			}
		}

		public void ReleaseTheKraken() {
			foreach (ShotScript s in this.readyToShootBullets.Keys) {
				MoveScript move = s.GetComponent<MoveScript>();
				move.enabled = true;
				s.GetComponent<Collider2D>().enabled = true;
				s.transform.parent = null;
			}
			this.readyToShootBullets.Clear();
		}
	}
}
