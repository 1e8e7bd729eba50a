/*
 * Shield that plays a hit animation on each foreign shot and, for reflectable ones, spawns a new
 * shot at the impact point heading along parent.Direction.
 */
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class ReflectorShieldScript : GenericPlayerShieldScript {
		public ReflectorShieldWeapon parent;
		public SimpleAnimator animator;

		void Awake() {
			animator = GetComponent<SimpleAnimator>();
		}

		protected override void OnShotCollision(ShotScript s) {
			animator.Play("hit");
			// Non spawn bullet
			if (s.canBeReflected) {
				Vector2 position = s.transform.position;
				
				// Angle
				float angle = Vector3.Angle(new Vector3(1, 0), parent.Direction);
				// Vector3.Angle is unsigned, so a downward Direction such as (0, -1) becomes -90.
				if (parent.Direction.y < 0) {
					angle = -angle;
				}
				CreateBullet(s.damage, position, parent.Direction, angle);
			}

			// Shots with destroyOnHit off are left alive.
			if (s.destroyOnHit) {
				s.DestroyShotProperly(true);
			}
		}
	}
}
