/*
 * A fire shot that plays its sound on Start. Once its remaining timeToLive drops below the
 * particles' start lifetime, it stops emitting and disables its collider, so existing flames fade
 * out without dealing damage. With a start lifetime of 0.5 s, that is the final half second. Reset
 * clears leftover particles for reuse, and OnDestroy spawns endEffect when one is set.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Shot which draws fire.
    /// </summary>
    public class FireShot : ShotScript 
    {
        public ParticleSystem particles;
        [Header("Fire options")]
        public string sound = SoundsList.Fire;
        public string startEffect = "Explosion2";
        public string endEffect = string.Empty;

        protected override void Start()
        {
            base.Start();
            if (!string.IsNullOrEmpty(this.sound))
            {
                SoundsBank.PlayOneShot(this.sound, this.transform);
            }
        }

        protected override void UpdateMe()
        {
            base.UpdateMe();

            if (this.timeToLive < this.particles.startLifetime)
            {
                this.particles.Stop();
                if (this.Collider2d != null)
                {
                    this.Collider2d.enabled = false;
                }
            }
        }

        internal override void Reset()
        {
            this.particles.Clear();
            base.Reset();
        }

        void OnDestroy()
        {
            if (!string.IsNullOrEmpty(this.endEffect))
            {
                SpecialEffectsBank.Create(this.endEffect, transform.position);
            }
        }
    }
}
