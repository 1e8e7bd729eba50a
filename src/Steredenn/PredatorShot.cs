/*
 * Homing missile that waits targetTime seconds, asks the EnemyTargeter for one target, turns
 * toward it over interpolationDuration, then tracks it directly while speeding up. The heading is
 * carried only by the Z rotation set each frame, with direction held at (1, 0). Reset restores
 * speed, targeting flags, trail and rotation so the object can be reused.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(MoveScript))]
	public class PredatorShot : ExplodableShotScript {
		[Header("Homing missile settings")]
		public GameObject trail;
		public float targetTime = 0.25f;
		public float interpolationDuration = 0.5f;
		public float speedBoostFactor = 5f;

		// Private vars
		EnemyTargeter targeter;
		HealthScript target;
		MoveScript move;
		bool hadTarget;
		bool trailAnimation;
		float targetAngle;
		private float currentAngle;
		/// <summary>
		/// Delay before targeting starts, set to targetTime by Reset.
		/// </summary>
		float stupidCooldown;
		private float baseSpeed;
		private float interpolationTime;
		private bool boosted;

		protected override void Start() {
			base.Start();
			move = GetComponent<MoveScript>();
			targeter = FindObjectOfType<EnemyTargeter>();
			baseSpeed = move.speed;
		}

		protected override void UpdateMe() {
			// Once per reset, the trail is activated and its X scale grows from 0 to 1 over one
			// second.
			if (!this.trailAnimation) {
				this.trailAnimation = true;
				this.trail.SetActive(true);

				StartCoroutine(
					Interpolators.Curve(
						Interpolators.EaseInCurve,
						0, 1, 1,
						delegate(float step) {
							this.trail.transform.localScale = new Vector3(step, 1, 1);
						},
						null
					)
				);
			}
			if (stupidCooldown > 0) {
				stupidCooldown -= Time.deltaTime;
			} else if (target == null && hadTarget == false) {
				if (targeter != null) {
					target = targeter.AcquireTarget(gameObject);
				}
				interpolationTime = interpolationDuration;
				targetAngle = GetTargetAngle();
			}
			if (target != null) {

				hadTarget = true;
				if (interpolationTime > 0) {
					interpolationTime -= Time.deltaTime;

					// Mathf.Lerp clamps its factor; with 0.25 s of 0.5 left, the angle is halfway
					// from 0 to targetAngle.
					this.currentAngle = Mathf.Lerp(
						0,
						targetAngle,
						1 - (interpolationTime / interpolationDuration)
					);
				} else {
					this.move.interpolateSpeed = false;

					// StartCoroutine needs an active object, hence the check. The curve raises
					// speed from baseSpeed to baseSpeed * (1 + speedBoostFactor) over 2 s; with a
					// base of 4 and a factor of 5, it ends at 24.
					if (this.gameObject.activeInHierarchy && !this.boosted) {

						// This branch runs every frame after the turn; the speed curve starts
						// once.
						this.boosted = true;
						StartCoroutine(
							Interpolators.Curve(
								Interpolators.EaseInCurve, 
								0, 1, 2f,
								delegate(float step) {
									this.move.speed = this.baseSpeed + (this.baseSpeed * (step * this.speedBoostFactor));
								},
								null
							)
						);
					}

					targetAngle = GetTargetAngle();
					currentAngle = targetAngle;
				}

				// Cheat
				if (Vector2.Distance(target.transform.position, transform.position) <= 0.1f) {
					// Within 0.1 units of the target, the missile detonates itself.
					DestroyShotProperly(true);
				}

				// An invalid target is dropped, and the missile keeps flying at its last angle.
				if (!target.IsValidTarget) {
					target = null;
				}
			}
			transform.rotation = Quaternion.identity;
			transform.Rotate(0.0f, 0.0f, currentAngle);
			move.direction = new Vector2(1f, 0f);
			base.UpdateMe();

		}

		float GetTargetAngle() {
			if (target != null) {

				// Convert from local to world space
				Vector3 normalized = Vector3.Normalize(target.transform.position - transform.position);

				// Get angle in radians
				float rads = Mathf.Atan2(normalized.y, normalized.x);

				// Convert to degrees
				float angle = rads * Mathf.Rad2Deg;

				// Return
				return angle;
			}

			// Without a target the angle is 0, which points along +X.
			return 0f;
		}

		internal override void Reset() {
			// move is fetched in Start, so a Reset that runs before Start leaves the speed
			// untouched.
			if (move != null) {
				this.move.speed = baseSpeed;
			}
			target = null;
			hadTarget = false;
			boosted = false;
			trailAnimation = false;
			stupidCooldown = targetTime;
			trail.SetActive(false);
			var currentTransform = this.transform;
			trail.transform.localScale = Vector3.zero;
			currentTransform.localScale = Vector3.one;
			currentTransform.rotation = Quaternion.identity;
			currentTransform.localScale = Vector3.one;
			currentAngle = 0f;
			base.Reset();
		}
	}
}
