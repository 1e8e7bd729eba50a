/*
 * Drill shot that blocks all four sides and skips the impact effects.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class SawShot : VrilleShot {
		protected override void Start() {
			base.Start();

			blockLeft = true;
		}

		protected override void PlayImpact() {
		}
	}
}
