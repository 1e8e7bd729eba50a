/*
 * Lets a bot absorb contact hits. OnEnable sets the count to one, plus one for each owned upgrade,
 * and each GetDamages call made while the bot is vulnerable uses one up. While hits remain, the
 * bot is pushed away and made invincible for half a second, and it deals no damage. The last hit
 * falls through to the base damages.
 */
using UnityEngine;

namespace Fenrirex {
	namespace Steredenn {

		/**
	 * Bots specific contact damages code
	 */
		[RequireComponent(typeof(BotsShot))]
		public class BotsDamageOnCollisionScript : DamageOnCollisionWithUpgradeScript {

			private int remainingHits;

			private BotsShot bot;
			private HealthScript health;
			protected Rigidbody2D rbody2d;

			protected override void Awake () {
				base.Awake();
				bot = GetComponent<BotsShot>();
				health = GetComponent<HealthScript>();
			}

			/// <summary>
			/// The count starts again each time the bot comes out of the pool.
			/// </summary>
			void OnEnable () {
				// With both upgrades the count is 3: two contacts are absorbed and the third deals
				// base damages.
				remainingHits = 1;
				if (UpgradesListScript.HasUpgrade(UpgradeType.WeaponBotsBonus))
					remainingHits++;
				if (UpgradesListScript.HasUpgrade(UpgradeType.InvincibilityContact))
					remainingHits++;
			}

			public override float GetDamages (GameObject go)
			{
				if (!health.IsInvincible) {
					remainingHits--;
					
					if (remainingHits > 0) {
						Vector3 newDir = -(go.transform.position - transform.position);
						newDir.Normalize();
						float invincibleTime = 0.5f;
						bot.Move(newDir, 1f, 1f);
						bot.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						health.SetInvincible(invincibleTime);
						RequestShockwave();
						// Capping the cooldown at the invincibility time lets the next hit trigger
						// a shockwave again.
						shockCooldown = Mathf.Min (shockCooldown, invincibleTime);
						return 0;
					}
				}
				else
					return 0;
				return base.GetDamages (go);
			}
		}
	}
}
