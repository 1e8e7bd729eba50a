/*
 * A driller weapon with no behaviour of its own beyond DrillerWeapon.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class SawWeapon : DrillerWeapon
	{
		public SawWeapon ()
		{
		}
	}
}
