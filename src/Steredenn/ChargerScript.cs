using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Charge builds while the attack is held and the shot fires on release, or by itself once the
	/// threshold is reached.
	/// </summary>
	public class ChargerScript : LauncherScript
	{
		[Header("Charger")]
		public float chargeTime = 2.5f;
		[Range(0.1f, 10f)]
		public float minCharge = 0.1f;
		[Range(1f, 10f)]
		public float maxCharge = 1f;

		public bool releaseWhenFull = true;

		public string chargeEffect = string.Empty;
		/// <summary>
		/// Shown once charge first reaches maxCharge.
		/// </summary>
		public string chargeEndEffect = string.Empty;

		protected bool isCharging;
		protected float currentCharge;
		protected float previousChargePercent;
		protected float chargePercent;
		protected float chargeEffectCooldown;
		protected SpecialEffectScript lastEffect;
		protected PlayerScript player;

		#region Monobehaviour

		public override void Start()
		{
			player = PlayerManagerScript.Player1;
			isCharging = false;
			base.Start();
		}

		public override void Update()
		{
			base.Update();

			previousChargePercent = chargePercent;

			if (chargeEffectCooldown > 0f)
			{
				chargeEffectCooldown -= Time.deltaTime;
			}

			//charge
			if (currentCharge > 0f)
			{
				// Charge is in seconds scaled by upgrades; 1.25 s of a 2.5 s chargeTime gives 0.5.
				chargePercent = currentCharge > 0f ? currentCharge / chargeTime : 0f;
				chargePercent = Mathf.Clamp(chargePercent, 0f, maxCharge);

				//when full: held by hand or with auto-attack, the shot fires only at full charge,
				//not at the lower minCharge threshold
				if (releaseWhenFull && chargePercent >= maxCharge)
				{
					Release();
				}
			}

			//remove the end-of-charge effect object when full
			//then add the full power one
			if (previousChargePercent < maxCharge && chargePercent >= maxCharge)
			{
				//remove each individual effect
				if (lastEffect != null)
				{
					Destroy(lastEffect.gameObject);
				}

				if (!string.IsNullOrEmpty(chargeEndEffect))
				{
					lastEffect = SpecialEffectsBank.Create(chargeEndEffect, transform.position, false, transform);
					// Named after the charge effect, so Charge() does not take it for a foreign
					// effect and replace it.
					lastEffect.name = chargeEffect;
				}
			}
		}

		#endregion

		#region Weapon

		public override void StartAttack()
		{
			base.StartAttack();
		}

		public override int Attack()
		{
			if (CanAttack)
			{
				Charge();

				//forced to set animation here, because it's called in Weapon, after OnStartAttack 
				playAttackAnimation = true;
			}
			// Returns 0 because shots come from Release, not from holding the attack.
			return 0;
		}

		public override void StopAttack()
		{
			Release();
			base.StopAttack();
		}

		#endregion

		public virtual void Charge()
		{
			isCharging = true;

			// ReloadTimeBonus speeds charging; a 0.5 bonus fills 1.5 times as fast.
			currentCharge += Time.deltaTime * (1f + UpgradesListScript.GetCumulatedValue(UpgradeType.ReloadTimeBonus, false));

			//recreate charge,
			bool createNewEffect = lastEffect == null;

			//up to limit
			if (chargePercent < maxCharge)
			{
				//if the effect is the "end effect" replace it
				if (lastEffect != null && lastEffect.name != chargeEffect)
				{
					createNewEffect = true;
					Destroy(lastEffect.gameObject);
					lastEffect = null;
				}

				// No charge effect appears while the shot cooldown is still running.
				if (createNewEffect && !string.IsNullOrEmpty(chargeEffect) && shootCooldown <= 0f)
				{
					lastEffect = SpecialEffectsBank.Create(chargeEffect, transform.position, false, transform);
					lastEffect.name = chargeEffect;
				}
			}
		}

		protected virtual ShotScript Release()
		{
			isCharging = false;

			//remove visible charge
			if (lastEffect != null)
			{
				Destroy(lastEffect.gameObject);
				lastEffect = null;
			}

			//spawn new munition
			ShotScript shot = GetShot();
			// Charge is cleared only when a shot is obtained; otherwise it is kept and Update may
			// try to release again.
			if (shot != null)
			{
				shot.Reset(shotPrefab);
				shot.tag = tag;
				currentCharge = 0f;
				chargePercent = 0f;
			}

			return shot;
		}

		public override float CooldownUI
		{
			get
			{
				if (maxCharge == 0f)
				{
					return 0f;
				}
				return chargePercent / maxCharge;
			}
		}

		public override bool BlinkUI
		{
			get
			{
				return chargePercent >= 1f;
			}
		}
	}
}
