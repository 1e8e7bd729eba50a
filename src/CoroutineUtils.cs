/*
 * Provides a coroutine that waits a span of real time, unaffected by Time.timeScale.
 */
using System.Collections;
using UnityEngine;

namespace Fenrirex
{
	public static class CoroutineUtils
	{
		public static IEnumerator WaitForRealSeconds(float time)
		{
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + time)
			{
				yield return null;
			}
		}
	}
}
