/*
 * Provides per-weapon display data: a light tint color for two weapons and a sort ordinal for each
 * weapon. Listed weapons get ordinals in spaced blocks (1–9, 20–26, 40–47, 60–63, 80–84, 100),
 * which leaves room for new entries inside a block without renumbering the others.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public static class WeaponEnumEx
    {
        /// <summary>
        /// Near-white tints; every other weapon gets plain white from GetLightTintColor.
        /// </summary>
        private static readonly Color COLOR_DEATHRAY = new Color(1.000f, 0.933f, 0.971f);
        private static readonly Color COLOR_BAYGUN = new Color(0.942f, 0.987f, 1f);

        public static Color GetLightTintColor(this WeaponEnum w)
        {
            switch(w)
            {
                case WeaponEnum.Deathray: return COLOR_DEATHRAY;
                case WeaponEnum.BayGun: return COLOR_BAYGUN;
            }

            return Color.white;
        }

        public static int GetOrder(this WeaponEnum w)
        {
            switch (w)
            {
                case WeaponEnum.SMG: return 1;
                case WeaponEnum.AssaultRifle: return 2;
                case WeaponEnum.Uzi: return 3;
                case WeaponEnum.MachineGun: return 4;
                case WeaponEnum.HeavyGun: return 5;
                case WeaponEnum.Shotgun: return 6;
                case WeaponEnum.Multiplex: return 7;
                case WeaponEnum.PiercingGun: return 8;
                case WeaponEnum.BigGun: return 9;

                case WeaponEnum.Laser: return 20;
                case WeaponEnum.Ultralaser: return 21;
                case WeaponEnum.Lightsaber: return 22;
                case WeaponEnum.PlasmaGun: return 23;
                case WeaponEnum.Boomerang: return 24;
                case WeaponEnum.Shockwave: return 25;
                case WeaponEnum.Deathray: return 26;

                case WeaponEnum.RocketLauncher: return 40;
                case WeaponEnum.MultiMissile: return 41;
                case WeaponEnum.MissileLauncher: return 42;
                case WeaponEnum.Lasso: return 43;
                case WeaponEnum.Flamethrower: return 44;
                case WeaponEnum.Mines: return 45;
                case WeaponEnum.Charge: return 46;
                case WeaponEnum.BayGun: return 47;

                case WeaponEnum.Jaw: return 60;
                case WeaponEnum.Saw: return 61;
                case WeaponEnum.Driller: return 62;
                case WeaponEnum.Sword: return 63;

                case WeaponEnum.BotsSMG: return 80;
                case WeaponEnum.BotsLasso: return 81;
                case WeaponEnum.BotsFlames: return 82;
                case WeaponEnum.BotsRockets: return 83;
                case WeaponEnum.BotsShield: return 84;

                case WeaponEnum.Shield: return 100;

            }

            // A weapon without a case sorts after all listed ones when its underlying value is
            // zero or more, and such weapons keep enum order among themselves; for example, enum
            // value 5 gives 10005.
            return (int)w + 10000;
        }
    }
}
