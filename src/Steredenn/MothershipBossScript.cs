/*
 * Runs the mothership boss through its phases, final sequence and hand-off to the final boss.
 * Phase p1 locks the player's controls and rumbles the controller and camera by distance, and any
 * later phase unlocks them and fades the rumble over a second. Damage that would leave 5 hp or
 * less is cancelled and starts the "final" phase, after which all damage is ignored. FinalAnim
 * then moves the ship, plays explosions, consumes score, records the unlock and spawns the final
 * boss in its place before hiding this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class MothershipBossScript : BossScript
    {
        [Header("Blockers for mothership")]
        public Transform[] blockersStartPositions;

        [Header("End")]
        public GameObject finalBossPrefab;

        private bool finalPhase;

        /// <summary>
        /// True from p1 until another phase plays; Update vibrates every frame while it is set.
        /// </summary>
        private bool rumble;

        /// <summary>
        /// The last vibration strength, from 0 to 1; the fade-out starts from it.
        /// </summary>
        private float rumblePercent;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            // For example, at 20 hp a hit of 15 would leave 5, so it deals 0 and plays the final
            // phase, while a hit of 14 goes through.
            health.CanDamage += (dmg, src) => {
                if (finalPhase)
                {
                    return 0f;
                }

                if (health.hp - dmg <= 5)
                {
                    if (!finalPhase)
                    {
                        PlayPhase("final");
                    }
                    return 0f;
                }

                return dmg;
            };

            health.OnColorChanged += (c) => {
                foreach (var s in sprites)
                {
                    if (s != null)
                    {
                        s.color = c;
                    }
                }
            };
        }

        protected override void PlayPhase(string phaseName)
        {
            if (phaseName == "p1")
            {
                // Repeated p1 calls don't lock controls or play the appear sound again.
                if (!rumble)
                {
                    rumble = true;
                    player.LockControls(true);
                    SoundsBank.PlayOneShot(SoundsList.MotherShipAppear, transform);
                }
            }
            else
            {
                if (rumble)
                {
                    rumble = false;
                    player.LockControls(false);

                    float startPercent = rumblePercent;
                    float endPercent = 0f;
                    // Fades the vibration from its last strength down to 0 over one second.
                    StartCoroutine(Interpolators.Linear(startPercent, endPercent, 1.0f, (step) => {
                        Vibrate(step);
                    }));
                }
            }

            if (phaseName == "final")
            {
                // Set before the coroutine starts, so the damage filter ignores hits from here on.
                this.finalPhase = true;
                StartCoroutine(this.FinalAnim());
            }

            // Every phase change stops all mothership sounds before the base phase.
            StopAnySound();

            base.PlayPhase(phaseName);
        }

        private IEnumerator FinalAnim()
        {
            yield return new WaitForSeconds(0.5f);

            StopAnySound();

            ScoreValues score = GetComponent<ScoreValues>();
            // Points are consumed and the component removed before the explosions.
            if (score != null)
            {
                score.ConsumePoints();
                Destroy(score);
            }

            var startPosition = this.transform.position;
            var targetPosition = new Vector3(4, 0);
            // Slides the ship to (4, 0) over 3 seconds while the explosions play.
            StartCoroutine(Interpolators.Linear(startPosition, targetPosition, 3, (step) => {
                this.transform.position = step;
            }));

            // Ten huge explosions within 3 units of the ship, 0.4 s apart and each with a camera
            // shake, take about 4 s.
            for (int i = 0; i < 10; i++)
            {
                SpecialEffectsBank.Create("ExplosionHUGE", RandomEx.GetVector2(this.transform.position, 3f));
                CameraShaker.ShakeCamera(2.5f, 1f);
                yield return new WaitForSeconds(0.4f);
            }

            yield return new WaitForSeconds(1.0f);

            SpecialEffectsBank.Create("ExplosionMEGA", new Vector3(2.75f, 0));

            yield return new WaitForSeconds(1.25f);

            // Death effects are played directly and the component removed.
            EffectsOnDeath eff = GetComponent<EffectsOnDeath>();
            if (eff != null)
            {
                eff.PlayAllEffects(true);
                Destroy(eff);
            }

            // save
            if (GameSaveHandler.IsReady)
            {
                GameSaveHandler.Save.unlocks.UnlockBossDefeat(this.ShipType, 1);
            }

            Logger.Log("BOSS - SPAWN MOTHER ", "default");

            // The final boss is set up inactive at this position, under the same parent, and is
            // activated only after this object is hidden.
            GameObject final = GameObject.Instantiate(finalBossPrefab);
            final.SetActive(false);
            final.transform.position = this.transform.position;
            final.transform.parent = this.transform.parent;

            var finalBoss = final.GetComponent<FinalBossScript>();
            // Obliterating the final boss destroys this hidden mothership.
            finalBoss.OnObliteration += () => {
                this.GameOver();
            };

            this.RaiseNewBossSpawn(finalBoss);

            gameObject.SetActive(false);
            final.SetActive(true);
        }

        private void StopAnySound()
        {
            SoundsBank.Stop("motherShip_A");
            SoundsBank.Stop("motherShip_B");

            SoundsBank.Stop("motherShip_C");
            SoundsBank.Stop("motherShip_D");

            SoundsBank.Stop("motherShip_E");
            SoundsBank.Stop("motherShip_F");

            SoundsBank.Stop("motherShip_G");
            SoundsBank.Stop("motherShip_H");

            SoundsBank.Stop("motherShip_I");
            SoundsBank.Stop("motherShip_J");

            SoundsBank.Stop("motherShip_K");
            SoundsBank.Stop("motherShip_L");

            SoundsBank.Stop("motherShip_M");
            SoundsBank.Stop("motherShip_N");
        }

        protected override void Update()
        {
            base.Update();

            if (rumble)
            {
                rumblePercent = 1f;

                if (player == null)
                {
                    player = PlayerManagerScript.Player1;
                }

                if (player != null)
                {
                    float distance = Vector2.Distance(player.transform.position, this.transform.position);
                    // Strength falls with distance, 1 at contact and 0 from 6 units on, e.g. 3
                    // units gives 0.5.
                    rumblePercent = Mathf.Max(0f, 1.0f - distance / 6.0f);
                }

                Vibrate(rumblePercent);
            }
        }

        /// <summary>
        /// Rumbles the player at the given strength and shakes the camera scaled by a tenth of it.
        /// </summary>
        private void Vibrate(float percent)
        {
            if (player != null)
            {
                player.Rumble(percent, percent, 0.2f);
            }
            CameraShaker.ShakeCamera(0.1f * percent, 0.2f);
        }

        private void GameOver()
        {
            Destroy(this.gameObject);
        }

        private void OnDestroy()
        {
            if (!SteredennGameScript.IsQuitting)
            {
                StopAnySound();
            }
        }

        protected override Func<int, IEnumerator>[] GetBlockersPatterns()
        {
            return new Func<int, IEnumerator>[] { BulletShieldPatternMother1 };
        }

        /// <summary>
        /// Picks the start positions closest in height to the nearest player, 3 on loop 1, 4 on
        /// loop 2 and 5 from loop 3. From each it fires a pair of shield bullets 10 degrees either
        /// side of the reversed facing, adding one more pair per loop up to four pairs from loop 4.
        /// </summary>
        private IEnumerator BulletShieldPatternMother1(int loop)
        {
            var closest = new List<Transform>();
            int count = Mathf.Min(5, 3 + (loop - 1));

            // Without a player, positions are compared with height 0; x is zeroed so only y
            // counts.
            Vector3 playerPosition = Vector3.zero;
            var player = PlayerManagerScript.NearestPlayer;
            if (player != null)
            {
                playerPosition = player.transform.position;
                playerPosition.x = 0f;
            }

            for (int i = 0; i < count; i++)
            {
                Transform closestBlocker = null;

                // Each pass takes the nearest position not yet chosen, skipping null entries. With
                // fewer positions than count, later passes add nothing.
                foreach (var blocker in blockersStartPositions)
                {
                    if (blocker == null)
                    {
                        continue;
                    }

                    if (closest.Contains(blocker))
                    {
                        continue;
                    }

                    if (closestBlocker == null || Vector2.Distance(playerPosition, new Vector2(0, blocker.transform.position.y)) < Vector2.Distance(playerPosition, new Vector2(0, closestBlocker.transform.position.y)))
                    {
                        closestBlocker = blocker;
                    }
                }

                if (closestBlocker != null)
                {
                    closest.Add(closestBlocker);
                }
            }

            foreach (var source in closest)
            {
                Vector3 p = source.position;
                // The start point's z rotation turned by 180 degrees.
                float angle = source.rotation.eulerAngles.z + 180f;
                CreateShieldBullet(1.05f, p, angle - 10);
                CreateShieldBullet(1.05f, p, angle + 10);
                yield return new WaitForSeconds(0.025f);

                if (loop > 1)
                {
                    CreateShieldBullet(0.85f, p, angle - 10);
                    CreateShieldBullet(0.85f, p, angle + 10);
                    yield return new WaitForSeconds(0.025f);
                }

                if (loop > 2)
                {
                    CreateShieldBullet(0.65f, p, angle - 10);
                    CreateShieldBullet(0.65f, p, angle + 10);
                    yield return new WaitForSeconds(0.025f);
                }

                if (loop > 3)
                {
                    CreateShieldBullet(1.25f, p, angle - 10);
                    CreateShieldBullet(1.25f, p, angle + 10);
                    yield return new WaitForSeconds(0.025f);
                }
            }

            yield return null;
        }
    }
}
