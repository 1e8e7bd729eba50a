/*
 * Missile that starts at initialSpeed and, after startDelay seconds, plays a sound and switches to
 * finalSpeed, then explodes over a radius. OnEnable and Reset both restore initialSpeed with
 * interpolateSpeed on, and OnEnable also schedules the boost.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(MoveScript))]
	public class MissileBoostShot : ExplodableShotScript {
		[Header("Missile")]
		public float initialSpeed;
		public string propulsionStartedSound;
		public float finalSpeed = 10;
		public bool rotate;
		public float startDelay = 0.3f;

		// Private values
		MoveScript movement;

		// Init vars
		private void OnEnable() {
			movement = GetComponent<MoveScript>();
			// Init with slow speed
			movement.interpolateSpeed = true;
			movement.speed = this.initialSpeed;
			StartPropulsion();
		}

		protected override void UpdateMe() {
			base.UpdateMe();
			// Vector2.Angle is unsigned (0 to 180), so the sign of direction.y decides up or down:
			// a direction of (0, -1) gives -90 degrees.
			if (rotate) {
				// Set rotation depending of direction
				transform.rotation = Quaternion.Euler(0, 0, Vector2.Angle(new Vector2(1, 0), movement.direction) * Mathf.Sign(movement.direction.y));
			}
		}

		private void StartPropulsion() {
			StartCoroutine(Timer.Start(startDelay, delegate {
				SoundsBank.PlayOneShot(this.propulsionStartedSound, this.transform);
				this.movement.speed = this.finalSpeed;
			}));
		}

		protected override void ExecuteExplosions() {
			// Every collider within radius of the missile is passed to the base explosion.
			Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, this.radius);
			ExecuteExplosion(colliders, damage, true, 0.42f);
		}

		internal override void Reset(GameObject prefabModel) {
			base.Reset(prefabModel);
			movement.interpolateSpeed = true;
			movement.speed = this.initialSpeed;
		}
	}
}
