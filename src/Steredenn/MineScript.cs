using Fenrirex;
using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Mine launched with a charge-based speed that explodes near anything not sharing its tag and
	/// chains to nearby mines.
	/// </summary>
	public class MineScript : DestructableShotScript {
		[Header("Mine")]
		public float radius = 1f;

		// Private vars
		private bool activated;
		private SimpleAnimator animator;
		private MoveScript move;
		private BoxCollider2D col;
		private SpriteRenderer ren;
		private Vector2 colliderBaseSize;
		private int bulletLayer;

		public float Charge { get; set; }

		// Initialization
		protected override void Awake() {
			base.Awake();
			move = GetComponent<MoveScript>();
			animator = GetComponent<SimpleAnimator>();
			col = GetComponent<BoxCollider2D>();
			colliderBaseSize = col.size;
			ren = GetComponent<SpriteRenderer>();
			bulletLayer = LayerMask.NameToLayer("Bullets");

			// Default full charge gives the fastest launch unless a caller sets Charge before
			// Launch.
			this.Charge = 1f;
		}

		/// <summary>
		/// Launch the mine
		/// </summary>
		public void Launch() {
			// The bigger charge, the bigger the speed
			// Koef 1 => 1 + 8*1 => 9
			// Koef 0 => 1 + 8*0 => 1
			float finalSpeed = 1 + 8 * this.Charge;
			// Glide time grows with charge: charge 1 decelerates from 9 to 0 over 0.65 s, charge 0
			// from 1 to 0 over 0.5 s.
			float howLong = .5f + 0.15f * this.Charge;

			SoundsBank.Play(SoundsList.Mines, transform);
			StartCoroutine(
				Interpolators.Curve(
					Interpolators.EaseInCurve,
					finalSpeed, 0f, howLong,
					delegate(float step) {
						// The move component may be absent, so the speed curve only applies when
						// it exists.
						if (this.move != null) {
							this.move.speed = step;
						}
					},
					delegate {
						SoundsBank.Play(SoundsList.MinesBeep, transform);
					}
				)
			);
		}

		// Update is called once per frame
		void Update() {
			if (!activated) {
				// Look for allies or enemies nearby to explode
				Collider2D[] results = Physics2D.OverlapCircleAll(transform.position, radius);
				foreach (Collider2D result in results) {
					// Other bullets are ignored so passing shots do not set the mine off; only
					// objects with a different tag count.
					if (result.tag != tag && result.gameObject.layer != bulletLayer) {
						// Let's boom
						health.KillSelf();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Trigger the mine explosion
		/// </summary>
		public override void DestroyShotProperly(bool hit) {
			// The activated guard keeps chained damage from restarting the explosion on an already
			// triggered mine.
			if (!activated) {
				// Mark as already activated
				activated = true;

				// Play explosion animation
				animator.Play("load", true, true);
				// Play sound
				SoundsBank.Play(SoundsList.MinesLoad, transform);

				StartCoroutine(
					Interpolators.Curve(
						Interpolators.EaseInCurve,
						1, 1.75f, 0.2f,
						delegate(float step) {
							// The collider grows from 1x to 1.75x its base size over 0.2 s,
							// re-enabled each step in case it was turned off.
							col.enabled = true;
							col.size = colliderBaseSize * step;
						},
						null
					)
				);

				// Play sound
				SoundsBank.PlayOneShot(SoundsList.SpyMineOn, transform);

				// Create the explosion a bit after animation started
				StartCoroutine(
					Timer.Start(0.3f, delegate {
						SpecialEffectsBank.Create("ExplosionBig02", transform.position);
						// Damage is applied at the same moment as the explosion effect, 0.3 s
						// after triggering.
						DamageAOE();
						// Hide self
						this.ren.enabled = false;
						this.col.enabled = false;
						// Destroy
						StartCoroutine(
							Timer.Start(0.75f, delegate {
								base.DestroyShotProperly(hit);
							})
						);
					})
				);
			}
		}

		/// <summary>
		/// Damage enemies && allies in AOE
		/// </summary>
		private void DamageAOE() {
			Collider2D[] results = Physics2D.OverlapCircleAll(transform.position, radius);
			foreach (Collider2D damaged in results) {
				if (damaged.tag != tag) {
					// Use GetComponentInParent to make sure we have the damaged root object
					HealthScript hs = damaged.GetComponentInParent<HealthScript>();
					if (hs != null) {
						hs.Damage(damage, gameObject, damageType);
					}
				} else if (damaged.tag == tag && damaged.gameObject.layer == this.gameObject.layer) {
					// Make mines explode ALL TOGETHER
					MineScript thatMine = damaged.GetComponent<MineScript>();
					if (thatMine != null) {
						HealthScript hs = damaged.GetComponent<HealthScript>();
						if (hs != null) {
							hs.DamageDelay(0.025f, damage, gameObject, damageType);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draw AOE gizmo
		/// </summary>
		void OnDrawGizmosSelected() {
			Gizmos.DrawWireSphere(transform.position, radius);
		}

		/// <summary>
		/// Reset values
		/// </summary>
		internal override void Reset() {
			activated = false;
			ren.enabled = true;
			col.enabled = true;
			// Collider size must be restored because the explosion enlarged it.
			col.size = colliderBaseSize;
			animator.Reset();
			if (this.health != null) {
				// Health is refilled since the mine died to trigger its explosion.
				this.health.HealAll();
			}
			base.Reset();
		}
	}
}
