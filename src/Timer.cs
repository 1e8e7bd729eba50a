/*
 * Coroutine helpers that run a callback after scaled seconds (optionally repeating), after real
 * seconds, or at the end of the current frame.
 */
using UnityEngine;
using System.Collections;

namespace Fenrirex
{

    public class Timer
	{
        public static IEnumerator Start(float duration, System.Action callback)
        {
            return Start(duration, false, callback);
        }

		public static IEnumerator Start(float duration, bool repeat, System.Action callback)
        {
			// With repeat set to true, this loop never ends, so the coroutine must be stopped to
			// cancel it.
			do {
				yield return new WaitForSeconds (duration);
				if(callback != null)
					callback ();
			} while(repeat);
        }
		public static IEnumerator StartRealtime(float time, System.Action callback){
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < start + time)
			{
				yield return null;
			}
			if(callback != null)
				callback ();
		}
		public static IEnumerator NextFrame(System.Action callback){
			yield return new WaitForEndOfFrame();
			if(callback != null)
				callback ();
		}

	}
}
