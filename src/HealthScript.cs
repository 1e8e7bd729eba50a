/*
 * Tracks an object's hit points and turns collisions, shots and direct calls into damage. Every
 * hit goes through Damage, which checks invincibility, the laser shield, allowDamages and the
 * CanDamage handler, then applies the armor multiplier. After that it either kills the object or
 * starts an invincibility window and raises OnDamage. Update animates the hit color and spawns
 * repeating damage effects once health drops below a HealthDamageEffects threshold. If Destroyed
 * has listeners, they take over destruction; the object destroys itself only when nobody
 * subscribes.
 */
using UnityEngine;
using System;

namespace Fenrirex {
	namespace Steredenn {

		/**
	 * This script adds some effects when the GameObject is damaged.
	 */
		[System.Serializable]
		public class HealthDamageEffects {
			/// <summary>
			/// One of these names is picked at random each time the effect fires. purcentTrigger is
			/// the health fraction at or below which the effect starts, and frequency is the number
			/// of seconds between spawns.
			/// </summary>
			public string[] effectsName = new[]{"Explosion2", "Explosion3"};

			[Header("Settings")]
			public Vector3 scale = Vector3.one;
			[Range(0.01f, 0.99f)]public float purcentTrigger = 0.25f;
			public float frequency = 1f;
		}

		/**
	 * Basic command script to manage the life of an object.
	 * Called from the MonoBehaviour class.
	 * 
	 * This script automatically redirect to shotScript to checks damage from shots, delayed or not.
	 * The script also checks the collider and adapt the damages, if it is specified in
	 * the damage/collision script attached to the GameObject using this HealthScript.
	 * 
	 * The Gameobject that have this script must have :
	 * 										- if physical : a trigger collider
	 * 										- if use DamageAndCollision, list the tag that must be aware.
	 * 
	 */
		[RequireComponent (typeof (SpriteRenderer))]
		public class HealthScript : MonoBehaviour {

			public ArmorTypes armorType;
			public float invincibleTimeInSeconds;

			[Header("Effects")]
			public HealthDamageEffects[] effects;

			[Header("Effects: zone")]
			public bool effectsUseCollider;
			/// <summary>
			/// Area relative to the object's position, used for effect spawns when
			/// effectsUseCollider is off. Left at its default value, the sprite bounds are used
			/// instead.
			/// </summary>
			public Rect effectsDisplayArea;

			private Collider2D col;
			private float startHp;

			[Header("Settings")]
			public float hp = 1f;
			public float effectsColliderReductionPercent = 0.25f;
			
			[Header("Hit: colors")]
			public float hitColorDuration = 0.1f;
			public float hitColorCooldown = 0.15f;
			public Color hitColorLowDamages = Color.Lerp(Color.red,Color.yellow,0.5f);
			public Color hitColorMediumDamages = Color.red;
			public Color hitColorHighDamages = Color.Lerp(Color.red,Color.magenta,0.5f);
			public bool allowCollisionDamages = true;
            public bool allowDamages = true;

			[Header("Hit: settings")]
			public bool resistInvinciblePlayerCollision;
			
			public bool IsInvincible {get;private set;}
			
			/// <summary>
			/// The hit flash runs in two timed phases: this one fades the sprite from white to the
			/// hit color over hitColorDuration, then noColorCooldown fades it back over
			/// hitColorCooldown.
			/// </summary>
			private float redBecauseOfHitCooldown;
			private float noColorCooldown;
			private Color currentHitColor;
			private ScoreValues score;
			private SpriteRenderer sprite;

			/// <summary>
			/// Health fraction after the last change. CheckEffectToApply uses it to pick effects
			/// only while health is not rising.
			/// </summary>
			private float lastHpPercent;

			private HealthDamageEffects effect;
			private float effectCooldown;
			private LaserInvincibilityScript laserShield;

			/// <summary>
			/// With several handlers, a multicast Func returns only the last handler's result, so
			/// that handler alone sets the final amount.
			/// </summary>
			public event Func<float, GameObject, float> CanDamage;
			public event Action<float, GameObject> OnDamage;
			public event Action<float> OnHeal;
			public event Action<HealthScript, GameObject> Destroyed;

