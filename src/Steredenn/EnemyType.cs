/*
 * Describes an enemy: its ship type (Invalid by default), whether it can be instantiated, and its
 * facing.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class EnemyType : MonoBehaviour {
		// piece type description
		public ShipEnum shipType = ShipEnum.Invalid;
		public bool isInstantiable = true;
		public ShipOrientation orientation = ShipOrientation.Left;
	}
}
