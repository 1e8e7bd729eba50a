/*
 * Launcher that passes its DamagesBonus to each fetched shot of type BotsShot; other shots are
 * returned unchanged.
 */
using UnityEngine;
using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class BotsWeapon : LauncherScript
    {
        public BotsWeapon()
        {
        }

        protected override ShotScript GetShot()
        {
            ShotScript shot = base.GetShot();
            if (shot != null && shot is BotsShot)
            {
                BotsShot botsShot = (BotsShot)shot;
                botsShot.BotsDamageBonus = DamagesBonus;
            }
            return shot;
        }
    }
}
