/*
 * A charged laser. A press spawns a charge effect; if the attack is still held when that effect's
 * animation is destroyed, the beam is shown, damage is set and looping sound starts. While firing,
 * cooldown drains from chargeDuration. Below the full-power portion, chargePercent falls with it,
 * scaling the beam's height and the shot's power, and at zero power the laser shuts down. When not
 * firing, cooldown refills at chargeTimeBonus times real time, and power is restored at
 * chargeDuration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class UltralaserWeapon : WeaponScript
	{
		[Header("Ultralaser")]
		public string chargeEffect = "UltraLaser-Debut";
		public GameObject ultralaser;
		public float chargeDuration = 6;
		public float chargeFullDurationPercent = 0.25f;

		UltralaserShot shot;
		float chargePercent;
		bool isFiringTheLaser;
		SpecialEffectScript effect;
		float cooldown;
		bool isReducing;
		float chargeTimeBonus;
		float damageBonus;

		public override void Start ()
		{
			base.Start ();

			this.ultralaser.gameObject.SetActive(false);
			this.cooldown = this.chargeDuration;
			this.chargePercent = 1;
			// chargeTimeBonus is a refill multiplier starting at 1; shooting-rate upgrades add to
			// it.
			this.chargeTimeBonus = 1;
		}

		public override void Update ()
		{
			base.Update ();

			// Example: with chargeDuration 6 and 0.25, the first 1.5 seconds of firing keep full
			// power and the next 4.5 fade it to zero.
			float fullDuration = chargeDuration * (1 - chargeFullDurationPercent);
			if (this.isFiringTheLaser)
			{
				if (this.cooldown > 0)
				{
					this.cooldown -= Time.deltaTime;
				}

				if (this.cooldown < fullDuration)
				{
					this.isReducing = true;
				}
			}
			else
			{
				float prev = this.cooldown;
				if (this.cooldown < chargeDuration)
				{
					this.cooldown += Time.deltaTime * chargeTimeBonus;
					if (this.cooldown >= this.chargeDuration)
					{
						this.cooldown = this.chargeDuration;
						this.isReducing = false;
						this.chargePercent = 1;
					}
				}
				float cooldownAnimationThreshold = this.chargeDuration - 0.75f;
				if (this.cooldown >= cooldownAnimationThreshold && prev < cooldownAnimationThreshold)
				{
					PlayCooldownAnimation = true;
				}
			}

			// isReducing stays set after firing stops, so chargePercent tracks cooldown during the
			// refill until cooldown reaches chargeDuration and resets it to 1.
			if (isReducing)
			{
				this.chargePercent = this.cooldown / fullDuration;
			}

			if (this.isFiringTheLaser)
			{
				if (this.chargePercent <= 0)
				{
					this.ShutdownLaser();
				}
				this.ultralaser.transform.localScale = new Vector3(1, this.chargePercent);
			}

			if (this.shot != null)
			{
				this.shot.power = this.chargePercent;
			}
		}

		void ShutdownLaser ()
		{
			this.isFiringTheLaser = false;
			this.ultralaser.gameObject.SetActive(false);
			if (this.effect != null)
			{
				SpecialEffectsBank.Remove(this.effect);
				this.effect = null;
			}

			SoundsBank.Stop("pw_ultralaser");
		}

		public override void StopWeapon ()
		{
			base.StopWeapon ();

			this.ShutdownLaser();
		}

		public override void OnStartAttack ()
		{
			this.effect = SpecialEffectsBank.Create(this.chargeEffect, this.transform.position, false, transform);
			if (this.effect != null)
			{
				// The charge effect is scaled by the current power, so a press on a half-drained
				// laser shows a smaller effect.
				this.effect.transform.localScale = Vector3.one * this.chargePercent;
				SimpleAnimator animator = this.effect.GetComponent<SimpleAnimator>();
				if (animator != null)
				{
					animator.OnDestruction += (GameObject e) =>
					{
						// The laser fires only if the button is still held when the charge
						// animation finishes.
						if (isAttacking)
						{
							isFiringTheLaser = true;

							this.ultralaser.gameObject.SetActive(true);
							if (shot == null)
							{
								shot = this.ultralaser.GetComponentInChildren<UltralaserShot>();
								// Damage is built from BaseDamage and the bonus so far the first
								// time the shot is found; later upgrades add to it directly.
								this.shot.damage = this.shot.BaseDamage + (this.shot.BaseDamage * this.damageBonus);
							}

							SoundsBank.PlayOneShot("pw_ultralaserOn", this.transform);
							SoundsBank.Play("pw_ultralaser", this.transform);
						}

						
						SpecialEffectsBank.Remove(this.effect);
						this.effect = null;
					};
				}
			}
		}

		public override void UpgradeDamages (float percent)
		{
			this.damageBonus += percent;
			if (this.shot != null)
			{
				this.shot.damage += this.shot.BaseDamage * percent;
			}
		}

		public override void UpgradeShootingRate (float percent)
		{
			this.chargeTimeBonus += percent;
		}

		public override int OnAttack ()
		{
			return 0;
		}

		public override void OnStopAttack ()
		{
			this.ShutdownLaser();
		}

		public override bool PlayAttackAnimation
		{
			get {
				return this.isFiringTheLaser;
			}
		}

		public override bool TriggerOnIsPressed
		{
			get {
				return true;
			}
		}

		public override bool CanAttack
		{
			get {
				return base.CanAttack;
			}
		}

		public override float CooldownUI
		{
			get {
				return cooldown / chargeDuration;
			}
		}

		public override bool BlinkUI
		{
			get {
				return this.isReducing;
			}
		}
	}
}
