/*
 * A plasma gun with a heat gauge. cooldown starts at maxDuration and drains while attacking. At
 * zero, Overload stops the attack, slows the first player and disables the gun until the gauge
 * refills. Out of attack, the gauge refills 1.75 times faster than real time, and reaching full
 * re-enables the gun, hides both heat sprites and removes the vapour effect. Each frame, heat (1
 * minus the gauge ratio) lowers the first launcher's shootingRate and brightens the heat sprites.
 * Start must run before Update, which reads cannon and baseRate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class PlasmaGunWeapon : LauncherWeaponScript
	{
		const float SLOW_MOVEMENT_PERCENT = 0.6f;
		const float SLOW_MOVEMENT_DURATION = 0.5f;
		const float INTERPOLATION_DURATION = 0.35f;
		const float BONUS_RELOADING = 1.75f;
		const float ATTACK_PENALTY = 0.4f;

		[Header("Plasma Gun")]
		public string overloadEffect = "ExplosionSmall-EMP";
		public float maxDuration = 5;
		public SpriteRenderer surchauffeSprite;
		public SpriteRenderer surchauffeSprite2;

		float cooldown;
		bool isDisabled;
		LauncherScript cannon;
		float baseRate;

		SpecialEffectScript vapeurEffect;

		protected override void Awake()
		{
			base.Awake();

			// Color.white * 0 also zeroes alpha, so both heat sprites start fully transparent.
			this.surchauffeSprite.color = Color.white * 0;
			this.surchauffeSprite2.color = Color.white * 0;
		}

		public override void Start ()
		{
			base.Start ();

			this.cooldown = this.maxDuration;
			this.cannon = this.launchers[0];
			this.baseRate = cannon.shootingRate;
		}

		public override void Update ()
		{
			base.Update ();

			if (this.isAttacking && !this.isDisabled)
			{
				if (this.cooldown > 0)
				{
					this.cooldown -= Time.deltaTime;
				}
				if (this.cooldown <= 0)
				{
					Overload();
				}
			}
			else
			{
				float prev = this.cooldown;
				if (this.cooldown < maxDuration)
				{
					// From empty with the default maxDuration of 5, a full refill takes 5 / 1.75 ≈
					// 2.9 seconds.
					this.cooldown += Time.deltaTime * BONUS_RELOADING;
					if (this.cooldown >= this.maxDuration)
					{
						this.cooldown = this.maxDuration;
						this.isDisabled = false;
						this.surchauffeSprite.color = Color.white * 0;
						this.surchauffeSprite2.color = Color.white * 0;
						if (vapeurEffect != null)
						{
							SpecialEffectsBank.Remove(vapeurEffect);
						}
					}
				}

				float cooldownAnimationThreshold = this.maxDuration - 0.75f;
				// Fires once, on the frame the gauge crosses 0.75 below full.
				if (this.cooldown >= cooldownAnimationThreshold && prev < cooldownAnimationThreshold)
				{
					PlayCooldownAnimation = true;
				}
			}

			float heatPercent = 1 - (this.cooldown / this.maxDuration);
			// Example: at full heat the rate becomes half of baseRate; at half heat, three
			// quarters of it.
			this.cannon.shootingRate = baseRate + (-baseRate * 0.5f * heatPercent);
			// While disabled, the first sprite is not updated and keeps its last colour until the
			// refill makes it transparent.
			if (!this.isDisabled) {
				this.surchauffeSprite.color = Color.white * (0.5f + 0.5f * heatPercent);
			}
			this.surchauffeSprite2.color = Color.white * (heatPercent);
		}

		void Overload()
		{
			// Only the attack stops: the weapon stays in use, with its heat gauge shown.
			this.StopAttack();
			SpecialEffectsBank.Create(this.overloadEffect, this.transform.position, false, this.transform);

			PlayerScript player = PlayerManagerScript.Player1;
			if (player != null)
			{
				player.ReduceSpeed(SLOW_MOVEMENT_DURATION, SLOW_MOVEMENT_PERCENT, INTERPOLATION_DURATION);
			}

			this.isDisabled = true;
			vapeurEffect = SpecialEffectsBank.Create("PlasmaGun-Vapeur", surchauffeSprite.transform.position, false, surchauffeSprite.transform);
		}

		public override void OnStartAttack ()
		{
			// Each new press costs 0.4 of gauge, but only when more than that remains, so a press
			// alone never empties it.
			if (this.cooldown > ATTACK_PENALTY && !this.isDisabled)
			{
				this.cooldown -= ATTACK_PENALTY;
			}
			base.OnStartAttack();
		}

		public override void StartWeapon ()
		{
			base.StartWeapon ();

			this.surchauffeSprite.gameObject.SetActive(true);
			this.surchauffeSprite2.gameObject.SetActive(true);
		}

		public override void StopWeapon ()
		{
			this.surchauffeSprite.gameObject.SetActive(false);
			this.surchauffeSprite2.gameObject.SetActive(false);
			
			base.StopWeapon ();
		}

		public override bool CanAttack
		{
			get {
				return base.CanAttack && !isDisabled;
			}
		}

		public override float CooldownUI
		{
			get {
				return this.cooldown / this.maxDuration;
			}
		}

		public override bool BlinkUI
		{
			get {
				return this.isDisabled;
			}
		}

		public override bool PlayAttackAnimation
		{
			get {
				return false;
			}
		}
	}
}
