/*
 * A fighter held and released by a carrier launcher. ForceDisable keeps it inert while docked.
 * ForceEnable starts a timeBeforeLoad timer, then plays the "load" animation; when that finishes,
 * it sets loaded and turns on trails. Until loaded, Update pushes it along 1.5 × launchDirection.
 * Afterwards it turns toward a direction that AcquireTarget aims at the first player with random
 * vertical jitter, or sets to launchDirection when no player exists.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fenrirex.Steredenn
{
    public class CarrierFighterScript : SimpleEnemyScript
    {
        private PlayerScript player;
        private Vector2 direction;
        private bool loaded = false;
        private bool playerFound;

        [Header("Carrier data")]
        public float timeBeforeLoad = 1f;
        public Vector2 launchDirection = new Vector2(-1, 0);

        public void ForceDisable()
        {
            DisableMe();
        }

        public void ForceEnable()
        {
            EnableMe();
            // Both flags are cleared so a re-enabled fighter looks for the player again and waits
            // through the load delay before steering.
            playerFound = false;
            this.loaded = false;
            StartCoroutine(Timer.Start(timeBeforeLoad, () =>
            {
                var anim = GetComponent<SimpleAnimator>();
                anim.Play("load", true, true, s =>
               {
                   this.loaded = true;
                   this.EnableTrails(true);
               });

                anim.SetDefault("loaded");
            })
           );
        }
        public override void EnableTrails(bool enable)
        {
            // Trails can always be switched off but are switched on only once loaded, so an early
            // request from the launcher is ignored until the load animation completes.
            if (enable == false || (enable && loaded))
            {
                base.EnableTrails(enable);
            }
        }

        protected override void DisableMe()
        {
            base.DisableMe();
            // The collider stays on even while disabled.
            Collider2D.enabled = true; // allow collision to see if it is in viseibel zone
        }

        protected override void EnableMe()
        {
            base.EnableMe();
            Collider2D.enabled = true; // allow collision to see if it is in viseibel zone
            // AcquireTarget runs after a random 0.2–0.5 s, so fighters launched together do not
            // pick their heading in the same frame.
            StartCoroutine(Timer.Start(Random.Range(0.2f, 0.5f), true, () =>
            {
                AcquireTarget();
            }
           ));
        }

        void AcquireTarget()
        {
            if (enabled == false)
            {
                return;
            }

            if (playerFound == false && player == null)
            {
                player = PlayerManagerScript.Player1;
            }

            if (player != null)
            {
                playerFound = true;
                direction = Vector3.Normalize(player.transform.position - transform.position);
                // Jitter is added to the normalized y before renormalizing: (−1, 0) with +0.45
                // becomes about (−0.91, 0.41).
                direction = new Vector2(direction.x, direction.y + Random.Range(-0.45f, 0.45f));
                direction.Normalize();
            }
            else
            {
                direction = launchDirection;
            }
        }

        protected override void Update()
        {
            if (loaded)
            {
                // Lerping by Time.deltaTime each frame bends the heading gradually toward the
                // target instead of snapping to it.
                var dir = Vector2.Lerp(move.direction, direction, Time.deltaTime);
                move.direction = dir;
                base.Update();
            }
            else
            {
                // base.Update is not called until loaded, so only this fixed push moves the ship
                // before then.
                move.direction = 1.5f * launchDirection;
            }
        }
    }
}
