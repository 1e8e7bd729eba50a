using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// A data bank containing all the waves configurations.
	/// </summary>
	public class WaveBank : Bank<Wave,Wave,WaveBank>
	{
		#region Implementation

		protected override string NameFor(Wave source)
		{
			return source.name;
		}
		
		protected override Wave ExtractFrom(Wave source)
		{
			return source;
		}
		#endregion

		/// <summary>
		/// Provides all waves.
		/// </summary>
		public static List<Wave> GetWaves()
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(WaveBank).Name + "!", "red");
				return null;
			} 
			// Returns null instead of an empty list when the bank is missing.
			return instance.data.Select(e => e.Value).ToList(); 
		}
	}
}
