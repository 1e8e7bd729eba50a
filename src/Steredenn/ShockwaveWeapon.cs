/*
 * A charged shockwave. The charge is split into chargingSteps equal steps, and each time it enters
 * a new step, a larger charging effect is spawned and kept on the weapon. On release, the shot's
 * scale, damage and charge are set from the last step stored. Releasing or stopping the attack
 * removes all effects and resets step to 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ShockwaveWeapon : ChargerScript
	{
		[Header("Shockwave")]
		public string shockwaveChargingEffect = "ChargementShockwave";
		public int chargingSteps = 4;

		List<SpecialEffectScript> chargingEffects;
		float lastPercent;
		int step;

		public ShockwaveWeapon()
		{
			this.chargingEffects = new List<SpecialEffectScript>();
		}

		public override void Update ()
		{
			base.Update();

			if (this.isCharging)
			{
				float stepSize = maxCharge / chargingSteps;
				// Example: maxCharge 1 and 4 steps give a step size of 0.25. A charge of 0.6 is
				// step 2, so this.step becomes 3 and the effect is scaled 1.5.
				int step = (int)(chargePercent / stepSize);
				int lastStep = (int)(lastPercent / stepSize);
				// The empty-list check spawns the first effect on the first charging frame.
				if (step != lastStep || chargingEffects.Count == 0)
				{				
					this.step = step + 1;
					SpecialEffectScript effect = SpecialEffectsBank.Create(this.shockwaveChargingEffect, transform.position);
					effect.transform.localScale = Vector3.one * 1 + (Vector3.one * 0.25f * step);
					chargingEffects.Add(effect);
				}
			}

			foreach (SpecialEffectScript effect in chargingEffects)
			{
				if (effect != null)
				{
					effect.transform.position = transform.position;
				}
			}

			this.lastPercent = chargePercent;
		}

		protected override ShotScript Release ()
		{
			float stepSize = maxCharge / chargingSteps;
			// With step 3 of 4 and maxCharge 1, value is 0.75.
			float value = stepSize * step;
			ShotScript newShot = base.Release ();
			ShockwaveScript shockwave = newShot.GetComponent<ShockwaveScript>();

			if (shockwave != null)
			{
				// A wave reused from the pool does not run Start again, so its scale follows the
				// charge here, as SetCharge does for a new one.
				newShot.transform.localScale = shockwave.startScale * value;
				newShot.damage = newShot.BaseDamage * value * (1 + this.DamagesBonus);
				shockwave.charge = value;
			}

			// The shoot cooldown restarts at the full shootingRate after every release.
			this.shootCooldown = this.shootingRate;

			Clean();

			return newShot;
		}

		public override void StopAttack ()
		{
			base.StopAttack ();
			Clean();
		}

		void Clean ()
		{
			foreach (SpecialEffectScript effect in chargingEffects)
			{
				SpecialEffectsBank.Remove(effect);
			}
			chargingEffects.Clear();

			step = 1;
		}

		public override float CooldownUI
		{
			get {
				if (this.isCharging)
				{
					return 1 - (this.chargePercent / this.maxCharge);
				}

				return 1 - (this.shootCooldown / this.shootingRate);
			}
		}
	}
}
