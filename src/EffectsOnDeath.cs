/*
 * Plays particle effects, a camera shake and a sound when an object dies. Start picks the trigger:
 * a BossScript's obliteration first, then a HealthScript's Destroyed event, then OnDestroy. A shot
 * gets nothing but an error log. PlayAllEffects spawns the configured effects, each placed on or
 * inside the sprite bounds and, with a Rigidbody2D, nudged along its velocity.
 */
using UnityEngine;

namespace Fenrirex {
	namespace Steredenn {

		/**
		 * This class permits to play on particles effects on destroy.
		 * 
		 * The script must be placed somewhere on the object itself.
		 * 
		 * The script triggers when the object is destroyed (with Object.Destroy(gameobject)),
		 * except for units with HealthScript, in which case it calls the trigger only when
		 * the object declare itself destroyed (with the HealthScript).
		 */
		[System.Serializable]
		public class EffectOnDeath {
			/// <summary>
			/// Settings for one kind of effect: which effect to spawn, where around the sprite it
			/// goes, how many instances appear and how fast they drift.
			/// </summary>
			[Header("General")]
			public string name;
			public EffectSpawnLocation spawnLocation;
			public int minInstances = 1;
			public int maxInstances = 4;

			[Header("Move")]
			public bool randomTrajectory = true;
			public float minSpeed = 0.01f, maxSpeed = 0.05f;
		}

		public class EffectsOnDeath : MonoBehaviour {

			[Header("Effects")]
			public EffectOnDeath[] effects;
			public bool protectedFromLaserDestruction = false;

			[Header("Manual binding")]
			public SpriteRenderer spriteRenderer;
			private Rigidbody2D rbody2d;

			/// <summary>
			/// True only when no death event exists, so that OnDestroy does the spawning. The boss
			/// branch keeps the default false.
			/// </summary>
			private bool playOnDestroy;
			
			[Header("Shaking")]
			public bool shake = true;
			public float shakeIntensity = 0.1f;
			public float shakeDuration = 0.1f;
			
			[Header("Sound")]
			public string sound = string.Empty;

			void Start() {
				rbody2d = GetComponent<Rigidbody2D>();
				if (spriteRenderer == null)
					spriteRenderer = GetComponent<SpriteRenderer>();

                BossScript boss = GetComponent<BossScript>();
				HealthScript health = GetComponent<HealthScript>();
				ShotScript shot = GetComponent<ShotScript>();
                if (boss != null)
                    boss.OnObliteration += () =>
                    {
                        PlayAllEffects(true);
                    };
                else if (health != null) {
					playOnDestroy = false;
					health.Destroyed += (obj, source) => {
						PlayAllEffects(true);
					};
				}
				else if (shot != null) {
					playOnDestroy = false;
					Logger.LogError("Nope: don't use EffectsOnDeath with shots, it's doesn't work well with pooling.",
					                "red");
				}
				else
					playOnDestroy = true;
			}

			/// <summary>
			/// Spawns only for objects that have none of BossScript, HealthScript or ShotScript.
			/// </summary>
			void OnDestroy() {
				if (playOnDestroy)
					PlayAllEffects(true);
			}
			
			public void PlayAllEffects(bool visible) {
				// A destroyed Unity object compares equal to null, so an event raised after
				// destruction does nothing.
				if (this == null)
					return;
				
				if (visible && enabled) {
					SpawnEffects();
					
					if (shake)
						CameraShaker.ShakeCamera(shakeIntensity, shakeDuration);
					if (!string.IsNullOrEmpty(sound))
						SoundsBank.PlayOneShot(sound, transform);
				}
			}
			
