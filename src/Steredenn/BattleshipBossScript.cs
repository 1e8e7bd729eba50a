/*
 * Kills the whole boss as soon as any boss part reports its death, crediting the kill to player
 * one's object, or to null when there is no player one.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public sealed class BattleshipBossScript : BossScript
	{
        public override void Trigger(GameObject source, string eventName)
        {
            base.Trigger(source, eventName);

            switch(eventName)
            {
                case BossPartScript.PartKilledTrigger:
                    var player = PlayerManagerScript.Player1;

                    health.Kill(player != null ? player.gameObject : null);
                break;
            }
        }
	}
}
