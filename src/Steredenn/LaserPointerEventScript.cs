/*
 * Runs a timed event that repeatedly drops laser-pointer effects near player one's x position, at
 * the event object's height. UpdateMe counts down a randomized lifetime and, between shots, a
 * random cooldown; each expiry starts a SpawnLaser coroutine for one laser or, occasionally, a
 * volley. New shots stop in the last two seconds of the lifetime, and when it runs out the event
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class LaserPointerEventScript : EventScript
    {
        private float cooldown;

        private int laserCount = 0;

        private float cooldownMinFrequency;
        private float cooldownMaxFrequency;

        public string laserPointerEffect = "PointageLaser";

        private PlayerScript player = null;

        /// <summary>
        /// Lifetime in seconds; Start adds 0–10, giving 17–27 s.
        /// </summary>
        private float destructionCooldown = 17f;

        public override void Start()
        {
            base.Start();

            player = PlayerManagerScript.Player1; 

            this.cooldown = 1f;

            this.cooldownMinFrequency = .5f;
            this.cooldownMaxFrequency = 1f;

            destructionCooldown += GameRandom.Range(0f, 10f);
        }

        protected override void UpdateMe()
        {
            base.UpdateMe();

            destructionCooldown -= Time.deltaTime;

            if (destructionCooldown > 0f)
            {
                // Requiring more than 2 s of lifetime left lets shots already launched finish
                // before the event is destroyed.
                if (this.cooldown > 0f && destructionCooldown > 2f)
                {
                    this.cooldown -= Time.deltaTime;
                    if (this.cooldown <= 0f)
                    {
                        this.cooldown = GameRandom.Range(this.cooldownMinFrequency, this.cooldownMaxFrequency);

                        int laserToSpawn = 1;
                        // 5% of shots become volleys; the extra 0.3–0.9 s per laser is added to
                        // the cooldown so the next shot waits for the volley to play out.
                        bool isVolley = GameRandom.Range(0f, 1f) < 0.05f;
                        if (isVolley)
                        {
                            laserToSpawn = GameRandom.Range(2, 5);
                            float addTime = GameRandom.Range(0.3f, 0.9f) * laserToSpawn;
                            this.cooldown += addTime;
                        }

                        StartCoroutine(SpawnLaser(laserToSpawn));
                    }
                }
            }
            else
            {
                this.Disappear();
            }
        }

        IEnumerator SpawnLaser(int laserToSpawn)
        {
            for (int i = 0; i < laserToSpawn; i++)
            {
                this.laserCount++;

                Vector3 target = Vector3.zero;
                // With no player, lasers aim at the world origin.
                if (player != null)
                {
                    target = player.transform.position;
                }

                // Maps player y from -3.5..3.5 to p = 1..0, shifting the laser right by up to 2.5:
                // y = -3.5 gives 2.5, y = 0 gives 1.25, y = 3.5 gives 0; Lerp clamps p outside
                // that range.
                float p = 1f - (target.y + 3.5f) / 7f;
                float xHack = Mathf.Lerp(0, 2.5f, p);
                float xNoise = GameRandom.Range(-0.2f, 0.2f);

                SpecialEffectsBank.Create(laserPointerEffect, new Vector3(target.x + xHack + xNoise, this.transform.position.y));

                // Spaces volley lasers 0.15 s apart.
                yield return new WaitForSeconds(0.15f);
            }

            yield return null;

        }

        public override void Disappear()
        {
            base.Disappear();

            Destroy(this.gameObject);
        }


    }
}
