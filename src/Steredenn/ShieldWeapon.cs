/*
 * A shield that absorbs hits. While raised, GetPlayerDamage returns 0 for incoming damage, and the
 * player's collision damage is zeroed. The handler is hooked into the player's health only between
 * StartWeapon and StopWeapon. Each raise drains duration faster. At zero the shield first
 * overloads for overLoadDuration, then explodes, and CanAttack stays false until duration refills
 * to maxDuration. Refill speed is the base speed after a normal lowering, half of it after
 * overload and a third after an explosion, each plus the upgrade bonus. Awake needs a player with
 * a DamageOnCollisionScript.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ShieldWeapon : WeaponScript
	{
		[Header("Shield")]
		public float maxDuration = 3;
		public GameObject shieldEffect;
		public float upgradeBonusDuration = 2;
		public float overLoadDuration = 1;
		public float reloadSpeed = 0.65f;

		PlayerScript player;
		DamageOnCollisionScript playerDamageOnCollision;
		SimpleAnimator shieldAnimator;
		Collider2D shieldCollider2d;

		float duration;
		float bonusDuration;
		bool invincible;
		bool weaponStarted;
		bool overload;
		bool explode;
		float multiplier;
		int previousDamagesToPlayer;
		int previousDamagesToOthers;
		float baseReloadSpeed;
		float reloadSpeedBonus;
		float shieldAdditionalDamageCooldown;

		void Awake ()
		{
			this.multiplier = 0;
			duration = maxDuration;

			baseReloadSpeed = reloadSpeed;
			reloadSpeedBonus = 0;

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game")
			{
				player = FindObjectOfType<PlayerScript>();
			}
			else
			{
				player = PlayerManagerScript.Player1;
			}
			this.playerDamageOnCollision = player.GetComponent<DamageOnCollisionScript>();
			// The player's original collision damage is saved here, and every SetVulnerable
			// restores it.
			this.previousDamagesToPlayer = this.playerDamageOnCollision.damagesToPlayer;
			this.previousDamagesToOthers = this.playerDamageOnCollision.damagesToOthers;

			this.shieldAnimator = this.shieldEffect.GetComponent<SimpleAnimator>();
			this.shieldCollider2d = this.shieldEffect.GetComponent<Collider2D>();

			SetVulnerable(false);
		}

		public override void Update ()
		{
			if (this.shieldEffect != null)
			{
				this.shieldEffect.transform.position = this.transform.position;
			}

			if (invincible)
			{
				// The drain rate is multiplier, which rises on each raise and resets to zero only
				// after a refill to maxDuration.
				this.duration -= Time.deltaTime * multiplier;
				if (this.duration <= 0)
				{
					if (!this.overload)
					{
						this.overload = true;
						// The first time duration empties, it resets to overLoadDuration and
						// refill speed is halved; the next time, the shield explodes.
						this.duration = this.overLoadDuration;
						this.reloadSpeed = baseReloadSpeed / 2 + reloadSpeedBonus;
						this.shieldAnimator.Play("overload");
					}
					else
					{
						BreakShield();
					}

				}
			}
			else
			{
				this.overload = false;
				this.duration += Time.deltaTime * this.reloadSpeed;
				this.duration = Mathf.Clamp(this.duration, 0, this.maxDuration + bonusDuration);
				// Refilling past maxDuration (not the bonus maximum) resets the drain multiplier,
				// clears the explosion lock and restores full refill speed.
				if (this.duration >= this.maxDuration)
				{
					this.multiplier = 0;
					explode = false;
					reloadSpeed = baseReloadSpeed + reloadSpeedBonus;
				}
			}

			if (shieldAdditionalDamageCooldown > 0)
			{
				shieldAdditionalDamageCooldown -= Time.deltaTime;
			}

			base.Update ();
		}

		internal void BreakShield ()
		{
			// explode blocks a second break; it stays set until the refill reaches maxDuration.
			if (!this.explode)
			{
				this.invincible = false;
				this.explode = true;
				this.reloadSpeed = baseReloadSpeed / 3 + reloadSpeedBonus;

				this.shieldAnimator.RestoreDefault();
				// The shield turns vulnerable, without a fade, only when the explode animation
				// ends.
				this.shieldAnimator.Play("explode", true, true, (s) => {
					SetVulnerable(false);
				});
			}
		}

		float GetPlayerDamage (float dmg, GameObject source)
		{
			if (weaponStarted && invincible)
			{
				if (!overload)
				{
					this.shieldAnimator.Play("hit", true, true);
				}

				// Bullet hits also drain the shield, at most once per 0.25 seconds.
				if (shieldAdditionalDamageCooldown <= 0 && source != null && source.layer == LayerMask.NameToLayer("Bullets"))
				{
					ShotScript shot = source.GetComponent<ShotScript>();
					if (shot != null)
					{
						// Example: a shot of damage 5 with maxDuration 3 removes (5 − 2) × 0.3 =
						// 0.9; damage of 2 or less removes nothing.
						float damageReduction = (shot.damage - 2) * (0.1f * maxDuration);
						damageReduction = Mathf.Max(0, damageReduction);
						duration -= damageReduction;
						shieldAdditionalDamageCooldown = 0.25f; 
					}
				}
				return 0;
			}
			return dmg;
		}

		void SetInvincible ()
		{
			if (!invincible)
			{
				this.invincible = true;
				this.shieldCollider2d.enabled = true;
				// The first raise drains at 1 per second; raising again before a full refill
				// drains at 2.
				this.multiplier ++;

				this.shieldAnimator.SetDefault("on");
				this.shieldAnimator.Play("fadein");

				if (this.playerDamageOnCollision != null)
				{			
					this.playerDamageOnCollision.damagesToPlayer = 0;
					this.playerDamageOnCollision.damagesToOthers = 0;
				}
			}
		}

		void SetVulnerable (bool playFade)
		{
			this.invincible = false;
			this.shieldCollider2d.enabled = false;
			this.shieldAnimator.SetDefault("off");
			if (playFade)
			{
				this.shieldAnimator.Play("fadeout", true, true);
			}
			

			if (this.playerDamageOnCollision != null)
			{
				this.playerDamageOnCollision.damagesToPlayer = this.previousDamagesToPlayer;
				this.playerDamageOnCollision.damagesToOthers = this.previousDamagesToOthers;
			}
		}

		public override void StartWeapon ()
		{
			base.StartWeapon ();

			weaponStarted = true; 
			SetVulnerable(false);

			if (player != null)
			{
				// The handler is added on each start and removed on each stop, so starts and stops
				// must pair up.
				player.Health.CanDamage += GetPlayerDamage;
			}
		}

		public override void StopWeapon ()
		{
			base.StopWeapon ();

			// After an explosion, vulnerability is set without a fade, leaving the explode
			// animation to play.
			this.SetVulnerable(!explode && weaponStarted);
			weaponStarted = false;

			if (player != null)
			{
				player.Health.CanDamage -= GetPlayerDamage;
			}
		}
		
		public override void OnStartAttack ()
		{

		}
		
		public override int OnAttack ()
		{
			// Raising is refused while overload is set; Update clears it on the first frame the
			// shield is down.
			if (!this.invincible && !this.overload)
			{
				this.SetInvincible();
			}
			return invincible ? 1 : 0;
		}
		
		public override void OnStopAttack ()
		{
			this.SetVulnerable(!explode && weaponStarted);
		}
		
		public override void UpgradeClass ()
		{
			this.bonusDuration += this.upgradeBonusDuration;
		}
		
		public override void UpgradeDamages (float percent)
		{
		}

		public override void UpgradeShootingRate (float percent)
		{
			this.reloadSpeedBonus += baseReloadSpeed * percent;
		}

		public override bool CanAttack
		{
			get {
				return base.CanAttack && !explode;
			}
		}

		public override float CooldownUI
		{
			get {
				if (this.overload)
				{
					// During overload the gauge shows the overload time left instead of the main
					// duration.
					return this.duration / this.overLoadDuration;
				}
			
				return this.duration / (this.maxDuration + bonusDuration);
			}
		}
		
		public override bool BlinkUI
		{
			get {
				return this.overload;
			}
		}
	}
}
