/*
 * A driller weapon whose attack stop is delayed 0.45 seconds and whose collider trigger time is
 * 0.05 seconds.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class SwordWeapon : DrillerWeapon
	{
		public SwordWeapon ()
		{
		}

		public override void OnStopAttack ()
		{
			StartCoroutine(Timer.Start(0.45f, base.OnStopAttack));
		}

		protected override float ColliderTriggerTime
		{
			get {
				return 0.05f;
			}
		}
	}
}
