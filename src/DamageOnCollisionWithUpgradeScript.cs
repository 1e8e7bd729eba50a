/*
 * Adds the contact shockwave upgrade. Every GetDamages call requests a shockwave, which fires only
 * when the ContactShock upgrade is owned and the cooldown, counted down in Update, has run out.
 * Firing resets the cooldown to 1.5 seconds.
 */
using UnityEngine;

namespace Fenrirex {
	namespace Steredenn {

		/**
		 * This class adds the code that trigger contact shockwave upgrade effect
		 */
		public class DamageOnCollisionWithUpgradeScript : DamageOnCollisionScript {

			private const float SHOCK_COOLDOWN = 1.5f;
			private const string SHOCK_EFFECT = "ContactShockwave";

			protected float shockCooldown;

			protected virtual void Update() {
				if (shockCooldown > 0)
					shockCooldown -= Time.deltaTime;
			}
			
			public override float GetDamages(GameObject go) {
				RequestShockwave();
				return base.GetDamages(go);
			}

			public virtual void RequestShockwave() {
				if (UpgradesListScript.HasUpgrade(UpgradeType.ContactShock) && shockCooldown <= 0) {
					
					// Bots get an unparented half-size effect; other objects pass their own
					// transform to the bank.
					if (gameObject.layer == LayerMask.NameToLayer("Bots")) {
						SpecialEffectScript fx = SpecialEffectsBank.Create(SHOCK_EFFECT, transform.position);
						fx.transform.localScale = Vector3.one * 0.5f;
					}
					else {
						SpecialEffectsBank.Create(SHOCK_EFFECT, transform.position, false, transform);
					}
					
					shockCooldown = SHOCK_COOLDOWN;
				}
			}
		}
	}
}
