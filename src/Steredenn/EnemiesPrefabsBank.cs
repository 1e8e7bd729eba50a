using UnityEngine;
using System.Linq;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// A data bank containing all the enemy prefabs.
	/// </summary>
	public class EnemiesPrefabsBank : Bank<EnemyType,EnemyType,EnemiesPrefabsBank>
	{
		#region Implementation
		
		protected override string NameFor(EnemyType source)
		{
			return source.name;
		}
		
		protected override EnemyType ExtractFrom(EnemyType source)
		{
			return source;
		}
		#endregion

		/// <summary>
		/// Returns the left-facing prefab by default.
		/// </summary>
		public static GameObject GetPrefabs(ShipEnum ship)
		{
			// Left is the default facing for enemies.
			return GetPrefabs(ship, ShipOrientation.Left);
		}

		/// <summary>
		/// Returns the corresponding prefab or null.
		/// </summary>
		public static GameObject GetPrefabs(ShipEnum ship, ShipOrientation orientation)
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(EnemiesPrefabsBank).Name + "!", "red");
				return null;
			} 

			// Only instantiable entries count; if several match the ship type and facing, the
			// first in dictionary order is returned, and null if none match.
			return instance.data.Where(p => p.Value.isInstantiable && p.Value.shipType == ship && p.Value.orientation == orientation)
				.Select(p => p.Value.gameObject).FirstOrDefault();
		}
	}
}
