using UnityEngine;

namespace Fenrirex.Steredenn
{	
    /// <summary>
    /// Only difference from <see cref="BotsShot"/> is that it shoots flame
    /// like someone would whith a flamethrower.
    /// </summary>
    public class FlamesBotShot : BotsShot
    {
        [Header("Flames")]
        public ParticleSystem particles;
        private bool flameOn;

        protected override void Awake()
        {
            base.Awake();
            // The flame starts off and is only shown between the first Shoot and the next Stop.
            this.particles.Stop();
        }

        protected override UnityEngine.Vector2 Shoot()
        {
            // Start attack if not already flaming
            if (!flameOn)
            {
                // flameOn keeps particles.Play from restarting the emitter on every shot.
                flameOn = true;
                particles.Play();
            }

            return base.Shoot();
        }

        protected override void Stop()
        {
            // Stop flame
            if (this.flameOn)
            {
                this.flameOn = false;
                particles.Stop();
            }

            base.Stop();
        }

        internal override void Reset()
        {
            this.particles.Stop();
            base.Reset();
        }
    }
}
