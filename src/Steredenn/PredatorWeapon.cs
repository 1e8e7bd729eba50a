/*
 * A launcher with no behaviour of its own beyond LauncherScript.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class PredatorWeapon : LauncherScript
	{
		public PredatorWeapon ()
		{
		}
	}
}