			void SpawnEffects() {
				if (effects.Length > 0) {
					int totalSpawned = 0;
                    foreach (var eff in effects) {
						
						if (eff.minInstances == 1 && eff.maxInstances == 1) {
							totalSpawned = 1;
							CreateEffects(1, eff);
						}
						else {
                            // The int overload of Random.Range excludes its upper bound, so the
                            // defaults 1 and 4 give 1, 2 or 3 instances.
                            int instances = UnityEngine.Random.Range(eff.minInstances, eff.maxInstances);
							totalSpawned += CreateEffects(instances, eff);
						}
					}
					
					// If every draw came out zero, one randomly chosen effect is spawned so that
					// at least one appears.
					if (totalSpawned == 0 && effects.Length > 0) {
						EffectOnDeath eff = effects[UnityEngine.Random.Range(0, effects.Length)];
						CreateEffects(1, eff);
					}
				}
			}

			int CreateEffects(int instances, EffectOnDeath effect) {
				int totalInstances = 0;
				for (int i = 0; i < instances; i++) {

					// Falls back to the object's position when there is no sprite renderer or the
					// location is neither borders nor inside.
					Vector3 source = transform.position;

					if (spriteRenderer != null) {

                        Bounds sRendBounds = spriteRenderer.bounds;

                        if (effect.spawnLocation == EffectSpawnLocation.RendererBorders)
                        {

                            Bounds sRendExpanded = spriteRenderer.bounds;
                            // Bounds.Expand grows the whole size by the amount, half on each side.
                            // A 0.6 by 2 sprite grows by 0.6, which is 0.3 on each side, capped at
                            // 1 in total.
                            sRendExpanded.Expand(Mathf.Min(1f, Mathf.Min(spriteRenderer.bounds.size.x, spriteRenderer.bounds.size.y)));

                            // Picks one of four sides. Each band lies between the sprite edge and
                            // the expanded edge, along the expanded length.
                            int type = UnityEngine.Random.Range(0, 4);
							if (type == 0) {
                                //top
                                source = RandomEx.GetVector2(sRendExpanded.min.x,
															sRendExpanded.max.x,
															sRendBounds.max.y,
															sRendExpanded.max.y);
							}
							else if (type == 1) {
                                //bottom
                                source = RandomEx.GetVector2(sRendExpanded.min.x,
															sRendExpanded.max.x,
															sRendBounds.min.y,
															sRendExpanded.min.y);
							}
							else if (type == 2) {
                                //left
                                source = RandomEx.GetVector2(sRendBounds.min.x,
															sRendExpanded.min.x,
															sRendBounds.min.y,
															sRendExpanded.max.y);
							}
							else if (type == 3) {
                                // right
                                source = RandomEx.GetVector2(sRendBounds.max.x,
															sRendExpanded.max.x,
															sRendBounds.min.y,
															sRendExpanded.max.y);
							}
						}
						else if (effect.spawnLocation == EffectSpawnLocation.Inside) {
							source = RandomEx.GetVector2(sRendBounds.min.x,
															sRendBounds.max.x,
															sRendBounds.min.y,
															sRendBounds.max.y);
						}
					}

					totalInstances++;
                    Vector3 bonusSpeed = Vector3.zero;
                    
                    // Shifting the spawn by a tenth of the velocity places effects ahead of a
                    // moving object.
                    if (rbody2d != null) bonusSpeed = rbody2d.velocity * 0.1f;

                    CreateEffect(effect, source + bonusSpeed);
				}
				return totalInstances;
			}

			static void CreateEffect(EffectOnDeath effect, Vector3 source) {

				SpecialEffectScript sfx = SpecialEffectsBank.Create(effect.name, source);

				if (sfx != null) {
					MoveScript move = sfx.GetComponent<MoveScript>();

					if (move != null) {
						// Only when the effect has a MoveScript: the direction is picked within
						// the -1..1 square on both axes, and the speed between minSpeed and
						// maxSpeed.
						if (effect.randomTrajectory) {
							move.direction = RandomEx.GetVector2(-1f,1f,-1f,1f);
						}
						move.speed = Random.Range(effect.minSpeed, effect.maxSpeed);
					}
				}
			}
		}
	}
}
