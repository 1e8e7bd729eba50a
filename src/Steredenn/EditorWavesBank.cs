/*
 * Holds wave configurations in the shared bank base, keyed by object name and stored unchanged. It
 * exposes them as a full list or one at a time by name, each accessor returning null with a logged
 * error when no bank instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// A data bank containing all the waves configurations.
	/// </summary>
	public class EditorWavesBank : Bank<Wave,Wave,EditorWavesBank>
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
		/// Returns all the existing EnemyWaves
		/// </summary>
		public static List<Wave> GetEnemyWaves()
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(EditorWavesBank).Name + "!", "red");
				return null;
			} 
			// No filter is applied here, so every stored wave is copied into a new list on each
			// call.
			return instance.data.Select(e => e.Value).ToList(); 
		}

		public static Wave GetWaveByName(string name)
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(EditorWavesBank).Name + "!", "red");
				return null;
			}
			return instance.Get(name);
		}
	}
}
