using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Sub-shot from the <see cref="ChargeCannonShot"/>.
    /// 
    /// It must not damage the player for a small amount of time.
    /// </summary>
    public class ChargeCannonFragShot : ExplodableShotScript
    {
        public float timeBeforeColliderOn = 0.5f;

        void OnEnable()
        {
            // The collider stays off for timeBeforeColliderOn seconds each time the frag is
            // enabled, so fragments cannot hit anything, the player included, right after they
            // spawn.
            this.Collider2d.enabled = false;
            StartCoroutine(Timer.Start(this.timeBeforeColliderOn, () =>
                {
                    this.Collider2d.enabled = true;
                }));
        }

        protected override void Explode()
        {
            base.Explode();
            // Frags are destroyed outright and not returned to any pool.
            Destroy(this.gameObject);
        }
    }
}
