/*
 * Base for player shields: trigger contacts from shots tagged differently from the shield go to
 * OnShotCollision, which by default just destroys the shot. Subclasses override that hook and use
 * CreateBullet to spawn a shot with the shield's tag, whose prefab depends on damage.
 */
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Generic shield script
	/// </summary>
	public class GenericPlayerShieldScript : MonoBehaviour {
		public GameObject bullet1Prefab;
		public GameObject bullet2Prefab;
		public GameObject bullet3Prefab;

		protected virtual void OnTriggerEnter2D(Collider2D c) {
			ShotScript s = c.GetComponent<ShotScript>();
			if (s != null) {
				// Shots that share the shield's tag, including ones this shield spawned, are
				// ignored.
				if (s.tag != tag) {
					OnShotCollision(s);
				}
			}
		}

		protected virtual void OnShotCollision(ShotScript s) {
			// Default = dont care
			s.DestroyShotProperly(true);
		}

		/// <summary>
		/// Create a bullet
		/// </summary>
		protected ShotScript CreateBullet(float dmg, Vector2 position, Vector2 direction, float angle) {
			GameObject overallBullet = null;

			// We choose the bullet based on our damage
			ShotScript shotBullet = null;
			// Damage of 1 or less uses bullet1Prefab, above 1 up to 2 uses bullet2Prefab, and
			// anything higher uses bullet3Prefab; for example, 1.5 picks the second.
			if (dmg <= 1f) {
				overallBullet = Instantiate<GameObject>(this.bullet1Prefab);

			} else if (dmg <= 2f) {
				overallBullet = Instantiate<GameObject>(this.bullet2Prefab);

			} else {
				overallBullet = Instantiate<GameObject>(this.bullet3Prefab);
			}
			overallBullet.tag = this.tag;
			overallBullet.transform.position = position;
			// The sprite is turned 180 degrees from the given angle.
			overallBullet.transform.rotation = Quaternion.Euler(0, 0, angle + 180f);
			shotBullet = overallBullet.GetComponent<ShotScript>();

			// Move
			MoveScript move = overallBullet.GetComponent<MoveScript>();
			move.direction = direction;
			return shotBullet;
		}
	}
}
