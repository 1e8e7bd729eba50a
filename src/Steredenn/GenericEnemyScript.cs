/*
 * Base enemy component that links BulletML triggers to animations, sounds and effects, and tracks
 * screen visibility for spawning and cleanup. Awake caches sprites, animators and bullet sources,
 * silences the sources and calls AwakeMe. Start disables the enemy, finds a parent WaveScript,
 * calls StartMe, reports itself to the wave and then spawns. Once spawned, each Update checks
 * visibility: the first time on screen enables the collider, leaving the screen stops bullet
 * sources, and leaving the scrolling bounds after having been seen destroys the object. Subclasses
 * extend the AwakeMe, StartMe, EnableMe, DisableMe, OnScreen, OutOfScreen and GetDirection hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Fenrirex.BulletML;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// One entry of the effect table. When a BulletML trigger matches trigger case-insensitively,
    /// its animation, optional new default, sound and effect play together; several entries may
    /// share one trigger.
    /// </summary>
    [Serializable]
    public class TriggerEffect
    {
        /// <summary>
        /// Correspond to trigger that can be found on BulletML files.
        /// </summary>
        [Tooltip("The trigger from BulletML files")]
        public string trigger;

        /// <summary>
        /// If effect and sound are both empty, the root animator is told this animation is
        /// mandatory.
        /// </summary>
        [Tooltip("The animation to play. Leave blank to play the trigger's name.")]
        public string animation;

        [Tooltip("The default animation")]
        public string animationNewDefault;

        /// <summary>
		/// The effect name to play. Can be blank.
		/// </summary>
		[Tooltip("The effect name to play. Can be blank.")]
        public string effect;

		/// <summary>
		/// The effect will be played on the gameObject's parent.
		/// </summary>
		[Tooltip("The effect will be played at the parent position")]
		public bool effectOnParent;

		/// <summary>
		/// The sound name to play. Can be blank.
		/// </summary>
		[Tooltip("The sound name to play. Can be blank.")]
        public string sound;

        /// <summary>
		/// Relative position of the effect (optionnal). (If both 0, effect position = parent position)
		/// </summary>
		[Tooltip("Relative position of the effect from the game object")]
        public Vector2 relativeEffectPosition;

        /// <summary>
        /// Passed to the spawned effect as its attached relative rotation.
        /// </summary>
        public float effectRotation;

    }

    /// <summary>
    /// The base class for enemies.
    /// Noticeable features :
    /// - Have an animator component (SimpleAnimator)
    /// - Have a SpriteRenderer link to one or multiple sub animators. 
    /// - Override OnScreen and OutOfScreen
    /// </summary>
    [RequireComponent(typeof(SimpleAnimator))]
    [RequireComponent(typeof(SpriteRenderer))]
	public class GenericEnemyScript : BulletMLLink
	{
	
        /// <summary>
        /// Found among children in Awake; ShipType falls back to a scene-wide search when none is
        /// found.
        /// </summary>
        protected EnemyType enemyType;
        protected SpriteRenderer[] sprites;
        protected SimpleAnimator animator;
        /// <summary>
        /// Also contains the root animator, since GetComponentsInChildren searches this object too;
        /// trigger playback skips it by comparison.
        /// </summary>
        protected SimpleAnimator[] subAnimators;
        /// <summary>
        /// Disabled in Awake and again on leaving the screen; subclasses decide when to enable
        /// them.
        /// </summary>
        protected BulletSourceScript[] bulletSources;
        protected WaveScript parentWave;



      
        /// <summary>
        /// Effect spawned by the most recent matching trigger entry, or null if that entry had no
        /// effect name.
        /// </summary>
        protected SpecialEffectScript lastEffect;
 
        /// <summary>
        /// Legacy name.
        /// If this unit must count for play score.
        /// </summary>
        [HeaderAttribute("Score")]
        [FormerlySerializedAs("killCount")]
        public bool countForPerfect = true;

		/// <summary>
		/// If this unit must count for wave cleaning.
		/// </summary>
		public bool countForWaveEnd = true;

        public bool countForWaveEndInLabyrinths = true;

        /// <summary>
        /// If sprite should flip when moving along the horizontal axis.
        /// </summary>
        [HeaderAttribute("Flip")]
        [Tooltip("The sprite will automatically flip if direction.x sign change")]
        public bool autoFlipX = false;

        /// <summary>
        /// If sprite should flip when moving along the vertical axis.
        /// </summary>
        [Tooltip("The sprite will automatically flip if direction.y sign change")]
        public bool autoFlipY = false;
     

        /// <summary>
        /// Minimum absolute direction component before a flip applies; with 0.35, a direction x of
        /// 0.3 keeps the default facing.
        /// </summary>
        public Vector2 flipSensitivity = new Vector2(0.35f, 0.35f);
        

        /// <summary>
        /// A list of effects to play when a BulletML trigger is set
        /// </summary>
        [Header("Effects")]
        public TriggerEffect[] effects = new TriggerEffect[]
        {
            new TriggerEffect() { trigger = "attack", effect = "FlashBoulette01"},
        };

     
		/// <summary>
		/// When false, triggers with no matching entry are skipped without a log line.
		/// </summary>
		public bool displayWarningIfEffectIsMissing = true;


        /// <summary>
        /// hasSpawn gates all per-frame work. wasOnScreen latches once the sprite is first visible,
        /// while previousOnScreen holds last frame's visibility so leaving the screen is caught on
        /// the frame it happens.
        /// </summary>
        protected bool hasSpawn;
        protected bool isOnScreen;
        protected bool previousOnScreen;
        protected bool wasOnScreen;

        /// <summary>
        /// Set by subclasses on death, after which Trigger ignores further BulletML events.
        /// </summary>
        protected bool destroyed;

        public bool WasOnScreen { get { return wasOnScreen; } }
        public bool HasSpawned { get { return hasSpawn; } }




        /// <summary>
        /// Resolved lazily: the child EnemyType found in Awake, otherwise the first EnemyType
        /// anywhere in the scene, otherwise Invalid.
        /// </summary>
        public ShipEnum ShipType
        {
            get
            {
                if (enemyType == null)
                {
                    enemyType = GameObject.FindObjectOfType<EnemyType>();
                }
                if (enemyType != null)
                {
                    return enemyType.shipType;
                }
                return ShipEnum.Invalid;
            }
        }

        /// <summary>
        /// Subclasses return false to suppress both spawn and kill analytics.
        /// </summary>
        public virtual bool ReportEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Extra value sent with spawn and kill analytics; 0 unless overridden.
        /// </summary>
        public virtual int Mark
        {
            get
            {
                return 0;
            }
        }

		
		private void Awake()
        {
            // All lookups run before AwakeMe so overrides can rely on these fields being filled.
            this.enemyType = GetComponentInChildren<EnemyType>();
            this.sprites = GetComponentsInChildren<SpriteRenderer>();
			this.animator = GetComponent<SimpleAnimator>();
			this.subAnimators = GetComponentsInChildren<SimpleAnimator>();
            this.bulletSources = GetComponentsInChildren<BulletSourceScript>();

            foreach (var source in bulletSources)
            {
                if (source != null)
                {
                    source.enabled = false;
                }
            }

            AwakeMe();
		}

        /// <summary>
        /// Called during awake
        /// </summary>
        protected virtual void AwakeMe()
        {
            // override me
		}

		/// <summary>
		/// Initialisation : try to find wave pattern
		/// </summary>
		private void Start()
        {
            // DisableMe runs before the wave lookup and StartMe, so the enemy starts with its
            // collider off until OnScreen and its subclass parts off until Spawn calls EnableMe.
            hasSpawn = false;
            DisableMe();
            parentWave = transform.GetComponentInParent<WaveScript>();
            StartMe();
            if (parentWave != null)
			{
				// The wave is told about this enemy before Spawn, while it is still disabled.
				parentWave.TriggerWave(this);
			}
            Spawn();
		}

		protected virtual void StartMe()
        {
            // override me
		}

		/// <summary>
		/// The scene name picks the analytics mode: "Challenge" gives 1, while "Game" and every
		/// other scene give 0.
		/// </summary>
		public virtual void Spawn () {
            hasSpawn = true;
            int gameMode = 0;
            if(SceneManager.GetActiveScene().name == "Game")
            {
                gameMode = 0;
            }else if(SceneManager.GetActiveScene().name == "Challenge")
            {
                gameMode = 1;
            }
            if (ReportEnabled)
            {
                GameServices.AnalyticsService.EnemySpawn(GameServices.SessionId, GameServices.GameId, gameMode, ShipType, Mark);
            }
            EnableMe();
		}

        /// <summary>
        /// Reports the kill of a reporting enemy; only kills by a ShotScript are reported, other
        /// sources send no analytics event.
        /// </summary>
        protected void ReportKill(GameObject source)
        {
            var script = source != null ? source.GetComponent<ShotScript>() : null;
            if (ReportEnabled && script != null)
            {
                GameServices.AnalyticsService.EnemyKilled(GameServices.SessionId, GameServices.GameId, 0, this.ShipType, this.Mark, script.weapon);
            }
        }

		protected virtual void DisableMe()
        {
            // The collider stays off until OnScreen turns it back on, so an enemy cannot collide
            // before it has first been seen.
            if (Collider2D != null)
            {
                Collider2D.enabled = false;
            }
        }

		protected virtual void EnableMe()
        {
		}

		protected virtual void OnScreen()
        {
            if (Collider2D != null)
            {
                Collider2D.enabled = true;
            }
		}

		/// <summary>
		/// Only bullet sources are stopped; the collider keeps its state.
		/// </summary>
		protected virtual void OutOfScreen()
        {
            foreach (var source in bulletSources)
            {
                if (source != null)
                {
                    source.enabled = false;
                }
            }
        }

        protected Collider2D _col2d;
        protected Rigidbody2D _rbody;
        protected SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Cached on first access; Unity's null check also treats a destroyed component as null, so
        /// the lookup repeats in that case.
        /// </summary>
        public virtual Collider2D Collider2D
        {
            get
            {
                if (_col2d == null)
                {
                    _col2d = GetComponent<Collider2D>();
                }
                return _col2d;
            }
        }

        public virtual Rigidbody2D Rigidbody2D
        {
            get
            {
                if (_rbody == null)
                {
                    _rbody = GetComponent<Rigidbody2D>();
                }
                return _rbody;
            }
        }

        public SpriteRenderer SpriteRenderer
        {
            get
            {
                if(_spriteRenderer == null)
                {
                    _spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return _spriteRenderer;
            }
        }

		/// <summary>
		/// Instantiaters that have already produced their object are toggled immediately; otherwise
		/// the requested state is applied through OnInstantiate when the object appears, adding one
		/// more handler per call.
		/// </summary>
		public virtual void EnableTrails(bool enable)
        {
			foreach (var instantiater in GetComponents<NestedPrefabInstantiater>())
            {
				if (instantiater.Instantiated == null)
                {
					instantiater.OnInstantiate += (t) =>
					{
						t.SetActive(enable);
					};
					continue;
				}
				instantiater.Instantiated.SetActive(enable);
			}
		}

        public virtual void OnBossSpawn(BossScript boss)
        {

        }

        /// <summary>
        /// Table effects play first. Then "load" sets "loaded" as the default animation and
        /// "unload" restores the previous default, so the enemy holds a loaded pose between the two
        /// triggers.
        /// </summary>
        public override void Trigger(GameObject source, String eventName)
		{
			if (destroyed)
			{
				return;
			}
			PlayAnimationAndEffectForTrigger(source, eventName, true);

			switch (eventName)
			{
				case "load":
					animator.SetDefault("loaded");

					break;
				case "unload":
					animator.RestoreDefault();
					break;

				default:
					break;
			}

		}

		/// <summary>
		/// For each matching entry, the root animator plays the animation and sub-animators play it
		/// only when they sit on the object that raised the trigger; the sound and effect then
		/// play, with parenting attaching the effect to this transform.
		/// </summary>
		protected void PlayAnimationAndEffectForTrigger(GameObject source, string trigger, bool parenting)
		{
			List<TriggerEffect> triggerEffects = GetTriggerEffects(trigger);
			if (triggerEffects.Count == 0)
			{
				if (displayWarningIfEffectIsMissing)
				{
					Logger.LogWarning(this + ": Missing effect for trigger " + trigger, "#ff5000ff");
				}
				return;
			}

            foreach (var triggerEffect in triggerEffects)
            {
                if (animator != null)
                {
                    var animationName = string.IsNullOrEmpty(triggerEffect.animation) ? triggerEffect.trigger : triggerEffect.animation;
                    bool animationIsMandatory = string.IsNullOrEmpty(triggerEffect.effect) && string.IsNullOrEmpty(triggerEffect.sound);

                    animator.Play(animationName, true, animationIsMandatory);
                    if (!string.IsNullOrEmpty(triggerEffect.animationNewDefault))
                    {
                        animator.SetDefault(triggerEffect.animationNewDefault);
                    }
                    //play animation for child animator(s)
                    foreach (var subAnimator in subAnimators)
                    {
                        if (subAnimator != animator && subAnimator != null && subAnimator.gameObject == source)
                        {
                            // Sub-animators mark the animation mandatory whenever the entry has no
                            // effect, regardless of the sound.
                            subAnimator.Play(animationName, true, string.IsNullOrEmpty(triggerEffect.effect));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(triggerEffect.sound))
                {
                    SoundsBank.PlayOneShot(triggerEffect.sound, transform);
                }

                Vector3 relativePosition = triggerEffect.relativeEffectPosition;
                // With effectOnParent, the offset becomes the vector from this object to its
                // parent, so the effect lands at the parent's position.
                if (triggerEffect.effectOnParent && transform.parent != null)
                {
                    relativePosition = transform.parent.position - transform.position;
                }

                lastEffect = PlayEffect(source, relativePosition, triggerEffect.effect, triggerEffect.effectRotation, parenting);
            }
        }

        /// <summary>
        /// Matches case-insensitively, so a BulletML trigger "Attack" matches the default "attack"
        /// entry; returns an empty list when nothing matches.
        /// </summary>
        protected List<TriggerEffect> GetTriggerEffects(string trigger)
        {
            List<TriggerEffect> matches = new List<TriggerEffect>();
            foreach (TriggerEffect t in effects)
            {
                if (t.trigger.ToLower() == trigger.ToLower())
                {
                    matches.Add(t);
                }
            }
            return matches;
        }


        /// <summary>
        /// Position defaults to the trigger source; a non-zero offset is applied from this object
        /// instead. Example: source at (2,0), this at (0,0), offset (1,1) gives (1,1), not (3,1).
        /// </summary>
        protected SpecialEffectScript PlayEffect(GameObject source, Vector3 relativePosition, string effect, float rotation = 0f, bool parenting = false)
        {
            if (string.IsNullOrEmpty(effect)) return null;
            Vector3 shootingPosition = source.transform.position;
            if (relativePosition != Vector3.zero)
            {
                shootingPosition = transform.position + relativePosition;
            }
            var triggerInstance = SpecialEffectsBank.Create(effect, shootingPosition, false, parenting ? transform : null);
            triggerInstance.attachedRelativeRotation = rotation;
            return triggerInstance;
        }

        protected virtual void Update()
        {
            if (hasSpawn)
            {
                UpdateSpawn();
                UpdateFlip();

            }

        }

        /// <summary>
        /// Visibility is tested against the main camera each frame. The first visible frame only
        /// calls OnScreen; on every other frame a visible-to-hidden change calls OutOfScreen, and
        /// ShouldBeDestroyed may remove the object.
        /// </summary>
        protected virtual void UpdateSpawn()
		{
			//determine if we went on-screen, off-screen, or destroyed      
			isOnScreen = SpriteRenderer.IsVisibleFrom(Camera.main);
			if (isOnScreen && !wasOnScreen)
			{
                wasOnScreen = true;

                OnScreen();

            }
			else
			{
				if (!isOnScreen && previousOnScreen)
				{
					OutOfScreen();
				}
				if (ShouldBeDestroyed())
				{
					Destroy(gameObject);
				}
			}

			previousOnScreen = isOnScreen;
		}

        /// <summary>
        /// Scale signs are rebuilt from absolute values each time, so the default facing returns
        /// once the direction falls below the threshold. Moving right makes x negative and moving
        /// down makes y negative; a zero direction leaves the scale as it was.
        /// </summary>
        protected void UpdateFlip()
        {
            float flip_x = 1f;
            float flip_y = 1f;

            Vector2 direction = GetDirection();
            //update invert
            if (direction != Vector2.zero)
            {
                if (autoFlipX && Mathf.Abs(direction.x) > Mathf.Abs(flipSensitivity.x) && direction.x > 0)
                {
                    flip_x = -1f;
                }
               
                if (autoFlipY && Mathf.Abs(direction.y) > Mathf.Abs(flipSensitivity.y) && direction.y < 0)
                {
                    flip_y = -1f;
                }

                if (autoFlipX || autoFlipY)
                {
                    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * flip_x, Mathf.Abs(transform.localScale.y) * flip_y, transform.localScale.z);
                }
            }
            
        }

        protected virtual Vector2 GetDirection()
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Never true before the enemy has been on screen, so enemies spawned outside the view wait
        /// to enter it. Afterwards, leaving the scrolling trigger rectangle on any side returns
        /// true; without scrolling the base check never removes it.
        /// </summary>
        protected virtual bool ShouldBeDestroyed()
		{
            if (!wasOnScreen)
            {
                return false;
            }
            if (PlayerScript.Scrolling != null)
            {
                var x_min = transform.position.x < PlayerScript.Scrolling.Trigger.xMin;
				var x_max = transform.position.x > PlayerScript.Scrolling.Trigger.xMax;
                var y_max = transform.position.y > PlayerScript.Scrolling.Trigger.yMax;
				var y_min = transform.position.y < PlayerScript.Scrolling.Trigger.yMin;
				return x_min || y_max || y_min || x_max;
			}
            return false;
		}
	}
}
