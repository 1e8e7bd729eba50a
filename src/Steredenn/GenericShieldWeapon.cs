/*
 * A hold-to-use shield. While the attack is held, OnAttack raises it, and Update drains duration
 * each frame and breaks the shield at zero. When the attack is released, duration refills at
 * reloadSpeed plus any upgrade bonus, clamped to maxDuration plus the class bonus. SetInvincible
 * and SetVulnerable switch shieldEnable together with the shield's collider and sprite. Awake must
 * find a SpriteRenderer, SimpleAnimator and Collider2D on shieldEffect, since later calls use them
 * unchecked.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class GenericShieldWeapon : WeaponScript
	{
		[Header("Shield")]
		public float maxDuration = 10;
		public GameObject shieldEffect;
		public float upgradeDurationBonus = 2;
		public float reloadSpeed = 0.45f;

		protected PlayerScript player;
		protected SpriteRenderer shieldSprite;
		protected SimpleAnimator shieldAnimator;
		protected Collider2D shieldCollider2d;

		protected float duration;
		protected float bonusDuration;
		protected bool weaponStarted;
		protected bool shieldEnable;
		protected float baseReloadSpeed;
		protected float reloadSpeedBonus;

		protected virtual void Awake ()
		{
			duration = maxDuration;

			baseReloadSpeed = reloadSpeed;
			reloadSpeedBonus = 0;

			// Outside the scene named Game the player is found by search; inside it,
			// PlayerManagerScript.Player1 is used.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game")
			{
				player = FindObjectOfType<PlayerScript>();
			}
			else
			{
				player = PlayerManagerScript.Player1;
			}

			shieldSprite = shieldEffect.GetComponent<SpriteRenderer>();
			shieldAnimator = shieldEffect.GetComponent<SimpleAnimator>();
			shieldCollider2d = shieldEffect.GetComponent<Collider2D>();

			SetVulnerable(false);
		}

		public override void Update ()
		{
			base.Update ();

			if (this.shieldEffect != null)
			{
				this.shieldEffect.transform.position = this.transform.position;
			}

			if (this.shieldEnable)
			{
				this.duration -= Time.deltaTime;
				// In this class CooldownOver lowers the shield, so the next frame refills from
				// here, and the clamp pulls any negative value back to zero.
				if (this.duration <= 0)
				{
					CooldownOver();
				}
			}
			else
			{
				// Example: reloadSpeed 0.45 with a 20% rate upgrade gives a 0.09 bonus, so
				// refilling from 0 to the default 10 takes 10 / 0.54 ≈ 18.5 seconds.
				this.duration += Time.deltaTime * (this.reloadSpeed + this.reloadSpeedBonus);
				this.duration = Mathf.Clamp(this.duration, 0, this.maxDuration + bonusDuration);
			}
		}

		protected virtual void CooldownOver()
		{
			BreakShield();
		}

		protected virtual void BreakShield ()
		{
			if (this.shieldEnable)
			{
				this.shieldEnable = false;
				SetVulnerable(true);
			}
		}

		protected virtual void SetInvincible()
		{
			// The guard means repeated OnAttack calls each frame keep the shield up without
			// replaying the on animation.
			if (!shieldEnable)
			{
				this.shieldEnable = true;
				this.shieldSprite.enabled = true;
				this.shieldCollider2d.enabled = true;
				this.shieldAnimator.Play("on");
			}
		}

		protected virtual void SetVulnerable (bool playFade)
		{
			this.shieldCollider2d.enabled = false;
			this.shieldEnable = false;
			if (playFade)
			{
				// The sprite is hidden only if the collider is still off when the fade ends, so a
				// shield raised again during the fade keeps its sprite.
				this.shieldAnimator.Play("off", true, true, (s) => {
					if (!this.shieldCollider2d.enabled)
					{
						this.shieldSprite.enabled = false;
					}
				});
			}
			else
			{
				this.shieldSprite.enabled = false;
			}
		}

		public override void StartWeapon ()
		{
			base.StartWeapon ();

			weaponStarted = true; 
			SetVulnerable(false);
		}

		public override void StopWeapon ()
		{
			base.StopWeapon ();

			// Fades out only if the weapon had been started; otherwise the sprite is hidden at
			// once.
			this.SetVulnerable(weaponStarted);
			weaponStarted = false;
		}
		
		public override void OnStartAttack ()
		{

		}
		
		public override int OnAttack ()
		{
			if (!this.shieldEnable)
			{
				this.SetInvincible();
			}
			return shieldEnable ? 1 : 0;
		}
		
		public override void OnStopAttack ()
		{
			this.SetVulnerable(weaponStarted);
		}

		public override void UpgradeClass ()
		{
			this.bonusDuration += this.upgradeDurationBonus;
		}
		
		public override void UpgradeDamages (float percent)
		{
		}

		public override void UpgradeShootingRate (float percent)
		{
			// The bonus is added to reloadSpeed when the shield refills.
			this.reloadSpeedBonus += baseReloadSpeed * percent;
		}

		public override float CooldownUI
		{
			get {
				// Fraction of the current maximum: with maxDuration 10 and one class upgrade of 2,
				// a duration of 6 reads 0.5.
				return this.duration / (this.maxDuration + bonusDuration);
			}
		}
		
		public override bool BlinkUI
		{
			get {
				return this.shieldEnable;
			}
		}
	}
}
