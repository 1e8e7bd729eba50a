/*
 * A charged explosive shot. SetCharge chooses, from charges, the ChargeThreshold with the highest
 * minChargePercent not above the given charge, and copies its damage, radius, frag count, effects,
 * sprite, animation and particle size onto the shot. Explode only acts while the shot lies inside
 * the player's scrolling trigger. There it runs the base explosion and spreads fragCount frag
 * shots evenly around a circle, passing on the launcher and the damage bonus. Reset clears
 * fragCount when the pooled object is a real shot.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// One row of the charge table, made serializable so rows can be filled in the inspector.
    /// </summary>
    [Serializable]
    public class ChargeThreshold
    {
        public float minChargePercent;
        public int damages;
        public int fragCount;
        public float explosionRadius;

        public Sprite shotSprite;
        public SimpleAnimation shotAnimation;
        public string shotSound;

        public string explosionEffect;
        public string explosionSound;
    }

    /// <summary>
    /// Special explosible shot which is shot after charging its power.
    /// </summary>
    public class ChargeCannonShot : ExplodableShotScript
    {
        /// <summary>
        /// Order does not matter: SetCharge checks every row.
        /// </summary>
        public ChargeThreshold[] charges;
		
        private int fragCount;
        [Header("Fragmentation")]
        public GameObject fragShotPrefab;

        private ChargeThreshold chargeData;
        private float charge = 1;

        /// <summary>
        /// For example, thresholds 0, 0.5 and 1 with charge 0.7 select the 0.5 row. With equal
        /// thresholds the first row is kept, because the comparison is strict. If no row qualifies,
        /// nothing is copied and the shot keeps its previous values; only a log line notes it.
        /// </summary>
        public void SetCharge(float charge)
        {
            this.Charge = charge;

            this.chargeData = null;
            foreach (var data in charges)
            {
                if (this.Charge >= data.minChargePercent)
                {
                    if (this.chargeData == null ||
                        (this.chargeData != null && this.chargeData.minChargePercent < data.minChargePercent))
                    {
                        chargeData = data;
                    }
                }
            }

            if (chargeData != null)
            {
                this.explosionEffect = chargeData.explosionEffect;
                this.explosionSound = chargeData.explosionSound;
                this.damage = chargeData.damages;
                this.radius = chargeData.explosionRadius;
                this.fragCount = chargeData.fragCount;

                var spriteRenderer = GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = chargeData.shotSprite;
                var anim = GetComponent<SimpleAnimator>();
                anim.defaultAnimation = chargeData.shotAnimation;

                SoundsBank.PlayOneShot(chargeData.shotSound, this.transform);

                // Particle size follows the chosen threshold, not the exact charge.
                this.SetParticles(GetComponentInChildren<ParticleSystem>(), chargeData.minChargePercent);
            }
            else
            {
                Logger.Log("No suitable effects found for charge " + charge);
            }
        }

        protected override void Explode()
        {
            if (PlayerScript.Scrolling != null)
            {
                // Outside the trigger nothing happens: no explosion and no frags.
                if (PlayerScript.Scrolling.Trigger.Contains(this.transform.position))
                {
                    base.Explode();

                    // Just in case
                    if (this.chargeData == null)
                    {
                        // When SetCharge was never called, this fills fragCount from the current
                        // Charge before the frag loop runs.
                        this.SetCharge(Charge);
                    }

                    for (int i = 0; i < this.fragCount; i++)
                    {
                        var shot = GameObject.Instantiate(this.fragShotPrefab) as GameObject;
                        shot.transform.position = this.transform.position;
                        shot.transform.parent = this.transform.parent;

                        var move = shot.GetComponent<MoveScript>();
                        if (move != null)
                        {
                            // Each frag gets angle i × 360 / fragCount, applied to (1,1,1). With 4
                            // frags they leave at 45°, 135°, 225° and 315°.
                            var angleDeg = (i) * (360.0f / fragCount);
                            move.direction = Quaternion.Euler(0, 0, angleDeg) * Vector3.one;
                            move.direction.Normalize();
                        }

                        var frag = shot.GetComponent<ChargeCannonFragShot>();
                        if (frag != null)
                        {
                            frag.launcherParent = this.launcherParent;
                            // The frag's damage is its own base damage scaled by this shot's
                            // bonus, and the bonus is passed on too.
                            frag.damage = frag.BaseDamage * (1 + this.DamagesBonusPercent);
                            frag.DamagesBonusPercent = this.DamagesBonusPercent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// fragCount is cleared only when prefabModel carries a ChargeCannonShot. A null model
        /// leaves it unchanged.
        /// </summary>
        internal override void Reset(UnityEngine.GameObject prefabModel)
        {
            base.Reset(prefabModel);

            // Truely a shot, and not an explosion
            if (prefabModel != null)
            {
                // Shot so reset things
                var shot = prefabModel.GetComponent<ChargeCannonShot>();
                if (shot != null)
                {
                    this.fragCount = 0;
                }
            }
        }

        /// <summary>
        /// Size equals the charge and lifetime is half of it. A charge of 0 is treated as 0.15,
        /// which gives size 0.15 and lifetime 0.075.
        /// </summary>
        private void SetParticles(ParticleSystem particles, float charge)
        {
            if (particles == null)
            {
                return;
            }

            if (charge == 0)
            {
                charge = 0.15f;
            }

            particles.startSize = 0.5f * charge * 2.0f;
            particles.startLifetime = 0.5f * charge;
        }

        public float Charge
        {
            get 
            {
                return this.charge; 
            }
            set 
            {
                this.charge = value; 
            }
        }
    }
}
