/*
 * Drifting debris that bounces off whatever it hits and never reports itself. Collisions flash the
 * player's shield and send the junk along the contact normal at a weight-scaled speed. A short
 * cooldown ticking in UpdateSpawn limits how often a bounce can change its motion.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class JunkScript : SimpleEnemyScript
    {
        private float cooldown = 0;

        [Range(0.1f, 1.9f)]
        public float weight = 1f;

        /// <summary>
        /// Left empty so the base disable and on-screen behaviour does not run for junk.
        /// </summary>
        protected override void DisableMe()
        {
        }

        protected override void OnScreen()
        {
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();

            if(this.cooldown > 0f)
            {
                this.cooldown -= Time.deltaTime;
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            var player = collision.gameObject.GetComponent<PlayerScript>();
            if(player != null)
            {
                player.ShieldBlink();
            }

            if(this.cooldown <= 0f)
            {
                this.move.direction = Vector3.Normalize(collision.contacts[0].normal);
                this.move.interpolateSpeed = false;
                // Lighter junk speeds up more: weight 0.5 quadruples speed, weight 1.9 multiplies
                // it by about 1.05; the clamp then caps it at 4, so speed 1.5 at weight 0.5
                // becomes 6 and then 4.
                this.move.speed *= 2f / weight;
                this.move.speed = Mathf.Clamp(this.move.speed, 0f, 4f);
                // Keeps contacts over the next 0.35 s from re-applying the speed multiplier.
                this.cooldown = 0.35f;
            }
        }

        public override bool ReportEnabled
        {
            get { return false; }
        }
    }
}
