/*
 * Fires shots for one launcher of a weapon. Initialize creates the shared Shots root and an
 * optional shot pool once. Attack checks Activated and the cooldown, resets the cooldown, starts a
 * coroutine that spawns count shots, and plays cartridge, muzzle and shake effects. Each shot is
 * aimed at a random angle inside a dispersion cone that widens with every shot and resets on stop.
 * Update counts the cooldown down and disables the component at zero while deactivated;
 * StartAttack turns it back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
	public class LauncherScript : MonoBehaviour 
	{
		[Header ("Settings")]
		public float shootingRate = 0.25f;
		public int count = 1;
		/// <summary>
		/// Static, so every launcher parents its pooled shots under the same scene object.
		/// </summary>
		public static GameObject ShotsRoot;
		public float dispersionAngle = 0f;
		public float dispersionMaxAngle = 60f;
		public float dispersionShotBonus = 0f;
		public float shootingDelayFactor = 0.5f;
		public float shakeForce = 0f;
		public float shakeDuration = 1f;
		public bool playCooldownAnimationWhenReady = false;

		[Header("Pooling")]
		public bool enablePooling = true;
		public int poolCapacity = 15;

		[Header("Shot")]
		public GameObject shotPrefab;
		public Transform shotOrigin;
		public float delayBetweenEachShot = 0f;
		[Header("Link")]
		public LauncherScript delayFrom;

		[Header("Effects")]
		public ParticleSystem cartouche = null;
		public string muzzleEffect = null;

		/// <summary>
		/// Seconds until the next shot is allowed; CanAttack needs it to be at or below zero.
		/// </summary>
		protected float shootCooldown = 0f;
		protected float delayValue;
		protected ShotsPool pool = null;
		protected bool initialized = false;

		protected WeaponScript weapon = null;

		/// <summary>
		/// Full width in degrees of the spread cone used for the next shot.
		/// </summary>
		protected float currentDispersion = 0f;
		protected bool playAttackAnimation = false;

		public float BaseShootingRate {get;set;}
		public float DamagesBonus {get;set;}
		public bool Activated {get;set;}

		protected virtual void Awake()
		{
			if(shotPrefab == null)
				Logger.LogError (this + ": Missing weapon shot prefab!", "red");

			// Keeps the inspector rate, so that rate upgrades subtract fractions of this base
			// rather than of the already reduced value.
			BaseShootingRate = shootingRate;
		}

		#region Virtual methods

		public virtual void Start()
		{
		}

		public virtual void Initialize(LauncherWeaponScript weapon)
		{
			this.weapon = weapon;

			// Repeat calls only rebind the weapon; the pool and the shared root are built once.
			if(!initialized)
			{
				if(ShotsRoot == null)
				{
					ShotsRoot = new GameObject("Shots");
					ShotsRoot.transform.position = Vector2.zero;
				}

				if(enablePooling && shotPrefab != null)
				{
					pool = new ShotsPool(shotPrefab.name, poolCapacity, shotPrefab, ShotsRoot, true);
					pool.Initialize();
				}

				ResetSomeStuff();

				initialized = true;
			}
		}

		public virtual void Update()
		{
			if(shootCooldown > 0)
			{
				float t = shootCooldown;

				shootCooldown -= Time.deltaTime;

				// This is true only on the frame the cooldown crosses 0.75 s, for example going
				// from 0.76 to 0.74, so the flag is set once per cooldown. It is never set for
				// cooldowns that start at or below 0.75.
				if(shootCooldown <= 0.75f && t > 0.75f)
					PlayCooldownAnimation = playCooldownAnimationWhenReady;

				if(shootCooldown <= 0)
				{
					shootCooldown = 0;

					// Once the launcher is idle and ready, dispersion is reset and the component
					// is disabled, so Update stops running until StartAttack enables it again.
					if(!Activated)
					{
						ResetSomeStuff();

						enabled = false;
					}
				}
			}
		}

		public virtual void StartAttack()
		{
			enabled = true;

			if(delayFrom != null)
			{
				// Staggers this launcher behind the linked one. For example, a linked cooldown of
				// 0.2 plus its rate of 0.25 times a factor of 0.5 gives 0.325 s.
				shootCooldown = delayFrom.shootCooldown + delayFrom.shootingRate * shootingDelayFactor;
			}
		}

		public virtual int Attack()
		{
			if(!initialized)
				return 0;

			if(CanAttack)
			{
				if(delayFrom != null)
				{
					shootCooldown = delayFrom.shootCooldown + delayFrom.shootingRate * shootingDelayFactor;
				}
				else
				{
					shootCooldown = shootingRate;
				}

				StartCoroutine(CreateShots());

				if(cartouche != null)
				{
					cartouche.Emit(1); 
				}

				if(!string.IsNullOrEmpty(muzzleEffect))
				{
					SpecialEffectsBank.Create(muzzleEffect, transform.position, false, transform);
				}

				if(shakeForce > 0 && shakeDuration > 0)
				{
					CameraShaker.ShakeCamera(shakeForce, shakeDuration);
				}

				// The spread grows with each shot and stays between 0 and dispersionMaxAngle. For
				// example, base 10, bonus 5 and max 60 give 15, then 20, and so on up to 60.
				currentDispersion += dispersionShotBonus;
				currentDispersion = Mathf.Clamp(currentDispersion, 0, dispersionMaxAngle);

				if(count > 0)
					playAttackAnimation = true;

				// Returns the number of shots scheduled, so the weapon can total them across its
				// launchers.
				return count;
			}

			return 0;
		}

		public virtual void StopAttack()
		{
			ResetSomeStuff();
		}

		protected void ResetSomeStuff()
		{
			currentDispersion = dispersionAngle;
		}

		#endregion

		public void DestroyShot(ShotScript shot)
		{
			if(enablePooling)
			{
				// Recycling hands the shot back to this launcher's pool; the other branch plays
				// the shot's death effects before destroying it.
				pool.Recycle(shot);
			}
			else
			{
				var ed = shot.GetComponent<EffectsOnDeath>();

				if(ed != null)
				{
					ed.PlayAllEffects(true);
				}

				Destroy(shot.gameObject);
			}
		}

		public virtual void OnDestroy()
		{
			if(pool != null)
				pool.DestroyPool();
		}

		protected IEnumerator CreateShots()
		{
            int i = 0;
            while (i < count)
            {
                GetShot();

                // The wait also follows the last shot, so the coroutine ends one delay after the
                // final spawn.
                if (count > 1 && delayBetweenEachShot > 0)
                    yield return new WaitForSeconds(delayBetweenEachShot);

                ++i;
            }
		}

		protected virtual ShotScript GetShot()
		{
			ShotScript shot = null;

			if(enablePooling)
			{
				if(pool == null)
					Logger.LogError (this + " NO POOL WTF", "red");
				
				shot = pool.Get();
			}
			else
			{
				var go = Instantiate(shotPrefab) as GameObject;
				
				shot = go.GetComponent<ShotScript>();
			}
			
			shot.launcherParent = this;
			
			if(weapon != null)
			{
				shot.weaponClass = weapon.weaponClass;
				shot.weapon = weapon.weapon;
			}
			
			if(shotOrigin == null)
			{
				shot.transform.position = transform.position;
			}
			else
			{
				shot.transform.position = shotOrigin.position;
			}
			
			var mover = shot.transform.gameObject.GetComponent<MoveScript>();
			
			if(mover != null)
			{
				Quaternion rotation;
				// Example: a dispersion of 20 picks an offset between -10 and 10. With a launcher
				// z rotation of 180 and an offset of 10, the shot heads at 170 degrees.
				mover.direction = GetDirectionForAngle(Random.Range(-currentDispersion / 2, currentDispersion / 2), out rotation);
				
				shot.transform.rotation = rotation;
			}

            shot.DamagesBonusPercent = DamagesBonus;
            // The bonus is a fraction: a base damage of 10 with a bonus of 0.2 gives 12.
            shot.damage = shot.BaseDamage + shot.BaseDamage * DamagesBonus;

			return shot;
		}
					
		private Vector3 GetDirectionForAngle(float angle)
		{
			Quaternion rotation;
			return GetDirectionForAngle(angle, out rotation);
		}

		private Vector3 GetDirectionForAngle(float angle, out Quaternion rotation)
		{
			// Positive angles turn clockwise because they are subtracted from the launcher's z
			// angle; rotating the x axis then yields the unit direction.
			rotation = Quaternion.AngleAxis(transform.rotation.eulerAngles.z - angle, new Vector3(0, 0, 1f));
			
			return rotation * new Vector3(1, 0, 0);
		}

		#region Accessors
		
		public virtual bool CanAttack
		{
			get
			{
				return Activated && shootCooldown <= 0;
			}
		} 

		public virtual bool PlayAttackAnimation
		{
			get
			{
				// Reading the property clears the flag, so each attack triggers the animation for
				// only one reader.
				if(playAttackAnimation)
				{
					playAttackAnimation = false;
					return true;
				}

				return false;
			}
		}

		public float Cooldown
		{ 
			get { return shootCooldown; }

			set { shootCooldown = value; }
		}

		public virtual float CooldownUI
		{
			get
            {
                // Launchers faster than 0.5 s always show a full bar. Otherwise, for example, a
                // rate of 1 with 0.25 s left shows 0.75.
                if (shootingRate < 0.5f) return 1f;

				return 1 - Cooldown / shootingRate;
			}
		}

		public virtual bool BlinkUI
		{
			get
			{
				// Blinks only for launchers faster than 0.5 s while the owning weapon is
				// attacking, since CooldownUI keeps their bar full.
				return weapon == null ? false : shootingRate < 0.5f && weapon.IsAttacking;
			}
		}

		public bool PlayCooldownAnimation {get; set;}
		#endregion
	}
}
