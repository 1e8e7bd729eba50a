/*
 * Gives a shot its own health, so other attacks can shoot it down, and can cap how much damage one
 * hit deals to it. When the HealthScript raises Destroyed, the shot goes through
 * DestroyShotProperly, which fades any BulletML bullet, kills the health and then runs the base
 * destruction. The isDestroying flag makes that sequence run at most once per use. Reset clears
 * the flag, refills health, re-enables the collider and clears child particles so a pooled shot
 * can be reused.
 */
using Fenrirex.BulletML;
using UnityEngine;
using Fenrirex.Steredenn;

[RequireComponent(typeof(HealthScript))]
[RequireComponent(typeof(DamageOnCollisionScript))]
    public class DestructableShotScript : ShotScript
    {
        [Header("Destructable Shot")]
        public bool limitDamagesPerHit;
        /// <summary>
        /// Used only when limitDamagesPerHit is set at Start: a 25-damage hit is clamped to 10, and
        /// a negative amount becomes 0.
        /// </summary>
        public float maxDamagesPerHit = 10;
        public bool targetable;

        protected HealthScript health;

        /// <summary>
        /// Set on the first DestroyShotProperly call, so later calls do nothing, including one that
        /// comes back through the Destroyed handler. Only Reset clears it.
        /// </summary>
        protected bool isDestroying;

        protected override void Start()
        {
            base.Start();

            health = GetComponent<HealthScript>();
            health.Destroyed += (h, s) => DestroyShotProperly(true);

			// The flag is read only here, so changing limitDamagesPerHit after Start has no effect
			// on the cap.
			if(limitDamagesPerHit)
				health.CanDamage += (dmg, source) => Mathf.Clamp(dmg,0,this.maxDamagesPerHit);
        }

        public override void DestroyShotProperly(bool hit)
        {
			if(isDestroying == false)
			{
            	isDestroying = true;

				BulletScript bullet = GetComponent<BulletScript>();

				// Shots without a BulletScript skip the fade and are still destroyed.
				if(bullet != null)
					bullet.FadeEffect(true);

            	health.KillSelf();

            	base.DestroyShotProperly(hit);
			}
        }

        internal override void Reset()
        {
            // Without clearing this, a recycled shot could never be destroyed again.
            isDestroying = false;
            if( health!=null )
            	health.HealAll();

            if (Collider2d != null)
                Collider2d.enabled = true;

            var systems = GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in systems)
            {
                if (ps != null)
                {
                    ps.Clear();
                }
            }

            base.Reset();
        }

        public HealthScript Health
        {
            get
            {
                // Fetched lazily so callers get the component even before Start has run.
                if (health == null) health = GetComponent<HealthScript>();
                return health;
            }
        }
    }