			public event Action OnInvincibilityStart;
			public event Action OnInvincibilityStop;
			public event Action<Color> OnColorChanged;
			
			public float StartHP {
				get {
					return startHp;
				}
				set {
					startHp = value;
				}
			}
			
			public float Percent {
				get {
					return hp / startHp;
				}
			}

			public Collider2D Collider2d {
				get {
					if (col == null)
						col = GetComponent<Collider2D>();
					return col;
				}
			}

			public bool IsValidTarget {
				get
				{
					return gameObject.activeInHierarchy
						&& !(hp <= 0f)
						&& Collider2d != null
						&& Collider2d.enabled
						&& allowDamages
						&& PlayerScript.Scrolling.Trigger.Contains(transform.position);
				}
			}

			void Awake() {
				score = GetComponent<ScoreValues>();
				sprite = GetComponentInChildren<SpriteRenderer>();
				col = GetComponent<Collider2D>();
				effect = null;
				laserShield = GetComponentInChildren<LaserInvincibilityScript>();
			}

			void Start() {
				// Whatever hp holds at Start becomes full health, both for Percent and for Heal's
				// upper clamp.
				startHp = hp;
				hp = startHp;
				lastHpPercent = Percent;
			}

			void Update() {

				if (redBecauseOfHitCooldown > 0) {
					redBecauseOfHitCooldown -= Time.deltaTime;

					// With hitColorDuration 0.1, after 0.05 seconds the lerp factor is 0.5,
					// halfway between white and the hit color.
					Color newHitColor = Color.Lerp(Color.white, currentHitColor, 1f - (redBecauseOfHitCooldown / hitColorDuration));
					if (sprite != null)
						sprite.color = newHitColor;
					
					if (OnColorChanged != null)
						OnColorChanged(sprite.color);

					if (redBecauseOfHitCooldown <= 0) {
						noColorCooldown = hitColorCooldown;
					}
				}

				if (noColorCooldown > 0) {
					noColorCooldown -= Time.deltaTime;
					Color newColor = Color.white;
					if (noColorCooldown > 0)
						newColor = Color.Lerp(currentHitColor, Color.white, 1 - (noColorCooldown / hitColorCooldown));

					if (sprite != null)
						sprite.color = newColor;
					
					if (OnColorChanged != null)
						OnColorChanged(newColor);
				}
				
				if (effect != null && effect.effectsName.Length > 0) {
					if (effectCooldown > 0)
						effectCooldown -= Time.deltaTime;
					// When CheckEffectToApply sets effectCooldown to -1, a newly chosen effect
					// fires on the next frame.
					if (effectCooldown < 0) {
						effectCooldown = effect.frequency;
						
						string randomEffect = effect.effectsName[UnityEngine.Random.Range(0, effect.effectsName.Length)];
						Vector2 source = transform.position;
						
						if (effectsUseCollider && col != null) {
							Bounds bounds = col.GetBounds();
							bounds.size = bounds.size - (bounds.size * effectsColliderReductionPercent);
							source = RandomEx.GetVector2(bounds);
						}
						else if (effectsDisplayArea != default(Rect)) {
							Vector2 area = RandomEx.GetVector2(-effectsDisplayArea.width / 2, effectsDisplayArea.width / 2,
							                 -effectsDisplayArea.height / 2, effectsDisplayArea.height / 2);
							
							// The random offset spans the rect's size around zero and is then
							// shifted by center minus half size, which is the rect's x and y.
							// Rect(0, 0, 2, 2) thus gives spawns within one unit of the object's
							// position.
							source = (Vector2)transform.position + area
								+ (effectsDisplayArea.center - effectsDisplayArea.size / 2);
						}
						else if (sprite != null) {
							source = RandomEx.GetVector2(sprite.bounds.min.x, sprite.bounds.max.x,
							                             sprite.bounds.min.y, sprite.bounds.max.y);
						}
						
						SpecialEffectScript spawned = SpecialEffectsBank.Create(randomEffect, source);
						if (spawned != null) {
							spawned.transform.localScale = effect.scale;
							spawned.transform.parent = transform;
						}
						else
							Logger.LogError(string.Concat("Effect missing for ", gameObject), "red");
					}
				}
			}

