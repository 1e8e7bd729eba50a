/*
 * Serves background scripts from the shared bank base, keyed by each object's own name and stored
 * unchanged. Each static accessor first checks for a bank instance, logging an error and returning
 * null when none exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// A data bank containing all the backgrounds.
	/// </summary>
	public class BackgroundBank : Bank<BackgroundScript,BackgroundScript,BackgroundBank>
	{
		#region Implementation

		protected override string NameFor(BackgroundScript source)
		{
			return source.name;
		}
		
		protected override BackgroundScript ExtractFrom(BackgroundScript source)
		{
			return source;
		}
		#endregion

		public static List<BackgroundScript> GetBackgrounds()
		{
			if (instance == null)
			{
				Logger.LogError("Missing " + typeof(BackgroundBank).Name + "!", "red");
				return null;
			} 
			// Backgrounds flagged isSpecial are left out of this list, so they can be reached only
			// by name through GetBackground. A new list is built on each call.
			return instance.data.Where(e => !e.Value.isSpecial).Select(e => e.Value).ToList(); 
		}

		/// <summary>
		/// Returns a specific background by its name.
		/// </summary>
		public static BackgroundScript GetBackground(string name)
		{
			if (BackgroundBank.instance == null)
			{
				Logger.LogError("Missing " + typeof(BackgroundBank).Name + "!", "red");
				return null;
			}
			return BackgroundBank.instance.Get(name);
		}
	}
}
