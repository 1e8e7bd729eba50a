/*
 * Charges and fires the carrier boss shockwave. It charges on each frame that the first player is
 * within range and auto-charging is on, while Force skips straight to a release. Each charging
 * frame and each release hands the animation to the parent CarrierBossScript.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class CarrierBossShocker : ChargerScript
    {
        [Header("Shocker")]

        public float range = 1.0f;

        public bool autochargeWhenPlayerIsNear = true;

        private CarrierBossScript boss;

        public override void Update()
        {
            base.Update();
            
            if (player == null)
            {
                player = PlayerManagerScript.Player1;
            }

            if (player != null && this.autochargeWhenPlayerIsNear)
            {
                float distance = Vector3.Magnitude(player.transform.position - transform.position);
                if (distance < this.range)
                {
                    ShockwaveAnimation(true);
                    this.Charge();
                }
            }
        }

        public void Force()
        {
            // Marks the charge as full before Release runs.
            this.currentCharge = this.chargeTime;
            this.chargePercent = 1.0f;
            Release();
        }

        protected override ShotScript Release()
        {
            ShockwaveAnimation(false);
            SoundsBank.PlayOneShot(SoundsList.CarrierBossShockwave, transform);

            return base.Release();
        }

        private void ShockwaveAnimation(bool withSound)
        {
            if (this.boss == null)
            {
                // The boss is looked up once and cached; without a parent boss, no animation
                // plays.
                this.boss = base.gameObject.GetComponentInParent<CarrierBossScript>();
            }

            if (this.boss != null)
            {
                this.boss.ShockwaveAnim(withSound);
            }
        }
    }
}
