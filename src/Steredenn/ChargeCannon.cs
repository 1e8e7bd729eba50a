/*
 * Charging cannon kept charging by an Attack call on every frame; Update releases the shot on the
 * first frame without one. Update also copies the player's AutoAttack into releaseWhenFull and
 * plays a sound when the charge first reaches maxCharge. Charge picks the charge effect from the
 * current level, and Release scales the shot's damage by the charge.
 */
using UnityEngine;

using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class ChargeCannon : ChargerScript
	{
        [Header("Sounds")]
        public string chargeSound;
        public string chargeCompleteSound;

        private bool wasCharging = false;

		public ChargeCannon ()
        {
		}

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            if (player == null)
            {
                player = PlayerManagerScript.Player1;
            }

            if (player != null)
            {
                releaseWhenFull = player.AutoAttack;
            }

            if (CanAttack)
            {
                // Attack was called last frame but not this one, so the button was let go; the
                // charge is clamped into [minCharge, maxCharge] before firing.
                if (wasCharging && !isCharging)
                {
                    chargePercent = Mathf.Clamp(chargePercent, minCharge, maxCharge);
                    Release();
                }
            }

            base.Update();

            wasCharging = isCharging;
            // Cleared every frame, so the next Attack call has to set it again; a missing call is
            // what triggers the release.
            isCharging = false;

            // Plays only on the frame the charge crosses maxCharge, not on every frame at full
            // charge.
            if (previousChargePercent < maxCharge && chargePercent >= maxCharge)
            {
                SoundsBank.PlayOneShot(chargeCompleteSound, transform);
            }
        }

        public override void StartAttack()
        {
            base.StartAttack();
        }

        public override int Attack()
        {
            isCharging = CanAttack;
            if (CanAttack && chargePercent <= 0)
            {
                SoundsBank.Play(chargeSound, transform);
            }

            return base.Attack();
        }

        public override void StopAttack()
        {
            isCharging = false;
            SoundsBank.Stop(chargeSound);

            base.StopAttack();
        }

        public override void Charge()
        {
            if (chargePercent < 0.25f)
            {
                chargeEffect = "BigCanon-Lvl1";
            }
            else if (chargePercent < 0.5f)
            {
                chargeEffect = "BigCanon-Lvl2";
            }
            else if (chargePercent < 0.75f)
            {
                chargeEffect = "BigCanon-Lvl3";
            }
            else if (chargePercent >= 1)
            {
                chargeEffect = "BigCanon-Lvl4";
            }

            chargeEndEffect = "BigCanon-Lvl4";

            base.Charge();
        }

        protected override ShotScript Release()
        {
            float charge = chargePercent;

            ShotScript shot = base.Release();

            if (shot != null)
            {
                ChargeCannonShot chargeShot = shot.GetComponent<ChargeCannonShot>();
                chargeShot.SetCharge(charge);
                // For example, a base damage of 10 at charge 0.5 with a 0.2 bonus gives 10 × 0.5 ×
                // 1.2 = 6.
                chargeShot.damage = shot.damage * charge * (1 + DamagesBonus);
                shootCooldown = shootingRate;
            }
            return shot;
        }
	}
}
