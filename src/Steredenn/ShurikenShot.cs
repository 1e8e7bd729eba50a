using System;
using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Shuriken shot
	/// Add some randomness in lifetime
	/// </summary>
	public class ShurikenShot : ShotScript {
		internal override void Reset() {
			base.Reset();
			// Lifetime varies by up to a quarter: 4 s becomes 3 to 5 s.
			timeToLive = timeToLiveInSeconds + UnityEngine.Random.Range(-(timeToLiveInSeconds / 4), timeToLiveInSeconds / 4);
		}
	}
}
