/*
 * Mine launcher that gives each released mine its charge and the damage bonus, then launches it.
 */
using UnityEngine;

using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class MineCannon : ChargerScript
	{
		public MineCannon ()
		{
		}

        protected override ShotScript Release()
        {
            float charge = chargePercent;

            ShotScript shot = base.Release();

            MineScript mine = shot as MineScript;
            if (mine != null)
            {
                mine.Charge = charge;
                // For example, a base damage of 20 with a 0.25 bonus gives 25.
                mine.damage = mine.BaseDamage + mine.BaseDamage * DamagesBonus;
                mine.DamagesBonusPercent = DamagesBonus;
                mine.Launch();
            }

            shootCooldown = shootingRate;

            return shot;
        }

        public override float CooldownUI
        {
            get
            {
                // The UI cooldown shrinks as the charge grows and reaches zero at maxCharge.
                return maxCharge - chargePercent;
            }
        }
    }
}