			/// <summary>
			/// Collision damage always counts as Fusion and is skipped when allowCollisionDamages
			/// is off.
			/// </summary>
			public void DamagePhysical(float damageCount, GameObject source) {
				if (allowCollisionDamages)
					Damage(damageCount, source, DamageTypes.Fusion);
			}

			public void DamageDelay(float delay, float damageCount, GameObject source, DamageTypes damageType) {
				// The checks in Damage run when the callback fires, not now, so invincibility
				// gained in the meantime still blocks the hit.
				StartCoroutine(Timer.Start(delay, () => Damage(damageCount, source, damageType)));
			}
			
			public void Damage(float damageCount, GameObject source, DamageTypes damageType) {
				// Once hp reaches zero, further hits are ignored, which keeps the death branch
				// below from running twice.
				if (IsInvincible || hp <= 0)
					return;

				// An enemy laser (an enemy Energy shot) is dropped while the laser shield protects.
				if (laserShield != null && UpgradesListScript.HasUpgrade(UpgradeType.InvincibilityLaser)) {
					ShotScript laser = source != null ? source.GetComponent<ShotScript>() : null;
					// Only energy shots from the other side are blocked, and only while
					// laserShield.IsProtected reports true.
					if (laser != null && laser.weaponClass == WeaponClass.Energy && laser.tag != gameObject.tag
						&& laserShield.IsProtected())
						return;
				}

				if (!allowDamages)
					damageCount = 0.0f;
				else
					if ( CanDamage != null )
						damageCount = CanDamage ( damageCount, source );

				if (damageCount <= 0)
					return;

				// For example, 10 damage against an armor multiplier of 0.5 removes 5 hp and picks
				// hitColorLowDamages.
				float armorMultiplier = ArmorTypesEx.GetDamageMultiplier(armorType, damageType);

				damageCount *= armorMultiplier;

				hp -= damageCount;

				CheckEffectToApply();
				
				if (sprite != null && redBecauseOfHitCooldown <= 0 && noColorCooldown <= 0) {
					redBecauseOfHitCooldown = hitColorDuration;
					
					Color color = hitColorMediumDamages;

					if (armorMultiplier < 1f)
						color = hitColorLowDamages;
					else if (armorMultiplier > 1f)
						color = hitColorHighDamages;
					
					currentHitColor = color;
				}
				
				if (hp <= 0) {
					// Stops the damage effects, awards score and disables the collider so no
					// further contacts arrive. Destroyed handlers then decide what happens to the
					// object.
					effect = null;

					if (score != null) {
						score.ConsumePoints();
					}

					if (col != null)
						col.enabled = false;
					
					bool destruct = true;

					if (Destroyed != null) {
						Destroyed(this, source);
						destruct = false;
					}
					
					if (destruct)
						Destroy(gameObject, 0.05f);
				} else {

					// -1 selects invincibleTimeInSeconds; if that is 0, no invincibility window
					// starts.
					SetInvincible(-1f);

					if (OnDamage != null) {
						OnDamage(damageCount, source);
					}
				}
				lastHpPercent = Percent;
			}

			public void CheckEffectToApply() {
				HealthDamageEffects old = effect;
				effect = null;
				// The last effect in array order whose threshold is met wins. With triggers 0.5
				// and 0.25 and health at 0.2, the 0.25 entry is chosen if it is listed last.
				foreach (var fx in effects) {
					if (Percent <= fx.purcentTrigger
						&& Percent <= lastHpPercent)
					{
						effect = fx;
					}
				}
				if (effect != old)
					effectCooldown = -1f;
			}

			public void KillSelf() {
				Kill(gameObject);
			}

			public void Kill(GameObject source) {
				// allowDamages is forced on so the full hp amount is not zeroed; invincibility
				// still blocks the kill.
				allowDamages = true;
				Damage(hp, source, DamageTypes.Fusion);
			}

			public void Heal(int healed) {
				hp += healed;
				// Clamped to 0..startHp and cut to a whole number: hp 2.5 healed by 1 becomes 3.
				hp = (int)Mathf.Clamp(hp, 0, startHp);
				if (OnHeal != null) {
					OnHeal(hp);
				}
				CheckEffectToApply();
				lastHpPercent = Percent;
			}

