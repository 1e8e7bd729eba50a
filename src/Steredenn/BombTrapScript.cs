/*
 * A proximity bomb. Once the first player comes within TriggerRadius, it arms, plays a sound and
 * the "on" animation, and after CountdownTimeInSeconds kills itself through its HealthScript. Its
 * destruction, whether from the countdown or from other damage, runs Explode. Explode applies
 * delayed fusion damage to every HealthScript inside ExplosionRadius.
 */
using Fenrirex.Steredenn;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    [RequireComponent(typeof(HealthScript))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class BombTrapScript : DamageOnCollisionScript
    {
        /// <summary>
        /// Set once when the bomb arms, so the distance check, sound and countdown happen only once
        /// per bomb.
        /// </summary>
        private bool activated = false;
        public float ExplosionRadius = 1f;
        public float TriggerRadius = 1.7f;
        public float CountdownTimeInSeconds = 1f;

        private HealthScript health;
        private PlayerScript player = null;
        private SimpleAnimator animator;

        void Start()
        {
            player = PlayerManagerScript.Player1;
            health = GetComponent<HealthScript>();
            // Hooking Destroyed makes the explosion follow any death, including one caused by
            // weapons before the countdown ends.
            health.Destroyed += (h, source) => { Explode(); };
            animator = GetComponent<SimpleAnimator>();
        }

        void Update()
        {
            if (player != null && !activated)
            {
                var dist = Vector3.Distance(player.transform.position, transform.position);
                if (dist <= TriggerRadius)
                {
                    activated = true;
                    SoundsBank.PlayOneShot(SoundsList.BombTrapOn, transform);
                    StartCoroutine(Timer.Start(CountdownTimeInSeconds, () =>
                    {
                        // The hp check skips KillSelf when the bomb already died during the
                        // countdown, so it is not killed twice.
                        if (this.gameObject != null && health != null && health.hp > 0)
                        {
                            health.KillSelf();
                        }
                    }));
                    animator.Play("on");
                }
            }
        }

        void Explode()
        {
            Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, this.ExplosionRadius);
            foreach (var hitCollider in hitColliders)
            {
                var h = hitCollider.gameObject.GetComponent<HealthScript>();
                if (h != null)
                {
                    // Each target gets its own random 0.1–0.25 s delay, so hits from one blast
                    // land staggered.
                    h.DamageDelay(Random.Range(0.1f, 0.25f), GetDamages(hitCollider.gameObject), gameObject, DamageTypes.Fusion);
                }
            }
        }
    }

}
