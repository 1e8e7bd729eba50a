/*
 * Fires a delayed burst: a successful Attack starts a 0.6-second charge with a charge effect, and
 * Update fires the shots when that timer runs out. StartAttack arms the weapon through the
 * activated flag, and Update launches the shots only while it is still set. Disable clears the
 * charge state and removes the charge effect.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class BaygunCannonScript : LauncherScript
    {
        /// <summary>
        /// True from a successful Attack until Update fires the shots; it blocks CanAttack and
        /// drives BlinkUI.
        /// </summary>
        private bool charging = false;
        private SpecialEffectScript chargeEffect;
        private bool activated = false;
        /// <summary>
        /// Seconds left before the shots fire; Update counts it down only while it is above zero.
        /// </summary>
        private float shotLaunchTimer = 0;

        [Header("Bay Gun")]
        public string mickaelSound = "pw_bayGun";

        public BaygunCannonScript()
        {
        }

        public override void StartAttack()
        {
            base.StartAttack();

            // A press during a charge leaves the running timer and the armed state as they are.
            if (!charging)
            {
                activated = true;
                shotLaunchTimer = 0;
            }
        }

        public void Disable()
        {
            activated = false;
            charging = false;
            shotLaunchTimer = 0;

            if (chargeEffect != null)
            {
                SpecialEffectsBank.Remove(chargeEffect);
            }
        }

        public override int Attack()
        {
            if (CanAttack)
            {
                charging = true;
                chargeEffect = SpecialEffectsBank.Create("ChargementBaygun", transform.position, false, transform);
                shotLaunchTimer = 0.6f;
                return 1;
            }
            return 0;
        }

        public override void Update()
        {
            base.Update();

            if (shotLaunchTimer > 0)
            {
                shotLaunchTimer -= Time.deltaTime;

                if (shotLaunchTimer <= 0 && activated)
                {
                    //Effet de flash
                    SpecialEffectsBank.Create("MuzzleBayGun", transform.position, false, transform);
                    shootCooldown = shootingRate;
                    SoundsBank.PlayOneShot(mickaelSound, transform);
                    StartCoroutine(CreateShots());
                    charging = false;
                }
            }
        }

        public override bool CanAttack
        {
            get
            {
                // Stops a second charge from starting while one is pending.
                return base.CanAttack && !charging;
            }
        }

        public override bool BlinkUI
        {
            get
            {
                return charging;
            }
        }
    }
}