			public void HealAll() {
				// An overkill leaves hp below 0; healing starts from 0 so full health comes back.
				if (hp < 0)
					hp = 0;
				Heal (Mathf.CeilToInt (startHp));
			}
			
			public void SetInvincible(float customValue = -1f) {
				float time = customValue > 0 ? customValue : invincibleTimeInSeconds;
				
				// A call during an active window neither extends nor restarts it.
				if (time > 0 && !IsInvincible) {
					IsInvincible = true;
					
					if (OnInvincibilityStart != null) {
						OnInvincibilityStart();
					}
					
					StartCoroutine(Timer.Start(time, () => {
						IsInvincible = false;
						if (OnInvincibilityStop != null) {
							OnInvincibilityStop();
						}
					}));
				}
			}

			/**
			 * For the boss.
			 */
			public void RaiseDestroyedEvent() {
				EventEx.Raise(Destroyed, this, null);
			}

			void OnCollisionEnter2D(Collision2D otherCollider) {
				HandleCollisions(otherCollider);
			}
			
			void HandleCollisions(Collision2D otherCollider) {
				// Objects that share a tag never damage each other by contact. Both directions are
				// handled here: the other object's damage script hurts this one, and this object's
				// script hurts the other.
				if (otherCollider.gameObject.tag != gameObject.tag) {
					DamageOnCollisionScript otherdamageScript = otherCollider.gameObject.GetComponent<DamageOnCollisionScript>();
					
					if (otherdamageScript != null) {
						DamagePhysical(otherdamageScript.GetDamages(gameObject), otherCollider.gameObject);
					}
					
					DamageOnCollisionScript damageScript = GetComponent<DamageOnCollisionScript>();
					
					if (damageScript != null) {
						// Each GetDamages call can have side effects, such as a shockwave request
						// or, for bots, using up a hit.
						float damage = damageScript.GetDamages(otherCollider.gameObject);

						if (damage > 0) {
							HealthScript otherHealth = otherCollider.gameObject.GetComponent<HealthScript>();

							if (otherHealth != null) {
								otherHealth.DamagePhysical(damage, gameObject);
							}

							if (!string.IsNullOrEmpty(damageScript.effectToPlay)) {
								SpecialEffectsBank.Create(
									damageScript.effectToPlay,
									otherCollider.contacts[0].point,
									false,
									transform
								);
							}
						}
					}
				}
			}

			/// <summary>
			/// Enter and Stay both apply shot damage, so a lingering shot keeps hitting each
			/// physics step unless invincibility or destroyOnHit stops it.
			/// </summary>
			void OnTriggerEnter2D(Collider2D otherCollider) {
				HandleShotCollision(otherCollider);
			}
			
			void OnTriggerStay2D(Collider2D otherCollider) {
				HandleShotCollision(otherCollider);
			}
			
			void HandleShotCollision(Collider2D otherCollider) {
				ShotScript otherShot = otherCollider.gameObject.GetComponent<ShotScript>();
				if (otherShot != null && otherShot.tag != gameObject.tag) {
					Damage(otherShot.GetDamages(gameObject), otherShot.gameObject, otherShot.damageType);

					if (otherShot.destroyOnHit)
						otherShot.DestroyShotProperly(true);
				}
			}

			void OnDisable() {
				IsInvincible = false;
			}

			void OnLevelWasLoaded(int level) {}

			void OnDrawGizmosSelected() {

				Gizmos.color = Color.cyan;

				// Draws the effect spawn zone selected by effectsUseCollider: either the shrunk
				// collider bounds or the display area.
				if (effectsUseCollider) {
					if (col == null)
						col = GetComponent<Collider2D> ();
					Bounds bounds = col.GetBounds ();
					bounds.size = bounds.size - (bounds.size * effectsColliderReductionPercent);
					Gizmos.DrawWireCube (bounds.center, bounds.size);
				}
				else {
					Gizmos.DrawWireCube(
						transform.position + ((Vector3)effectsDisplayArea.center - (Vector3)effectsDisplayArea.size / 2)
						       , effectsDisplayArea.size);
				}
			}
		}
	}
}
