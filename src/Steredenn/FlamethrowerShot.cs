using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Shot for the Flamethrower weapon.
    /// </summary>
    public class FlamethrowerShot : ShotScript 
    {
        private const float MAX_DURATION = 3.0f;

        [Header("Flamethrower")]
        public bool burn = true;
        public float burnRate = 0.15f;
        public string flamesEffect = FlameDamagesScript.BIG_FLAMES;

        /// <summary>
        /// Overriden because we need to increase burn damages
        /// each time we hit a new target.
        /// </summary>
        public override float GetDamages(GameObject gameObject)
        {
            var dmgs = base.GetDamages(gameObject);

            // If target hit
            if (dmgs != 0)
            {
                // Flame if said so
                if (this.burn)
                {
                    this.Burn(gameObject);
                }
            }

            return dmgs;
        }

        private void Burn(GameObject g)
        {
            if (this.burn)
            {
                var burn = g.AddOrGetComponent<FlameDamagesScript>();
                burn.SetFireEffect(this.flamesEffect);
                // Each damaging hit extends the target's burn by burnRate, capped at MAX_DURATION;
                // at 0.15 it takes 20 hits to reach 3 s.
                burn.duration += this.burnRate;
                burn.duration = Mathf.Clamp(burn.duration, 0, MAX_DURATION);
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(this.Collider2d.bounds.center, ((CircleCollider2D)this.Collider2d).radius);
        }
    }
}
