/*
 * Shot that grows from zero to its original scale over growDuration seconds after each Reset.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class MultiplexMainShot : ShotScript {
		private float baseDamages;
		private Vector3 baseScale;
		private float p;
		private float time;
		private float growDuration = 0.1f;

		internal override void Reset() {
			base.Reset();
			this.time = this.growDuration;
			// The base scale is captured only once, because Reset shrinks the shot to zero and a
			// later capture would record that.
			if (this.baseScale == Vector3.zero) {
				this.baseScale = transform.localScale;
			}
			this.p = 0f;
			ApplyPercent();
		}

		private void ApplyPercent() {
			transform.localScale = this.baseScale * p;
		}

		protected override void UpdateMe() {
			if (this.time > 0) {
				this.time -= Time.deltaTime;
				// With 0.05 s of 0.1 left, p is 0.5 and the shot is at half size.
				p = 1 - this.time / this.growDuration;
				ApplyPercent();
			}
			base.UpdateMe();
		}
	}
}
