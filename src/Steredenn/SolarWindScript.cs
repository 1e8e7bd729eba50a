/*
 * Runs a cosmetic solar-wind event that scatters random environment effects across the camera view
 * in timed batches for `duration` seconds, then destroys itself. Update counts down a batch
 * cooldown and a lifetime. Each batch creates batchCount effects, each with an effect name and a
 * position picked at random. The event also destroys itself as soon as StopEventForBoss is called.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class SolarWindScript : CosmeticEventScript
    {
        [Range(1f, 10f)]
        [Tooltip("Number of wind effect created at each batch")]
        public int batchCount = 3;

        [Range(0.01f, 2f)]
        [Tooltip("Base cooldown between two batchs")]
        public float frequency = 0.2f;

        [Range(0.01f, 2f)]
        [Tooltip("Cooldown plus or minus delta")]
        public float frequencyDelta = 0.1f;

        public float duration = 10f;


        public string[] effects = new string[]
        {
            "EffetEnvironement01",
            "EffetEnvironement02"
        };


        /// <summary>
        /// Starts at 0, so the first batch spawns on the first Update.
        /// </summary>
        private float cooldown;
        private float ttl;

        /// <summary>
        /// Captured once in Start, so effects use the view as it was when the event began.
        /// </summary>
        private Bounds cameraBounds;
        
        private void Start()
        {
            ttl = duration;
            cameraBounds = CameraEx.GetBounds(Camera.main);
        }

        private void Update()
        {
            this.cooldown -= Time.deltaTime;
            if (this.cooldown <= 0f)
            {
                // Next batch comes after frequency ± frequencyDelta seconds, 0.1–0.3 s with the
                // defaults.
                this.cooldown = UnityEngine.Random.Range(frequency - frequencyDelta, frequency + frequencyDelta);
                for( int i = 0; i < this.batchCount; ++i)
                {
                    this.CreateWindEffect();
                }
            }

            this.ttl -= Time.deltaTime;
            if(this.ttl <= 0f)
            {
                Destroy(this.gameObject);
            }
        }

        private void CreateWindEffect()
        {
            var effect = this.effects[UnityEngine.Random.Range(0, this.effects.Length)];
            var position = RandomEx.GetVector2(this.cameraBounds);
            SpecialEffectsBank.Create(effect, position);
        }

        public override void StopEventForBoss()
        {
            Destroy(this.gameObject);
        }
    }
}
