/*
 * Drill shot that reacts to each damaging contact. GetDamages starts a 0.2 s contact window with
 * particles and an "impact" animation, slows the target through StopMovingScript, blocks the
 * player's movement on the sides set in Start, and plays a hit sound at most every 0.1 s. UpdateMe
 * ends the window and restores the "loaded" animation at the same frame. Subclasses change
 * blocking, impact effects and stop values through the virtual hooks.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class VrilleShot : ShotScript {
		public float blockSpeedPercent = 0.2f;

		protected PlayerScript player;
		protected SimpleAnimator vrilleAnimator;
		protected ParticleSystem[] particles;

		protected int frame;
		protected bool contact;
		protected float contactCooldown;
		protected string previousAnim;
		protected float hitCooldown;

		protected bool blockLeft;
		protected bool blockRight;
		protected bool blockTop;
		protected bool blockBot;

		protected override void Start() {
			base.Start();
			this.player = PlayerManagerScript.Player1;
			vrilleAnimator = GetComponent<SimpleAnimator>();
			particles = GetComponentsInChildren<ParticleSystem>();
			EnableParticles(false);

			// Blockings (by default, just front blocking)
			blockLeft = false;
			// By default every side except left is blocked; subclasses may change these after
			// base.Start.
			blockRight = true;
			blockTop = true;
			blockBot = true;

			DisableSubColliders();
		}

		protected override void UpdateMe() {
			base.UpdateMe();

			if (this.contact) {
				if (contactCooldown > 0f) {
					this.contactCooldown -= Time.deltaTime;
				} else {
					this.contact = false;
					EnableParticles(false);
					// The frame is carried over so the loop continues instead of restarting.
					if (vrilleAnimator.Current.name == "impact") {
						// Keep playing where animation was during impact
						this.frame = vrilleAnimator.Frame;
						vrilleAnimator.Play("loaded");
						vrilleAnimator.Frame = frame;
					}
				}
			}

			if (hitCooldown > 0f) {
				this.hitCooldown -= Time.deltaTime;
			}
		}

		public override float GetDamages(GameObject g) {
			float dmg = base.GetDamages(g);
			// Zero damage triggers none of the contact effects.
			if (dmg > 0f) {
				this.contact = true;
				this.contactCooldown = 0.2f;
				PlayImpact();

				StopMovingScript stop = g.AddOrGetComponent<StopMovingScript>();
				ChangeStopValues(stop);
				stop.Reset();

				if (this.player != null) {
					this.player.StopMovements(blockTop, blockRight, blockBot, blockLeft, blockSpeedPercent);
				}

				if (hitCooldown <= 0) {
					hitCooldown = 0.1f;
					SoundsBank.PlayOneShot(SoundsList.WeaponDrillerHit, transform);
				}
			}
			return dmg;
		}

		public virtual void UpgradeDamages(float percent) {
			// Additive on BaseDamage: with BaseDamage 10, two calls with 0.2 add 4 in total.
			this.damage += this.BaseDamage * percent;
		}

		public virtual void DisableSubColliders() {
		}

		public virtual void StopAttack() {
			if (hitsPerEnemy != null) {
				this.hitsPerEnemy.Clear();
			}
		}

		void OnDisable() {
			this.contact = false;
			// OnDisable can run before Start has filled particles.
			if (particles != null) {
				EnableParticles(false);
			}
		}

		protected virtual void PlayImpact() {
			EnableParticles(true);
			if (vrilleAnimator.Current.name == "loaded") {
				this.frame = vrilleAnimator.Frame;
				vrilleAnimator.Play("impact");
				vrilleAnimator.Frame = frame;
			}
		}

		protected virtual void ChangeStopValues(StopMovingScript stop) {
			stop.SetDefaultValues();
		}

		protected void EnableParticles(bool enabled) {
			// Needs Start to have run, since particles is null before then.
			foreach (ParticleSystem p in particles) {
				p.gameObject.SetActive(enabled);
			}
		}
	}
}
