using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Burns the object it is added to for a while, with a fire effect.
    /// </summary>
    public class FlameDamagesScript : MonoBehaviour
    {
        public const string BIG_FLAMES = "BigFlames";

        /// <summary>
        /// Time between two burns.
        /// </summary>
        private const float BURN_RATE = 0.25f;

        /// <summary>
        /// Burn time left, in seconds.
        /// </summary>
        public float duration;

        /// <summary>
        /// Damage dealt each second while burning.
        /// </summary>
        public float damagesPerSecond = 2f;

        private string fireEffectName;
        private SpecialEffectScript fireEffect;
        private HealthScript health;
        private float burnCooldown;

        void Awake()
        {
            health = GetComponent<HealthScript>();
        }

        public void SetFireEffect(string effect)
        {
            fireEffectName = effect;
        }

        void Update()
        {
            if (duration <= 0f)
            {
                StopFire();
                return;
            }

            if (fireEffect == null && !string.IsNullOrEmpty(fireEffectName))
            {
                fireEffect = SpecialEffectsBank.Create(fireEffectName, transform.position, false, transform);
            }

            duration -= Time.deltaTime;
            burnCooldown -= Time.deltaTime;
            if (burnCooldown <= 0f)
            {
                burnCooldown = BURN_RATE;
                if (health != null)
                {
                    health.Damage(damagesPerSecond * BURN_RATE, gameObject, DamageTypes.Fusion);
                }
            }
        }

        void OnDestroy()
        {
            StopFire();
        }

        void StopFire()
        {
            if (fireEffect != null)
            {
                SpecialEffectsBank.Remove(fireEffect);
                fireEffect = null;
            }
        }
    }
}
