/*
 * Holds back shots until the attack has been held for delay seconds: StartAttack zeroes the timer,
 * Update advances it while charging, and Attack returns 0 until the timer reaches delay.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class DelayLauncherScript : LauncherScript
	{
		[Header("Delay in seconds")]
		public float delay = 1f;

		private float cooldown = 0f;
		private bool isCharging;

		public override void Update()
		{
			if(isCharging)
			{
				cooldown += Time.deltaTime;
			}

			base.Update();
		}

		public override void StartAttack()
		{
			cooldown = 0;
			isCharging = true;
			base.StartAttack();
		}

		public override void StopAttack()
		{
			isCharging = false;
			base.StopAttack();
		}

		public override int Attack()
		{
			if(cooldown < delay)
			{
				return 0;
			}

			return base.Attack();
		}

	}
}
