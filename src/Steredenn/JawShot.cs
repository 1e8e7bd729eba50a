/*
 * A jaw variant of VrilleShot whose hitboxes follow the frames of its "load" animation: frame 4
 * switches to the top and bottom colliders, frame 8 to the movement collider, and frame 12 clears
 * per-enemy hit counts so enemies can be hit again. Other frames not listed disable every
 * sub-collider. Hits while the main collider is on add mainDamageAddition, and the slowdown given
 * to a hit target depends on which collider is enabled. Each impact shakes the camera and, at most
 * once per short cooldown, circle-casts around the jaw to spawn impact effects and junk.
 * StopAttack resets the per-attack bullet list, cooldown and junk count.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Fenrirex.Steredenn
{	
    public class JawShot : VrilleShot
    {
        [Header("Jaw: Damages")] 
        public float mainDamageAddition;
        /// <summary>
        /// Holds the value from Awake, so each upgrade adds a share of the original: 10 with two
        /// 0.1 upgrades gives 12, not 12.1.
        /// </summary>
        public float BaseMainDamageAddition { get; set; }

        [Header("Jaw: Colliders")]
        public Collider2D mainCollider;
        public Collider2D topCollider;
        public Collider2D bottomCollider;
        public Collider2D movementCollider;

        private float effectsCooldown;
        /// <summary>
        /// Counts junk attempts during one attack and is reset by StopAttack.
        /// </summary>
        private int junkEffectCount;

        [Header("Jaw: effects")]
        public int effectsPerHit = 4;
        private const float EFFECTS_SPAWN_COOLDOWN = 0.015f;
        /// <summary>
        /// The count is increased before the check, so at most 9 junk effects spawn per attack.
        /// </summary>
        private const int MAX_JUNK_PER_ATTACK = 10;
        /// <summary>
        /// Bullets already handled this attack, so each one spawns effects only once.
        /// </summary>
        private List<GameObject> hitObjects = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();
            this.BaseMainDamageAddition = this.mainDamageAddition;
        }

        public override void StopAttack()
        {
            base.StopAttack();
            this.hitObjects.Clear();
            this.effectsCooldown = 0;
            this.junkEffectCount = 0;
        }
        
        protected override void UpdateMe()
        {
            base.UpdateMe();

            // When the jaw moves, one hitbox or the other must be used.
            if (this.vrilleAnimator.Current.name == "load")
            {
                // Frames 1–3, 5–7 and 9–11 keep whatever colliders the previous switch frame set.
                switch (this.vrilleAnimator.Frame)
                {
                    case 1:
                    case 2:
                    case 3:
                        break;

                    case 4:
                        this.DisableSubColliders();
                        this.topCollider.enabled = true;
                        this.bottomCollider.enabled = true;
                        break;

                    case 5:
                    case 6:
                    case 7:
                        break;

                    case 8:
                        this.DisableSubColliders();
                        this.movementCollider.enabled = true;
                        break;

                    case 9:
                    case 10:
                    case 11:
                        break;

                    case 12:
                        if (this.hitsPerEnemy != null)
                        {
                            this.hitsPerEnemy.Clear();
                        }
                        break;

                    default:
                        this.DisableSubColliders();
                        break;
                }
            }

            if (this.effectsCooldown > 0)
            {
                this.effectsCooldown -= Time.deltaTime;
            }
        }

        public override float GetDamages(GameObject g)
        {
            var dmgs = base.GetDamages(g);
            // The bonus applies only to hits that deal positive damage while the main collider is
            // enabled.
            if (this.mainCollider.enabled)
            {
                if (dmgs > 0)
                {
                    dmgs += this.mainDamageAddition;
                }
            }
            return dmgs;
        }

        protected override void PlayImpact()
        {
            CameraShaker.ShakeCamera(0.2f, 0.1f);

            // Camera shake happens on every impact, but effect casts are limited to one per 0.015
            // s.
            if (this.effectsCooldown <= 0)
            {
                effectsCooldown = EFFECTS_SPAWN_COOLDOWN;
                this.Ray();
            }
        }

        private void Ray()
        {
            // With the top collider on, four circles of radius 0.4 are cast above and below the
            // jaw. Otherwise one circle of radius 0.6 is cast just ahead of it.
            if (this.topCollider.enabled)
            {
                Vector2 top1 = (Vector2)this.transform.position + new Vector2(-0.2f, 1.0f);
                Vector2 top2 = (Vector2)this.transform.position + new Vector2(-0.2f, 0.5f);

                Vector2 bottom1 = (Vector2)this.transform.position + new Vector2(-0.2f, -1.0f);
                Vector2 bottom2 = (Vector2)this.transform.position + new Vector2(-0.2f, -0.5f);

                // A zero direction makes each cast an overlap test at its start circle.
                this.ParseRays(Physics2D.CircleCastAll(top1, 0.4f, Vector2.zero));
                this.ParseRays(Physics2D.CircleCastAll(top2, 0.4f, Vector2.zero));
                this.ParseRays(Physics2D.CircleCastAll(bottom1, 0.4f, Vector2.zero));
                this.ParseRays(Physics2D.CircleCastAll(bottom2, 0.4f, Vector2.zero));
            }
            else
            {
                Vector2 center = (Vector2)this.transform.position + new Vector2(0.5f, -0.1f);
    
                this.ParseRays(Physics2D.CircleCastAll(center, 0.6f, Vector2.zero));
            }
        }

        private void ParseRays(RaycastHit2D[] rays)
        {
            int bulletLayer = LayerMask.NameToLayer("Bullets");
            int specialBulletLayer = LayerMask.NameToLayer("BulletsEnemySpecial");

            foreach (var ray in rays)
            {
                bool cont = false;
                if (ray.collider.gameObject.layer == bulletLayer
                    || ray.collider.gameObject.layer == specialBulletLayer)
                {
                    // Colliders on the two bullet layers get effects only on their first cast this
                    // attack. Any other collider gets them on every cast.
                    if (!hitObjects.Contains(ray.collider.gameObject))
                    {
                        this.hitObjects.Add(ray.collider.gameObject);
                    }
                    else
                    {
                        cont = true;
                    }
                }

                if (!cont)
                {
                    this.SpawnEffect(ray, ray.transform);
                    this.SpawnJunks(ray);
                }
            }
        }

        private void SpawnEffect(RaycastHit2D hit, Transform t)
        {
            // Impact effects spawn only on objects tagged Enemy or Neutral. Junk spawns for any
            // hit.
            if (t.gameObject.tag == "Enemy" ||
                t.gameObject.tag == "Neutral")
            {
                var p = hit.point + RandomEx.GetVector2(-0.3f, 0.3f, -0.15f, -0.15f);
                SpecialEffectsBank.Create("ImpactJaw", p);
            }
        }

        private void SpawnJunks(RaycastHit2D r)
        {
            // The bound is rolled again on each check, giving 1 or 2 exclusive. The first pass
            // always runs and a second runs half the time, so each hit tries 1 or 2 junk effects.
            for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++)
            {
                this.junkEffectCount++;
                if (this.junkEffectCount < MAX_JUNK_PER_ATTACK)
                {
                    var effect = SpecialEffectsBank.Create("MiniJunk", r.point);
                    var move = effect.GetComponent<MoveScript>();
                    move.randomDirection = false;
                    move.speed = UnityEngine.Random.Range(0.01f, 0.025f);
                    move.direction = RandomEx.GetVector2(-1, 0.2f, -0.75f, 0.75f);
                }
            }
        }

        /// <summary>
        /// Later checks override earlier ones, so the main collider wins over movement, which wins
        /// over top and bottom. With the main and top colliders both on, the result is slow 0 and
        /// stop time 0.5.
        /// </summary>
        protected override void ChangeStopValues(StopMovingScript stop)
        {
            var slow = 0.0f;
            var stopTime = 0.5f;
            
            if (this.topCollider.enabled || this.bottomCollider.enabled)
            {
                slow = 0.5f;
                stopTime = 0.1f;
            }
            
            if (this.movementCollider.enabled)
            {
                slow = 0.15f;
                stopTime = 0.3f;
            }
            
            if (this.mainCollider.enabled)
            {
                slow = 0.0f;
                stopTime = 0.5f;
            }
            
            stop.SetValues(slow, stopTime);
        }

        /// <summary>
        /// mainCollider is left untouched. Only the three sub-colliders are switched off.
        /// </summary>
        public override void DisableSubColliders()
        {
            this.topCollider.enabled = false;
            this.bottomCollider.enabled = false;
            this.movementCollider.enabled = false;
        }

        public override void UpgradeDamages(float percent)
        {
            base.UpgradeDamages(percent);
            mainDamageAddition += this.BaseMainDamageAddition * percent;
        }

        /// <summary>
        /// These draw the same circles that Ray casts: red for the single front cast, yellow for
        /// the four top and bottom casts.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Vector2 center = (Vector2)this.transform.position + new Vector2(0.5f, -0.1f);
            Gizmos.DrawWireSphere(center, 0.6f);

            Gizmos.color = Color.yellow;
            center = (Vector2)this.transform.position + new Vector2(-0.2f, 1.0f);
            Gizmos.DrawWireSphere(center, 0.4f);
            center = (Vector2)this.transform.position + new Vector2(-0.2f, 0.5f);
            Gizmos.DrawWireSphere(center, 0.4f);

            Gizmos.color = Color.yellow;
            center = (Vector2)this.transform.position + new Vector2(-0.2f, -1.0f);
            Gizmos.DrawWireSphere(center, 0.4f);
            center = (Vector2)this.transform.position + new Vector2(-0.2f, -0.5f);
            Gizmos.DrawWireSphere(center, 0.4f);
        }
    }
}
