/*
 * Maps weapon enums to strings and colors: chassis values to file and sprite names, and classes to
 * localized names, tint colors, hex color codes and color words. Each mapping is a plain switch
 * with a fixed fallback for values it does not list, so a new enum member needs a case in every
 * method that should know it. The Contact class borrows the driller color and hex code.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public static class WeaponChassisEx
    {
        /// <summary>
        /// Returns the lowercase file name for a chassis; Shock maps to "shockwave" rather than its
        /// own name, and any unlisted value yields "missing".
        /// </summary>
        public static string GetFilename(this WeaponChassis w)
        {
            switch (w)
            {
                case WeaponChassis.Bullets:
                    return "bullet";

                case WeaponChassis.Energy:
                    return "energy";

                case WeaponChassis.Heavy:
                    return "heavy";

                case WeaponChassis.Booster:
                    return "booster";

                case WeaponChassis.Bots:
                    return "bots";

                case WeaponChassis.Driller:
                    return "driller";

                case WeaponChassis.Shock:
                    return "shockwave";

                case WeaponChassis.Shield:
                    return "shield";

                case WeaponChassis.Warp:
                    return "warp";
            }

            return "missing";
        }

        /// <summary>
        /// Returns a sprite name for a chassis. Warp has no case here, so Warp and any other
        /// unlisted value fall back to "EmptyTexture".
        /// </summary>
        public static string GetSprite(this WeaponChassis w)
        {
            switch (w)
            {
                case WeaponChassis.Bullets:
                    return "Weapon_Bullet";

                case WeaponChassis.Energy:
                    return "Weapon_Energy";

                case WeaponChassis.Heavy:
                    return "Weapon_Heavy";

                case WeaponChassis.Booster:
                    return "Weapon_Booster";

                case WeaponChassis.Bots:
                    return "Weapon_Bots";

                case WeaponChassis.Driller:
                    return "Weapon_Driller";

                case WeaponChassis.Shock:
                    return "Weapon_Shock";

                case WeaponChassis.Shield:
                    return "Weapon_Shield";
            }

            return "EmptyTexture";
        }
    }

    public static class WeaponClassEx
    {
        /// <summary>
        /// Six-digit hex color strings stored without a leading '#'; GetHexColorWithPrefix adds it
        /// for callers that need the prefixed form.
        /// </summary>
        public const string HEX_BULLET = "ED9301";
        public const string HEX_ENERGY = "01A1ED";
        public const string HEX_HEAVY = "FF4C00";
        public const string HEX_BOOSTER = "98C73D";
        public const string HEX_BOTS = "AE63FF";
        public const string HEX_DRILLER = "A4A4A4";
        public const string HEX_SHOCK = "FA4C96";
        public const string HEX_SHIELD = "96F8FA";

        /// <summary>
        /// Unity colors with components in the 0 to 1 range, returned by GetColor; they are written
        /// as separate literals and are not computed from the hex strings above.
        /// </summary>
        public static readonly Color COLOR_BULLET = new Color(0.949f, 0.641f, 0.000f);
        public static readonly Color COLOR_ENERGY = new Color(0.000f, 0.696f, 0.944f);
        public static readonly Color COLOR_HEAVY = new Color(1.000f, 0.391f, 0.000f);
        public static readonly Color COLOR_BOOSTER = new Color(0.655f, 0.807f, 0.303f);
        public static readonly Color COLOR_BOTS = new Color(0.743f, 0.501f, 1.000f);
        public static readonly Color COLOR_DRILLER = new Color(0.702f, 0.702f, 0.702f);
        public static readonly Color COLOR_SHOCK = new Color(0.994f, 0.408f, 0.653f);
        public static readonly Color COLOR_SHIELD = new Color(0.642f, 0.973f, 0.984f);



        /// <summary>
        /// Upper-cased form of the localized class name; the casing follows string.ToUpper's
        /// current-culture rules.
        /// </summary>
        public static string GetNameUpper(this WeaponClass w)
        {
            return GetName(w).ToUpper();
        }

        /// <summary>
        /// Looks up the localized class name through I18n by a fixed key per class; any class
        /// without a case uses the "Weapon_Class_None" key.
        /// </summary>
        public static string GetName(this WeaponClass w)
        {
            switch (w)
            {
                case WeaponClass.Bullets:
                    return I18n.GetString("Weapon_Class_Bullet");
                case WeaponClass.Energy:
                    return I18n.GetString("Weapon_Class_Energy");
                case WeaponClass.Heavy:
                    return I18n.GetString("Weapon_Class_Heavy");
                case WeaponClass.Contact:
                    return I18n.GetString("Weapon_Class_Contact");
                case WeaponClass.Bots:
                    return I18n.GetString("Weapon_Class_Bot");
                case WeaponClass.Shield:
                    return I18n.GetString("Weapon_Class_Shield");
                default:
                    return I18n.GetString("Weapon_Class_None");
            }
        }

        /// <summary>
        /// Returns the tint color for a class; Contact uses the driller color, and any unlisted
        /// class gets white.
        /// </summary>
        public static Color GetColor(this WeaponClass w)
        {
            switch (w)
            {
                case WeaponClass.Bullets:
                    return COLOR_BULLET;
                case WeaponClass.Energy:
                    return COLOR_ENERGY;
                case WeaponClass.Heavy:
                    return COLOR_HEAVY;
                case WeaponClass.Bots:
                    return COLOR_BOTS;
                case WeaponClass.Contact:
                    return COLOR_DRILLER;
                case WeaponClass.Shield:
                    return COLOR_SHIELD;
                default:
                    return Color.white;
            }
        }

        /// <summary>
        /// Example: Bullets gives "#" followed by HEX_BULLET, and an unlisted class gives
        /// "#FFFFFF".
        /// </summary>
        public static string GetHexColorWithPrefix(this WeaponClass w)
        {
            return "#" + GetHexColor(w);
        }

        /// <summary>
        /// Unlisted classes return "FFFFFF", which matches the white fallback of GetColor.
        /// </summary>
        public static string GetHexColor(this WeaponClass w)
        {
            switch (w)
            {
                case WeaponClass.Bullets:
                    return HEX_BULLET;
                case WeaponClass.Energy:
                    return HEX_ENERGY;
                case WeaponClass.Heavy:
                    return HEX_HEAVY;
                case WeaponClass.Bots:
                    return HEX_BOTS;
                case WeaponClass.Contact:
                    return HEX_DRILLER;
                case WeaponClass.Shield:
                    return HEX_SHIELD;
                default:
                    return "FFFFFF";
            }
        }

        /// <summary>
        /// Returns a lowercase color word per class; a class without a case falls out of the switch
        /// to the "unknow" string.
        /// </summary>
        public static string GetBonusColor(this WeaponClass w)
        {
            switch(w)
            {
                case WeaponClass.Bullets:
                    return "yellow";
                case WeaponClass.Energy:
                    return "blue";
                case WeaponClass.Heavy:
                    return "red";
                case WeaponClass.Bots:
                    return "violet";
                case WeaponClass.Contact:
                    return "gray";
                case WeaponClass.Shield:
                    return "cyan";
            }

            return "unknow";
        }
    }
}
