/*
 * Base class for weapons. Subclasses implement start, per-shot attack, stop and upgrades, while
 * Attack and StopAttack wrap them with the isAttacking state and sounds. A press begins with
 * Attack calling OnStartAttack, then OnAttack runs on each call while CanAttack holds. StopAttack
 * runs OnStopAttack and stops the sounds only if an attack actually started.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public abstract class WeaponScript : MonoBehaviour
	{
		public WeaponEnum weapon;

		[Header("Appearance")]
        public string shortName;
        public string displayName;
        public WeaponChassis chassis;
		public WeaponClass weaponClass;

		[Header("Settings")]
		[Range(1, 7)]
		public int level = 1;
		public bool disableWhenInactive = true;
		public bool droppableByCargo = true;

		[Header("Player modifiers")]
		public float playerMovementPenaltyPercent = 0;

		[Header("Sounds")]
		public string activationSound = string.Empty;
		public string startOrLoopingSound = string.Empty;
		public string attackSound = string.Empty;
		public string stopSound = string.Empty;

		/// <summary>
		/// True from the first allowed Attack until the next StopAttack.
		/// </summary>
		protected bool isAttacking = false;

		public abstract void OnStartAttack();
		public abstract int OnAttack();
		public abstract void UpgradeDamages(float percent);
		public abstract void UpgradeShootingRate(float percent);
		public abstract void OnStopAttack();
		public abstract float CooldownUI {get;}

		public virtual void Start()
		{			
		}

		public virtual void OnDestroy()
		{

		}

		public virtual void Update()
		{
		}

		public int Attack()
		{
			int attacked = 0;

			if(!isAttacking)
			{
				// This runs before the CanAttack checks because a subclass may only report
				// readiness once started; launcher weapons, for example, activate their launchers
				// here.
				OnStartAttack();

				if(CanAttack)
				{
					SoundsBank.PlayOneShot(activationSound, transform);
					SoundsBank.Play(startOrLoopingSound, transform);
				}
			}

			if(CanAttack)
			{
				// If CanAttack was false, isAttacking stays false, so the next call runs
				// OnStartAttack and the activation sounds again.
				isAttacking = true;

				attacked = OnAttack();

				if(attacked > 0 && !string.IsNullOrEmpty(attackSound))
				{
					SoundsBank.PlayOneShot(attackSound, transform);
				}
			}

			return attacked;
		}
		
		public void StopAttack()
		{
			if(isAttacking)
			{
				isAttacking = false;

				OnStopAttack();

                if (!string.IsNullOrEmpty(activationSound))
                    SoundsBank.Stop(activationSound);

				if(!string.IsNullOrEmpty(startOrLoopingSound))
					SoundsBank.Stop(startOrLoopingSound);

				if(!string.IsNullOrEmpty(stopSound))
				{
					SoundsBank.PlayOneShot(stopSound, transform);
				}
			}
		}

        public virtual void StartWeapon()
        {
        }
        public virtual void StopWeapon()
        {
            StopAttack();
        }

		public virtual void UpgradeClass()
		{
		}

		/// <summary>
		/// Prefers shortName, then displayName, and falls back to the localized class name when
		/// both are empty.
		/// </summary>
		public string GetName()
		{
            if (!string.IsNullOrEmpty(shortName))
                return shortName;

            if (!string.IsNullOrEmpty(displayName))
                return displayName;

			return weaponClass.GetName ();
		}

		#region Accessors
		public virtual bool CanAttack
		{
			get
			{
				return true;
			}
		}

		public virtual bool PlayAttackAnimation
		{
			get { return true; }
		}

		public virtual bool BlinkUI
		{
			get { return false; }
		}

		public bool IsAttacking
		{
			get { return isAttacking; }
		}

		public virtual bool TriggerOnIsPressed
		{
			get { return true; }
		}

		public virtual bool PlayCooldownAnimation
		{
			get; set;
		}
		#endregion
	}
}
