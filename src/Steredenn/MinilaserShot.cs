using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// MINILASER shot
	/// Keep the shot pos to Vector.zero to avoid small shifting position (due to a child rotation maybe)
	/// </summary>
	public class MinilaserShot : ShotScript {
		/// <summary>
		/// Pinning local position each frame before the base update keeps the shot on its parent's
		/// origin.
		/// </summary>
		protected override void UpdateMe() {
			transform.localPosition = Vector3.zero;
			base.UpdateMe();
		}
	}
}
