using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Protective bubble around the player
    /// </summary>
    public class MinishieldScript : MonoBehaviour
    {
        private const string SHIELD_BREAK_EFFECT = "ExplosionSmall-EMP";
        /// <summary>
        /// Reload time in seconds before upgrade reduction.
        /// </summary>
        private const float SHIELD_RELOAD = 5f;
		private const float SHIELD_RELOAD_MALUS_AUTOWEAPONS = 0.3f;
		private const float SHIELD_RELOAD_MALUS_SEMIAUTOWEAPONS = 0.75f;
        private const float SHIELD_DEFAULT_OPACITY = 0.3f;

        private const float PULSE_FREQUENCY = 2.5f;
        private const float PULSE_ALPHA_IDLE = 0.7f;
        private const float PULSE_ALPHA_BONUS = 0.1f;

		#region Inner declarations
		public SpriteRenderer sprite;
		public SimpleAnimator animator;
		public Rigidbody2D rbody2d;
		public Collider2D collider2d;
		public DamageOnCollisionWithUpgradeScript collisionScript;

		/// <summary>
		/// How much remains until the shield can be redeployed
		/// </summary>
		/// <value>The cooldown.</value>
		private float cooldown = 0;
		/// <summary>
		/// How long the shield can be deactivated before it can best regenerated
		/// </summary>
		/// <value>The cooldown.</value>
		private float baseCooldown = 0;
		private PlayerScript player = null;
		private float pulse;
		private float pulseTime;
		private bool hit;

		#endregion


		#region Unity
		void Awake()
		{
			player = GetComponentInParent<PlayerScript>();
			// Subscribed once in Awake; requires a PlayerScript on a parent.
			player.OnAttack += OnPlayerAttack;

			baseCooldown = SHIELD_RELOAD;

			pulse = 1f;
			pulseTime = PULSE_FREQUENCY;

			EnableComponents(false);
			this.enabled = false;
		}

		void Update()
		{
			// Recharge pauses while the break animation plays and while the player is attacking.
			if(!hit && cooldown > 0 && ! player.IsAttacking) {
				cooldown -= Time.deltaTime;
				if(cooldown <= 0) {
					cooldown = 0;
					// Regenerate the sheld after cooldown
					EnableComponents(true);
					DisplayShield();
				} else {
					// Reload progress drives the reload animation frame, e.g. 2 of 5 seconds left
					// gives frame 60 percent through.
					float percent = (1 - (cooldown / baseCooldown));
					animator.Frame = (int) (percent * animator.Current.frames.Length);
					sprite.color = new Color(1f, 1f, 1f, SHIELD_DEFAULT_OPACITY);
					if(percent >= 1) {
						animator.DisableAutoNextFrame = false;
					}
				}
			} else if(cooldown <= 0) {
				pulseTime += Time.deltaTime * pulse;
				if(pulseTime <= 0 || pulseTime > PULSE_FREQUENCY) {
					pulse = -pulse;
				}
				float p = 1f - (pulseTime / PULSE_FREQUENCY);
				sprite.color = new Color(1f, 1f, 1f, PULSE_ALPHA_IDLE + PULSE_ALPHA_BONUS * (1f - p));
			}
		}

		/// <summary>
		/// Enable the module and display the shield
		/// </summary>
		public void UpgradePicked()
		{
			this.enabled = true;
			EnableComponents(true);
			DisplayShield();
		}

		/// <summary>
		/// Disable the shield module
		/// </summary>
		public void Disable()
		{
			this.enabled = false;
			EnableComponents(false);
		}

		/// <summary>
		/// Enable the invicibility shield, if the player has the upgrade
		/// </summary>
		public void Enable()
		{
			if(UpgradesListScript.HasUpgrade(UpgradeType.MiniShield)) {
				DisplayShield();
				EnableComponents(true);
				this.enabled = true;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Delay the recharge of the shield
		/// </summary>
		/// <param name="wpn"></param>
		/// <param name="count"></param>
		void OnPlayerAttack (WeaponScript wpn, int count)
		{
			// Firing only delays a recharge in progress; it never exceeds the reload time, which
			// the shield bonus shortens.
			if(count > 0 && cooldown > 0) {
				// Release-fired weapons pay the larger malus on every shot; held weapons pay only
				// on the first shot of a burst.
				if(!wpn.TriggerOnIsPressed) {
					cooldown += SHIELD_RELOAD_MALUS_SEMIAUTOWEAPONS;
				} else if(!player.WasAttacking) {
					cooldown += SHIELD_RELOAD_MALUS_AUTOWEAPONS;
				}
				cooldown = Mathf.Min(cooldown, baseCooldown);
			}
		}
		#endregion


		#region Private methods
		private void DisplayShield() {
			SoundsBank.Play(SoundsList.MinishieldLoad, transform);
			animator.DisableAutoNextFrame = false;
			// If load or reload is already playing, the collider is enabled at once instead of
			// after a new load.
			if(animator.Current == null || (animator.Current.name != "load" && animator.Current.name != "reload")) {
				animator.Play("load", true, true, s => {
					collider2d.enabled = true;
				});
			} else {
				collider2d.enabled = true;
			}
		}

		private void EnableComponents(bool on)
		{
			this.sprite.enabled = on;
			this.animator.enabled = on;
			this.collider2d.enabled = on;
		}

		void OnTriggerEnter2D(Collider2D c) {
			HandleCollision(c);
		}
		void OnCollisionEnter2D(Collision2D c) {
			HandleCollision(c.collider);
		}

		private void HandleCollision(Collider2D otherCollider)
		{
			// Same-tag objects never affect the shield.
			if(otherCollider.gameObject.tag != gameObject.tag) {
				// Does the collision involve enemy fire ? 
				ShotScript shot = otherCollider.gameObject.GetComponent<ShotScript>();
				DamageOnCollisionScript damager = otherCollider.gameObject.GetComponent<DamageOnCollisionScript>();

				bool enemyFire = false;
				// Anything with positive shot damage or positive damage to the player counts as
				// enemy fire.
				if(shot != null && shot.damage > 0) {
					enemyFire = true;
				} else if(damager != null && damager.damagesToPlayer > 0) {
					enemyFire = true;
				}

				// Yup ! Broke the shield
				if(enemyFire) {
					hit = true;
					// Disabled immediately so one break cannot register twice.
					collider2d.enabled = false;
					animator.Play("hit", true, true, s => {
						hit = false;
						collider2d.enabled = false;
						animator.DisableAutoNextFrame = true;
						animator.Play("reload", true, true);
					});
					SpecialEffectsBank.Create(SHIELD_BREAK_EFFECT, transform.position, false, transform);
					SoundsBank.Play(SoundsList.MinishieldHit, transform);
					CameraShaker.ShakeCamera(1f, .3f);
					baseCooldown = SHIELD_RELOAD;
					baseCooldown -= SHIELD_RELOAD * UpgradesListScript.GetCumulatedValue(UpgradeType.WeaponShieldBonus);
					// Reload is at least 0.5 seconds even when bonuses exceed the base.
					cooldown = Mathf.Max(0.5f, baseCooldown);

					// Counterback ?
					collisionScript.RequestShockwave();
					if(UpgradesListScript.HasUpgrade(UpgradeType.Counterback)) {
						float dmg = 1f;
						ShotScript s = otherCollider.gameObject.GetComponent<ShotScript>();
						if(s != null) {
							dmg = s.damage;
						}

						// Non-shot damagers counter with a default of 1.
						player.Backfire(dmg);
					}

					// Invincibility
					player.Health.SetInvincible();
				}
			}
		}
		#endregion
	}
}
