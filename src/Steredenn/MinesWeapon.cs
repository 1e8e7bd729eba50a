/*
 * A launcher weapon that reports exactly one shot per attack, whatever the base launcher returns.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class MinesWeapon : LauncherWeaponScript 
	{
		public override int OnAttack ()
		{
			base.OnAttack ();
			return 1;
		}
	}
}
