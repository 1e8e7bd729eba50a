/*
 * A pooled self-aiming shot that glides out after launch, plays its load animation, then keeps
 * finding a target through the scene's EnemyTargeter and firing fragPrefab copies at it until its
 * ammo runs out or it leaves the screen. UpdateMe drives it each frame: it advances the eased
 * move, counts down shootCooldown to start SearchAndDestroy, and starts Unload when ammo is spent
 * or the sprite is not visible. Unload and destruction by damage both end in Stop, which ends the
 * looped attack sound, and DestroyShotProperly. Reset has to run before each reuse: it refills
 * ammoLeft, restores HP, rotation and collider, and sets firstFrame so the start sound plays once.
 */
using UnityEngine;
using System.Collections;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Shot created by bots upgrade : autotargeting.
    /// </summary>
    public class BotsShot : ShotScript 
    {
        /// <summary>
        /// Seconds between SearchAndDestroy attempts. Each attempt fires at most one frag. It also
        /// sets the muzzle flash rate, which never goes below 0.25.
        /// </summary>
        [Header("Bots")]
        public float shootingRate = 0.1f;
        /// <summary>
        /// Each component of a random offset in [-dispersion, dispersion] is added to the
        /// normalized aim direction. The offset comes after normalization, so the final vector's
        /// length can differ from 1.
        /// </summary>
        public float dispersion = 0.1f;

        public GameObject fragPrefab;
        public GameObject weaponPosition;
        public GameObject weaponFlashPosition;
        /// <summary>
        /// Base ammo per life. Reset adds the bots ammo bonus, truncated: 50 with a 0.2 bonus gives
        /// 60. A failed search costs ceil(ammo / 10), so 5 here.
        /// </summary>
        public int ammo = 50;

        public bool playSearchEffect = true;
        public string searchEffect = "BotChargement";

        [Header("Sounds")]
        public string soundStart = "bouletGreen";
        /// <summary>
        /// Empty means each shot plays soundAttack as a one-shot. Non-empty means one looped
        /// instance is kept in loopSound until Stop.
        /// </summary>
        public string soundLoopAttack = string.Empty;
        public string soundAttack = "blastPink";
        public string soundStopAttack = string.Empty;

        /// <summary>
        /// When set, the aim point is the target position plus 0.2 s of the target's current
        /// velocity.
        /// </summary>
        public bool shootWithPrediction;
        /// <summary>
        /// When set, each frag is rotated so its local x axis follows its final direction.
        /// </summary>
        public bool autoRotation;

        protected EnemyTargeter targeter;

        protected SimpleAnimator animator;
        protected HealthScript health;
        protected Rigidbody2D rbody2d;

        /// <summary>
        /// Set by the load animation's callback in OnEnable and cleared by Unload, Reset and
        /// destruction. Shooting only counts down while this is true.
        /// </summary>
        protected bool loaded;
        protected bool unloading;
        protected float shootCooldown;

        /// <summary>
        /// Minimum seconds between muzzle flashes: shootingRate 0.1 gives 0.25.
        /// </summary>
        protected float muzzleRate;
        protected float muzzleCooldown;

        /// <summary>
        /// Change this to add or remove damages to the Bots
        /// </summary>
        public float BotsDamageBonus { get; set; }

        /// <summary>
        /// Set by Reset and cleared by UpdateMe after the start sound plays.
        /// </summary>
        protected bool firstFrame;
        protected int ammoLeft;

        protected HealthScript currentTarget;
        protected bool isSearching;
        /// <summary>
        /// The first search is silent. Later ones replay the search effect, the load animation and
        /// the search sound.
        /// </summary>
        protected int searchesCount;
        protected bool isRotating;
        protected FMOD.Studio.EventInstance loopSound;

        protected float baseAmmo;
        /// <summary>
        /// HP after the bonus was added in Awake. Reset restores this value.
        /// </summary>
        protected float baseHp;
		
		/// <summary>
		/// Added to both ends of the random launch distance in OnEnable.
		/// </summary>
		protected float launchDistanceBonus;

        /// <summary>
        /// Move state: UpdateMe lerps from moveStart to moveEnd over moveBaseDuration seconds with
        /// an ease-out curve.
        /// </summary>
        protected bool isMoving;
        protected Vector3 moveDirection;
        protected float moveTime;
        protected float moveBaseDuration;
        protected float moveDistance;
        protected Vector3 moveStart;
        protected Vector3 moveEnd;

        protected override void Awake()
        {
            base.Awake();

            this.animator = this.GetComponent<SimpleAnimator>();
            rbody2d = this.GetComponent<Rigidbody2D>();

            this.health = this.GetComponent<HealthScript>();
            // Destruction from damage goes through the same cleanup as running dry (its attack
            // sound stopped too), and clearing loaded and ammoLeft keeps UpdateMe from firing or
            // starting another unload afterwards.
            this.health.Destroyed += (h, src) =>
                {
                    this.Stop();
                    this.DestroyShotProperly(true);
                    this.loaded = false;
                    this.ammoLeft = 0;
                };
            // The HP bonus is added once per Awake; Reset gives a pooled bot this full HP back.
            this.health.hp += UpgradesListScript.GetBotsHPBonus();
            this.baseHp = this.health.hp;

            this.targeter = FindObjectOfType<EnemyTargeter>();

            this.timeToLiveInSeconds = -1;

            // For example, shootingRate 0.1 gives muzzleRate 0.25, so flashes appear at most every
            // quarter second even though shots come every 0.1 s.
            this.muzzleRate = Mathf.Max(0.25f, shootingRate);
            this.muzzleCooldown = this.muzzleRate;
        }


        void OnEnable()
        {
            if (PlayerManagerScript.Player1 != null)
            {
                // Subscribed once on each use from the pool. The matching unsubscribe is in
                // DestroyShotProperly, so every path that ends the bot has to go through it or the
                // pause handler stays attached.
                PlayerManagerScript.Player1.OnPause -= OnPlayerPause;
                PlayerManagerScript.Player1.OnPause += OnPlayerPause;
            }

            this.animator.enabled = true;
            // The completion callback sets loaded, so no shooting can start before the load
            // animation ends.
            this.animator.Play("load", true, true, animation =>
                {
                    this.loaded = true;
                    if (playSearchEffect)
                    {
                        SpecialEffectsBank.Create(searchEffect,
                            this.transform.position, false, this.transform);
                    }
                });
            // The launch pushes right by a random 0.5 to 1 unit, plus launchDistanceBonus, over
            // 0.42 s.
            Move(new Vector3(1, 0), UnityEngine.Random.Range(0.5f + launchDistanceBonus, 1f + launchDistanceBonus), 0.42f);
        }

        /// <summary>
        /// The direction is summed with any pending direction and normalized, the duration is added
        /// to the one still pending, and the distance replaces the old one. moveTime is reset to 0,
        /// so UpdateMe recomputes start and end from the current position. For example, (1,0), 0.8,
        /// 0.42 followed mid-move by (0,1), 0.5, 0.3 gives direction (0.707, 0.707), duration 0.72
        /// and distance 0.5.
        /// </summary>
        public void Move(Vector3 dir, float distance, float duration)
        {
            moveDirection += dir;
            moveDirection.Normalize();
            moveBaseDuration += duration;
            moveDistance = distance;
            moveTime = 0;
            isMoving = true;
        }

        protected override void UpdateMe()
        {
            if (firstFrame)
            {
                firstFrame = false;
                SoundsBank.PlayOneShot(this.soundStart, this.transform);
            }

            if (isMoving && moveTime < moveBaseDuration)
            {
                // Velocity is zeroed each frame so physics does not fight the scripted position.
                rbody2d.velocity = Vector2.zero;

                // moveTime 0 marks the first frame of a move, so the endpoints are taken from
                // where the bot is now.
                if (moveTime == 0)
                {
                    this.moveStart = this.transform.position;
                    this.moveEnd = this.moveStart + this.moveDirection * this.moveDistance;
                }

                moveTime += Time.deltaTime;
                // The fraction of elapsed time is clamped before easing: 0.21 s into 0.42 s gives
                // 0.5 on the curve's input.
                float x = Mathf.Clamp(moveTime / moveBaseDuration, 0, 1);
                x = Interpolators.EaseOutCurve.Evaluate(x);

                transform.position = Vector3.Lerp(moveStart, moveEnd, x);

                // At the end, direction and duration are cleared so the next Move starts from
                // nothing instead of adding to this one.
                if (x >= 1)
                {
                    isMoving = false;
                    moveDirection = Vector2.zero;
                    moveBaseDuration = 0;
                }
            }

            // Prepare to shoot when we don't unload
            if (!unloading)
            {
                // Shoot when loaded
                if (loaded)
                {
                    this.muzzleCooldown -= Time.deltaTime;
                    this.shootCooldown -= Time.deltaTime;
                    if (shootCooldown <= 0)
                    {
                        // isSearching keeps coroutines from overlapping. A search with no target
                        // holds the flag for 0.3 to 0.45 s, so ticks during that time are skipped.
                        this.shootCooldown = this.shootingRate;

                        if (!isSearching)
                        {
                            StartCoroutine(this.SearchAndDestroy());
                        }
                    }

                    // Unload sets unloading on its first run, so this branch stops calling it from
                    // the next frame.
                    if (ammoLeft <= 0)
                    {
                        StartCoroutine(this.Unload());
                    }
                }

                // Unload when out of screen
                if (!SpriteRenderer.isVisible && Time.frameCount > 1)
                {
                    StartCoroutine(this.Unload());
                }
            }

            base.UpdateMe();
        }

        protected IEnumerator SearchAndDestroy()
        {
            this.isSearching = true;

            // Without a target, any attack loop sound is stopped before a new target is requested.
            if (currentTarget == null)
            {
                Stop();
                if (this.searchesCount > 0)
                {
                    if (playSearchEffect)
                    {
                        SpecialEffectsBank.Create(searchEffect,
                            this.transform.position, false, this.transform);
                    }
                    this.animator.Play("load");

                    SoundsBank.PlayOneShot(SoundsList.BotsSearch, transform);
                }

                currentTarget = targeter.AcquireTarget(this.gameObject);
                this.searchesCount++;
            }

            // A target that is no longer valid is dropped here. This same call then takes the
            // ammo-loss branch.
            if (currentTarget != null && !currentTarget.IsValidTarget)
            {
                currentTarget = null;
            }

            // Shoot at current target
            if (currentTarget != null)
            {
                var dir = Shoot();

                // angle2 is the unsigned angle, 0 to 180, between the shot direction and up. It is
                // negated when the target is to the right, then wrapped into 0 to 360. For
                // example, direction (1,0) with the target on the right gives 90, then -90, then
                // 270, the same heading as the -90 rotation Reset sets.
                float angle1 = this.transform.rotation.eulerAngles.z;
                float angle2 = Vector2.Angle(dir, new Vector2(0, 1));
                if (this.transform.position.x < currentTarget.transform.position.x)
                {
                    angle2 *= -1;
                }

                if (angle2 < 0)
                {
                    angle2 += 360;
                }

                // Rotate only if not rotating
                if (!this.isRotating)
                {
                    this.isRotating = true;
                    StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve,
                        angle1,
                        angle2, 
                        0.15f, 
                        (step) =>
                        {
                            this.transform.rotation = Quaternion.Euler(0, 0, step);
                        }, () =>
                        {
                            this.isRotating = false;
                        }));
                }
            }
            // Lose a tenth of the ammo (at least 1) if no target
            else
            {
                // The loss is based on ammo, not ammoLeft: 50 costs 5 per failed search, and 5
                // costs 1. The Max keeps it at 1 or more even when ammo is 0.
                int loss = Mathf.CeilToInt(this.ammo / 10.0f);
                this.ammoLeft -= Mathf.Max(1, loss);
                // The random pause spaces out failed searches before isSearching is cleared.
                yield return new WaitForSeconds(0.3f + UnityEngine.Random.Range(0, 0.15f));
            }

            this.isSearching = false;
        }

        /// <summary>
        /// Only acts when a loop instance exists, so the stop sound plays only after a looped
        /// attack.
        /// </summary>
        protected virtual void Stop()
        {
            if (loopSound != null)
            {
                loopSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                loopSound = null;

                if (!string.IsNullOrEmpty(this.soundStopAttack))
                {
                    SoundsBank.PlayOneShot(this.soundStopAttack, transform);
                }
            }
        }

        /// <summary>
        /// Returns the frag's final direction, which SearchAndDestroy uses for the bot's rotation,
        /// or zero when there is no target and nothing is fired.
        /// </summary>
        protected virtual Vector2 Shoot()
        {
            if (currentTarget != null)
            {
                // Each fired frag costs one ammo.
                this.ammoLeft--;
                var shot = GameObject.Instantiate(this.fragPrefab) as GameObject;
                shot.transform.position = this.weaponPosition.transform.position;
                shot.transform.parent = LauncherScript.ShotsRoot.transform;
                var move = shot.AddOrGetComponent<MoveScript>();

                // Calculate direction toward enemy
                if (currentTarget != null)
                {
                    var pos = (Vector2)currentTarget.transform.position;
                    if (this.shootWithPrediction)
                    {
                        var targetBody = currentTarget.GetComponent<Rigidbody2D>();
                        if (targetBody != null)
                        {
                            // Very poor aiming. Just reducing the gap a bit.
                            pos += targetBody.velocity * 0.2f;
                        }
                    }

                    move.direction = Vector3.Normalize(pos - (Vector2)this.transform.position);

                    // Add dispersion on direction
                    move.direction += RandomEx.GetVector2(-this.dispersion, this.dispersion, -this.dispersion, this.dispersion);
                }
                else
                {
                    // Shoot forward
                    move.direction = new Vector2(1, Random.Range(-0.3f, 0.3f));
                }

                // Autorotation after moving bullet direction
                if (autoRotation)
                {
                    shot.transform.rotation = Quaternion.FromToRotation(new Vector3(1, 0), move.direction);
                }

                this.animator.Play("attack");
                if (!string.IsNullOrEmpty(this.soundLoopAttack))
                {
                    // The loop sound is created once per attack and kept in loopSound; Stop halts
                    // it and clears the field.
                    if (this.loopSound == null)
                    {
                        this.loopSound = SoundsBank.Play(this.soundLoopAttack, this.transform);
                    }
                }
                else
                {
                    SoundsBank.PlayOneShot(this.soundAttack, this.transform);
                }

                // The flash is throttled by muzzleCooldown, which UpdateMe decreases only while
                // loaded.
                if (muzzleCooldown <= 0)
                {
                    muzzleCooldown = this.muzzleRate;

                    // The flash falls back to the frag's position when no flash point is assigned.
                    var effect = SpecialEffectsBank.Create("FlashBoulette01",
                        this.weaponFlashPosition != null ? this.weaponFlashPosition.transform.position : shot.transform.position, false, this.transform);
                    if (effect != null)
                    {
                        effect.attachedRelativeRotation = -90;
                    }
                }

                var shotScript = shot.GetComponent<ShotScript>();
                if (shotScript != null)
                {
                    // Add bonus damages to shot
                    shotScript.damage = shotScript.BaseDamage + shotScript.BaseDamage * this.BotsDamageBonus;
                }

                return move.direction;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// Stops shooting at once, waits 0.5 s, plays the unload animation, waits 0.5 s more, then
        /// destroys. The unloading flag makes later calls do nothing.
        /// </summary>
        protected IEnumerator Unload()
        {
            if (!this.unloading)
            {
                this.unloading = true;
                this.loaded = false;
                this.Stop();

                yield return new WaitForSeconds(0.5f);

                this.UnloadAnimation();
                yield return new WaitForSeconds(0.5f);

                this.DestroyShotProperly(false);
            }
        }

        protected virtual void UnloadAnimation()
        {
            this.animator.Play("unload");
        }

        public override void DestroyShotProperly(bool hit)
        {
            // The destruction sound and small explosion play on both paths, a hit and an unload.
            SoundsBank.PlayOneShot(SoundsList.BotsDestruction, this.transform);
            SpecialEffectsBank.Create("ExplosionSmall01", transform.position);
            if (PlayerManagerScript.Player1 != null)
            {
                // Removing the pause handler here pairs with the subscription in OnEnable.
                PlayerManagerScript.Player1.OnPause -= OnPlayerPause;
            }

            base.DestroyShotProperly(hit);
        }

        /// <summary>
        /// Prepares a pooled bot for its next launch. It must clear the flags that Unload and
        /// destruction left set.
        /// </summary>
        internal override void Reset()
        {
            this.unloading = false;
            this.firstFrame = true;
            this.loaded = false;
            this.ammoLeft = this.ammo + (int)(this.ammo * UpgradesListScript.GetBotsAmmoBonus());

            currentTarget = null;
            searchesCount = 0;
            // A search cut off when the bot went back to the pool no longer blocks the next ones.
            isSearching = false;

            // A bot back from the pool died last time: its HP and collider come back.
            if (this.health != null)
            {
                this.health.hp = this.baseHp;
                this.Collider2d.enabled = true;
            }

            // -90 on z is the same heading as angle 270, the one SearchAndDestroy computes for a
            // shot straight to the right.
            this.transform.rotation = Quaternion.Euler(0, 0, -90);

            base.Reset();
        }

        /// <summary>
        /// When paused, the loop sound is stopped by name. When resumed, a new instance replaces
        /// loopSound only if an attack was running.
        /// </summary>
        private void OnPlayerPause(bool paused)
        {
            if (!string.IsNullOrEmpty(this.soundLoopAttack))
            {
                if (paused)
                {
                    SoundsBank.Stop(this.soundLoopAttack);
                }
                else if (this.loopSound != null)
                {
                    // Only an attacking bot plays its loop again, and keeps it so Stop reaches it.
                    this.loopSound = SoundsBank.Play(this.soundLoopAttack, this.transform);
                }
            }
        }
    }
}
