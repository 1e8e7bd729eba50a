/*
 * Turns an upgrade type and its two values into English display text. A switch picks a template
 * for each type and fills it with the values, formatted either as percentages or as plain numbers,
 * using the invariant culture for both.
 */
using System;
using System.Globalization;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Builds the display name of an upgrade from its values, e.g. DamageBonus with 0.1 gives
    /// "+10% damage". Weapon upgrades get their weapon class name in front where they are shown
    /// (UpgradeWidget), so their text leaves it out.
    /// </summary>
    public static class UpgradeFormatter
    {
        public static string ToString(UpgradeType type, float value, float value2)
        {
            switch (type)
            {
                case UpgradeType.DamageBonus: return "+" + Percent(value) + " damage";
                case UpgradeType.ReloadTimeBonus: return "+" + Percent(value) + " fire rate";
                case UpgradeType.ShieldBreaker: return "+" + Number(value) + " damage against shields";
                case UpgradeType.ContactShock: return "Contact shock (" + Number(value) + " damage)";

                case UpgradeType.HealthBonus: return "+" + Number(value) + " HP";
                case UpgradeType.Counterback: return "Counterattack (" + Number(value) + " damage)";
                case UpgradeType.InvincibilityContact: return "Collision invincibility x" + Number(value);
                case UpgradeType.InvincibilityLaser: return "Laser invincibility x" + Number(value);

                case UpgradeType.SwapConstraint: return "Swap constraint";
                case UpgradeType.CargoBonus: return "+" + Number(value) + " cargo";
                case UpgradeType.OneShotPerPressConstraint: return "One shot per press";
                case UpgradeType.MiniShield: return "Mini shield";

                case UpgradeType.ScoreBonus: return "+" + Percent(value) + " score";
                case UpgradeType.ScoreComboBonus: return "Combo starts at " + Number(value);
                case UpgradeType.ScoreComboLossBonus: return "Half combo loss";
                case UpgradeType.AllowOneMiss: return "One miss allowed";

                case UpgradeType.WeaponBotsBonus: return "+" + Percent(value) + " bot health";
                case UpgradeType.WeaponContactBonus: return "+1 level, +" + Percent(value) + " damage";
                case UpgradeType.WeaponEnergyBonus:
                case UpgradeType.WeaponHeavyBonus:
                // These three types share one text, and their value is not shown.
                case UpgradeType.WeaponBulletBonus: return "+1 level";
                case UpgradeType.WeaponShieldBonus: return "+1 level, +" + Percent(value) + " fire rate";

                case UpgradeType.DropRateContactBonus:
                case UpgradeType.DropRateHeavyBonus:
                case UpgradeType.DropRateEnergyBonus:
                case UpgradeType.DropRateBulletsBonus:
                case UpgradeType.DropRateBotsBonus:
                    // Only the drop-rate types use value2; for example, 0.1 and 0.25 give "+10%
                    // drop rate, +25% damage".
                    return "+" + Percent(value) + " drop rate, +" + Percent(value2) + " damage";
            }

            // Types with no case fall back to the enum member's name.
            return type.ToString();
        }

        /// <summary>
        /// 0.15 gives "15%".
        /// </summary>
        private static string Percent(float fraction)
        {
            // The float becomes a double, and Math.Round rounds halves to even, so 0.125 gives 12%
            // while 0.135 gives 14%.
            return Math.Round(fraction * 100f).ToString(CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>
        /// 5 gives "5", 0.5 gives "0.5".
        /// </summary>
        private static string Number(float value)
        {
            // Shows at most two decimals and drops trailing zeros, so 1.234 gives "1.23" and 2
            // gives "2".
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
