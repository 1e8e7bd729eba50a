using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Adds only a public power field to ShotScript.
	/// </summary>
	public class UltralaserShot : ShotScript {
		public float power;
	}
}
