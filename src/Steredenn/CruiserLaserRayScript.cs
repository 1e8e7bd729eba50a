/*
 * Drives one cruiser laser ray part. Each phase it plays swings it from its current angle to
 * startRotation in 0.25 s, then on to endRotation over 2 s. The "laserstart" and "laserstop"
 * events spawn and clear the beam effect and its sounds. A static laser cache object is shared by
 * every instance, so only the ray that creates it plays the start and loop sounds. StopLaser runs
 * on phases this part doesn't play, on destruction and on removal, and does nothing unless the
 * laser is on.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class CruiserLaserRayScript : BossPartScript
    {
        /// <summary>
        /// Shared by all instances; null means no ray currently holds the cache.
        /// </summary>
        private static SpecialEffectScript laserCache;

        [Header("Laser ray")]

        public Vector3 startRotation = new Vector3(0, 0, 45);

        public Vector3 endRotation = Vector3.zero;

        [Header("Laser ray sounds")]

        public string startSound = "cruiserMKI_C_In";

        public string loopSound = "cruiserMKI_C_Lp";

        public string endSound = "cruiserMKI_C_Out";

        /// <summary>
        /// Compared with Time.frameCount % 2, so 0 or 1 picks which frame parity stops the laser at
        /// once. Any other value always takes the delayed path.
        /// </summary>
        public int laserModulo;

        private Vector3 savedRotation;

        private bool laserOn;

        protected override void StartMe()
        {
            // Starts at rest at endRotation.
            transform.rotation = Quaternion.Euler(endRotation);

            base.StartMe();
        }

        public override bool PhasePlayed(CombatPhase phase)
        {
            bool played = base.PhasePlayed(phase);

            if (played)
            {
                // Saved so StopLaser can turn the part back to this angle one second after
                // stopping.
                this.savedRotation = transform.rotation.eulerAngles;

                StartCoroutine(Interpolators.Linear(0.0f, 1.0f, 0.25f, (stepUp) => {
                    transform.rotation = Quaternion.Euler(Vector3.Lerp(this.savedRotation, this.startRotation, stepUp));
                }, () => {

                    StartCoroutine(Interpolators.Linear(0.0f, 1.0f, 2.0f, (stepDown) => {
                        transform.rotation = Quaternion.Euler(Vector3.Lerp(this.startRotation, this.endRotation, stepDown));
                    }));
                }));
            }
            else
            {
                // A phase this part doesn't play ends any laser still running.
                StopLaser(true);
            }

            return played;
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();

            if (lastEffect != null)
            {
                lastEffect.transform.localRotation = Quaternion.identity;
            }
        }

        public override void Trigger(GameObject source, string eventName)
        {
            if (eventName == "laserstop")
            {
                if (this.lastEffect != null)
                {
                    // For example, on frame 101 with laserModulo 1 the laser stops now and the
                    // loop sound keeps going. On frame 100 it stops a second later as the last
                    // one, which also stops the loop sound.
                    if (Time.frameCount % 2 == laserModulo)
                    {
                        StopLaser(false);
                    }
                    else
                    {
                        StartCoroutine(Timer.Start(1.0f, () => {
                            StopLaser(true);
                        }));
                    }
                }
            }
            else
            {
                if (eventName == "laserstart")
                {
                    // Marked on before the base trigger, so a later StopLaser has work to do.
                    this.laserOn = true;

                    if (laserCache == null)
                    {
                        laserCache = SpecialEffectsBank.Create("Cruiser-LaserCache", transform.position, false, this.transform);
                        SoundsBank.PlayOneShot(this.startSound, transform);
                        SoundsBank.Play(this.loopSound, transform);
                    }
                }

                base.Trigger(source, eventName);
            }
        }

        private void StopLaser(bool last)
        {
            if (!laserOn)
            {
                return;
            }

            if (laserCache != null)
            {
                // Destroys the shared cache, so the next laserstart from any ray recreates it and
                // replays the sounds.
                Destroy(laserCache.gameObject);
            }

            if (last)
            {
                SoundsBank.Stop(this.loopSound);
            }

            SpecialEffectsBank.Remove(this.lastEffect);

            // The end sound plays on the parent transform only while this part still has health.
            if (health.hp > 0)
            {
                SoundsBank.PlayOneShot(this.endSound, transform.parent);
            }

            PlayAnimationAndEffectForTrigger(gameObject, "laserstop", true);

            StartCoroutine(Timer.Start(1.0f, () => {
                transform.rotation = Quaternion.Euler(this.savedRotation);
            }));

            // Cleared last, so a second call, such as Destroyed followed by OnDestroy, returns
            // early.
            laserOn = false;
        }

        protected override void Destroyed(HealthScript h, GameObject source)
        {
            StopLaser(true);
            base.Destroyed(h, source);
        }

        private void OnDestroy()
        {
            if (!SteredennGameScript.IsQuitting)
            {
                StopLaser(true);
            }
        }
    }
}
