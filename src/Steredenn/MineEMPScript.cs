using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Proximity mine that, once triggered, repeatedly stalls every ship in its radius and slows
	/// the player once.
	/// </summary>
	public class MineEMPScript : DestructableShotScript {
		public const float EMP_PLAYER_REDUCTION_PERCENT = 0.65f;
		private const float INTERPOLATION_DURATION = 0.5f;
		[Header("Mine EMP")]
		public float empRadius = 0.75f;
		public float empDuration = 1f;

		// Private vars
		PlayerScript player;
		bool activated;
		bool slowOn;
		SimpleAnimator animator;
		Collider2D col;
		SpriteRenderer ren;
		bool playerHit = false;

		// Initialization
		protected override void Awake() {
			base.Awake();
			player = PlayerManagerScript.Player1;
			animator = GetComponent<SimpleAnimator>();
			col = GetComponent<Collider2D>();
			ren = GetComponent<SpriteRenderer>();
		}

		protected override void Start() {
			animator.Play("load");
			base.Start();
		}

		// Update is called once per frame
		void Update() {
			// Proximity only triggers while not activated, so KillSelf is not repeated during the
			// explosion delay.
			if (player != null && !activated) {
				// If player nearby, let it explode ALL YOUR POOR SOULS
				float distanceToPlayer = Vector3.Distance(player.transform.position, transform.position);
				if (distanceToPlayer <= this.empRadius) {
					this.health.KillSelf();
				}
			}
		}

		/// <summary>
		/// Trigger the mine explosion
		/// </summary>
		public override void DestroyShotProperly(bool hit) {
			// The activated guard makes repeated kills (proximity plus damage) run the explosion
			// sequence only once per life.
			if (!activated) {
				// Mark as already activated
				activated = true;

				// Play explosion animation
				animator.Play("attack", true, true);
				// Play sound
				SoundsBank.PlayOneShot(SoundsList.SpyMineOn, transform);

				// Create the explosion a bit after animation started
				StartCoroutine(
					Timer.Start(0.3f, delegate {
						SpecialEffectsBank.Create("ExplosionSmall-EMP", transform.position);
						// Hide self
						this.ren.enabled = false;
						this.col.enabled = false;

						// Slow nearby ships
						this.slowOn = true;
						StartCoroutine(SlowNearbyShips());

						// Destroy
						StartCoroutine(
							Timer.Start(0.75f, delegate {
								// Clearing slowOn ends the SlowNearbyShips loop at its next pass
								// before the shot is released.
								this.slowOn = false;
								base.DestroyShotProperly(hit);
							})
						);
					})
				);
			}
		}

		/// <summary>
		/// Scans every 0.25 s while slowOn is set; stop values are refreshed on each pass, so ships
		/// stay stalled for the whole 0.75 s window.
		/// </summary>
		private IEnumerator SlowNearbyShips() {
			while (this.slowOn) {
				Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, empRadius);
				foreach (Collider2D damaged in colliders) {
					MoveScript ms = damaged.GetComponent<MoveScript>();
					if (ms != null) {
					}

					// Stop all Enemies && Player
					BehaviorScript bs = damaged.GetComponent<BehaviorScript>();
					if (bs != null) {
						StopMovingScript stop = damaged.gameObject.AddOrGetComponent<StopMovingScript>();
						stop.SetValues(0.25f, empDuration);
					}

					// Reduce player speed
					if (!playerHit) {
						PlayerScript player = damaged.GetComponent<PlayerScript>();
						if (player != null) {
							player.StopMovement();
							player.ReduceSpeed(empDuration, EMP_PLAYER_REDUCTION_PERCENT, INTERPOLATION_DURATION);
							// Play impact sound
							SoundsBank.PlayOneShot(SoundsList.PlayerEmp, transform);
							// Can only hit ONE time
							playerHit = true;
						}
					}
				}

				// Pause
				yield return new WaitForSeconds(0.25f);
			}
		}

		/// <summary>
		/// Draw radius gizmo
		/// </summary>
		void OnDrawGizmosSelected() {
			Gizmos.DrawWireSphere(transform.position, empRadius);
		}

		/// <summary>
		/// Reset values
		/// </summary>
		internal override void Reset() {
			// Restores every flag and the hidden renderer and collider so a recycled mine can
			// trigger again.
			activated = false;
			ren.enabled = true;
			col.enabled = true;
			slowOn = false;
			playerHit = false;
			animator.Reset();
			base.Reset();
		}
	}
}
