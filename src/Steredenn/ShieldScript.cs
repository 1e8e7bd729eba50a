using UnityEngine;

namespace Fenrirex.Steredenn {
	/// <summary>
	/// Simple redirection script to link shield and weapon
	/// </summary>
	public class ShieldScript : MonoBehaviour {
		public ShieldWeapon parent;

		/// <summary>
		/// Forwards the break to the owning weapon.
		/// </summary>
		public void Break() {
			parent.BreakShield();
		}
	}
}
