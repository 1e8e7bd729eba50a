/*
 * Drives one killable part of a boss through the boss's combat phases. PhasePlayed looks up the
 * part's reactions by phase name and applies each match: it turns the part on or off, swaps the
 * BulletML file, sets the collider, plays an animation or effect and can heal the part. A part
 * with no matching reaction can be switched off, or its whole GameObject deactivated. StartMe
 * hooks HealthScript.Destroyed, so the part's death reports the partkilled trigger to its Boss and
 * shuts down its bullets and collider. While the part is active, UpdateSpawn turns its bullets on
 * or off from the boss behaviour's Attack flag.
 */
using Fenrirex.BulletML;
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// One entry per phase name; PhasePlayed applies every entry whose phase matches, so with
    /// duplicate names the later entry's settings win and it becomes currentReaction.
    /// </summary>
    [Serializable]
    public class BossPartTriggerReaction
    {
        /// <summary>
        /// True calls EnableMe (part active, bullets reset); false calls DisableMe.
        /// </summary>
        public bool enabled = true;

        /// <summary>
        /// Applied after enabled, so it overrides the collider state that EnableMe or DisableMe
        /// just set.
        /// </summary>
        public bool colliderEnabled = true;

        /// <summary>
        /// Phase name
        /// </summary>
        public string phase;

        /// <summary>
        /// Applied last in the reaction, through HealthScript.HealAll.
        /// </summary>
        public bool heal;

        /// <summary>
        /// Copied into the bullet source's xmlFile even when null, but only if the part has a
        /// BulletSourceScript in its hierarchy.
        /// </summary>
        public TextAsset bulletML;

        /// <summary>
        /// Play an animation when phase starts
        /// </summary>
        public string animation;

        /// <summary>
        /// Play an effect when phase starts
        /// </summary>
        public string effect;
    }

    /// <summary>
    /// A part that can be killed, and that willbe useable/visible only in certain phase
    /// </summary>
    [RequireComponent(typeof(HealthScript))]
    public class BossPartScript : GenericEnemyScript
    {
        /// <summary>
        /// Sent for this part and, with killMyChildren, for each child it destroys.
        /// </summary>
        public const string PartKilledTrigger = "partkilled";

        [Header("Boss Part")]
        public BossPartTriggerReaction[] reactions;

        /// <summary>
        /// When no reaction matches a phase, the part is disabled, except in the temporary-phase
        /// case handled in PhasePlayed.
        /// </summary>
        public bool disableIfNotReaction = true;
        /// <summary>
        /// The GameObject comes back on at the start of the next PhasePlayed call, because that
        /// method activates it before searching.
        /// </summary>
        public bool disableGameObjectIfNoReaction;
        /// <summary>
        /// StartMe raises hp to float.MaxValue and adds a CanDamage handler that returns 0 for any
        /// damage.
        /// </summary>
        public bool totallyInvincible;
        /// <summary>
        /// Applied to the collider only by BossStarted.
        /// </summary>
        public bool colliderDefaultEnabled = true;
        public bool mandatory = true;
        /// <summary>
        /// On death, the sprite is swapped and the animator is disabled, so no animation frame
        /// replaces the new sprite.
        /// </summary>
        public Sprite spriteOnDestroy;
        public bool disableOnDestroy;
        public bool disableSpriteOnDestroy;
        /// <summary>
        /// On death, each child GameObject is destroyed and reported to the boss.
        /// </summary>
        public bool killMyChildren;

        protected HealthScript health;
        protected BulletSourceScript bullets;
        /// <summary>
        /// Holds the last matching reaction and keeps it through phases where nothing matches.
        /// </summary>
        protected BossPartTriggerReaction currentReaction;
        /// <summary>
        /// Set only by EnableMe and DisableMe; UpdateSpawn drives the bullets only while it is
        /// true.
        /// </summary>
        protected bool partActive = false;
        /// <summary>
        /// Remembers whether the previous PhasePlayed call matched; this feeds the temporary-phase
        /// case.
        /// </summary>
        protected bool reactedLastPhase = false;

        [Header("Destruction")]
        public string triggerOnDestroy = string.Empty;

        override protected void StartMe()
        {
            base.StartMe();

            // May find nothing; every later use checks bullets for null.
            this.bullets = this.GetComponentInChildren<BulletSourceScript>();
            this.health = GetComponent<HealthScript>();
            this.health.Destroyed += Destroyed;

            if (this.totallyInvincible)
            {
                this.health.hp = float.MaxValue;
                this.health.CanDamage += (dmg, source) =>
                {
                    return 0;
                };
            }
        }

        protected override void EnableMe()
        {
            partActive = true;
            if (bullets != null)
            {
                bullets.enabled = true;
                // Called on each enable, after enabled is set.
                bullets.Reset();
            }
            if (Collider2D != null)
            {
                Collider2D.enabled = true;
            }
        }

        protected override void DisableMe()
        {
            partActive = false;
            if (bullets != null)
            {
                bullets.enabled = false;
            }
            if (Collider2D != null)
            {
                Collider2D.enabled = false;
            }
        }

        /// <summary>
        /// The collider is the boss's to set (BossStarted, then each phase's reaction), so a part
        /// coming on screen after its boss keeps it.
        /// </summary>
        protected override void OnScreen()
        {
        }

        /// <summary>
        /// Always false, so this check never removes a part; parts end through Destroyed or
        /// BossDestroyed.
        /// </summary>
        protected override bool ShouldBeDestroyed()
        {
            return false;
        }

        /// <summary>
        /// Runs from HealthScript.Destroyed, hooked in StartMe.
        /// </summary>
        protected virtual void Destroyed(HealthScript h, GameObject source)
        {
            if (killMyChildren)
            {
                foreach (var child in this.transform.GetChildren())
                {
                    Destroy(child.gameObject);
                    // Unity's Destroy is deferred to the end of the frame, so the child is still
                    // valid when it is passed to Trigger here.
                    Boss.Trigger(child.gameObject, PartKilledTrigger);

                }
            }

            // Reports to the owning boss first, then through this object's own Trigger.
            Boss.Trigger(this.gameObject, PartKilledTrigger);
            Trigger(this.gameObject, PartKilledTrigger);

            // Trigger
            if (!string.IsNullOrEmpty(this.triggerOnDestroy))
            {
                Boss.Trigger(gameObject, this.triggerOnDestroy);
            }

            // Kill
            if (spriteOnDestroy != null)
            {
                SpriteRenderer.sprite = spriteOnDestroy;
                // Stops the animator, which would otherwise overwrite the sprite just set.
                this.animator.enabled = false;
            }
            if (bullets != null)
            {
                bullets.enabled = false;
            }
            if (Collider2D != null)
            {
                Collider2D.enabled = false;
            }

            if (disableOnDestroy)
            {
                // DisableMe also clears partActive, so UpdateSpawn stops switching the bullets.
                DisableMe();
            }

            if (disableSpriteOnDestroy && SpriteRenderer != null)
            {
                SpriteRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Sets the collider to its configured default; later phase reactions may change it.
        /// </summary>
        public void BossStarted()
        {
            if (Collider2D != null)
            {
                Collider2D.enabled = colliderDefaultEnabled;
            }
        }

        public void BossDestroyed()
        {
            // Disabling the component also stops Unity from calling its update methods.
            DisableMe();
            this.enabled = false;
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();

            // Each spawn update, an active part fires only while the boss behaviour reports
            // Attack.
            if (this.bullets != null && partActive && this.Boss != null && this.Boss.Behaviour != null)
            {
                this.bullets.enabled = this.Boss.Behaviour.Attack;
            }
        }

        /// <summary>
        /// Test if the part will react to a certain phase
        /// </summary>
        public bool ReactTo(string phaseName)
        {
            // If dead...
            if (this.health == null || this.health.hp <= 0)
            {
                // A missing HealthScript counts as dead here, so the part never reacts.
                return false;
            }

            // Search reaction
            foreach (var r in this.reactions)
            {
                if (r.phase == phaseName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the boss part has reacted to the phase
        /// </summary>
        public virtual bool PhasePlayed(CombatPhase phase)
        {
            // If dead...
            if (this.health != null && this.health.hp <= 0)
            {
                // A dead part is left untouched and reactedLastPhase keeps its old value.
                return false;
            }

            bool reacted = false;

            // Reactivates a GameObject that disableGameObjectIfNoReaction turned off in an earlier
            // phase.
            base.gameObject.SetActive(true);

            // Search reaction
            foreach (var r in this.reactions)
            {
                // The loop does not break, so all entries for this phase run in array order.
                if (r.phase == phase.phaseName)
                {
                    reacted = true;
                    currentReaction = r;

                    if (r.enabled)
                    {
                        EnableMe();
                    }
                    else
                    {
                        DisableMe();
                    }

                    // Animation
                    if (!string.IsNullOrEmpty(r.animation))
                    {
                        this.animator.Play(r.animation, true, true);
                    }

                    // Effect
                    if (!string.IsNullOrEmpty(r.effect))
                    {
                        SpecialEffectsBank.Create(r.effect, this.transform.position);
                    }

                    // Bullet
                    if (bullets != null)
                    {
                        // Replaced even when the new file is null.
                        bullets.xmlFile = r.bulletML;
                    }

                    // Collider
                    if (Collider2D != null)
                    {
                        Collider2D.enabled = r.colliderEnabled;
                    }

                    // Health
                    if (r.heal)
                    {
                        health.HealAll();
                    }
                }
            }

            // Disable if nothing done
            if (!reacted && this.disableIfNotReaction)
            {
                // Example: the part reacted to phase A, and a temporary phase T with no entry
                // follows, whose first change leads to phase B that the part reacts to. The part
                // then stays enabled with only its bullets off, so it is not reset between A and
                // B. Only changes[0] is checked.
                bool disable = true;

                // Special condition: does NOT react to a temporary phase (because, otherwise, the player have to kill the part two times: one time during the temporary phase, and one time during the next phase
                if (this.reactedLastPhase && phase.TemporaryPhase && this.ReactTo(phase.changes[0].nextPhaseName))
                {
                    disable = false;

                    if (this.bullets != null)
                    {
                        // But remove bullets
                        this.bullets.enabled = false;
                    }
                }

                if (disable)
                {
                    DisableMe();

                    if (disableGameObjectIfNoReaction)
                    {
                        // Happens after DisableMe, so bullets and collider are already off.
                        base.gameObject.SetActive(false);
                    }
                }
            }

            // Read by the next call's temporary-phase check.
            this.reactedLastPhase = reacted;

            return reacted;
        }

        /// <summary>
        /// The health of the part
        /// </summary>
        public HealthScript Health
        {
            get
            {
                if (health == null)
                {
                    // Fetched on demand, so a caller that runs before StartMe still gets the
                    // component.
                    health = GetComponent<HealthScript>();

                }
                return health;
            }
        }

        // Don't report, we are killed by the boss itself
        public override bool ReportEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The owner boss
        /// </summary>
        public BossScript Boss
        {
            // Destroyed calls Boss.Trigger directly, so Boss has to be set before the part can
            // die.
            get;
            set;
        }

        /// <summary>
        /// Parts are active by default
        /// </summary>
        public bool IsActive
        {
            get
            {
                return partActive;
            }
        }
    }
}
