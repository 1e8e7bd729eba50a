/*
 * Keeps a boss part's sprite hidden from Awake until the part is enabled, then shows it after the
 * base enable hook runs.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public sealed class BattleshipBossCoreScript : BossPartScript
	{
        protected override void AwakeMe()
        {
            base.AwakeMe();
         
            SpriteRenderer.enabled = false;
        }

        protected override void EnableMe()
        {
            base.EnableMe();

            SpriteRenderer.enabled = true;
        }
	}
}
