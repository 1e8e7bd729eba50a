/*
 * Wraps the shield's collider: it starts off, Enable turns it on, and Disable and Reset turn it
 * off.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class ShieldBotShieldScript : MonoBehaviour {

		public SimpleAnimator shieldAnimator;

		private Collider2D shieldCollider;

		private void Awake() {
			shieldCollider = GetComponent<Collider2D>();
			Reset();
		}

		public void Reset() {
			shieldCollider.enabled = false;
		}

		public void Enable() {
			shieldCollider.enabled = true;
		}

		public void Disable() {
			shieldCollider.enabled = false;
		}

	}

}
