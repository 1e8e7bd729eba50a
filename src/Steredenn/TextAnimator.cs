/*
 * Animates label text over time by running coroutines on a caller-supplied MonoBehaviour. Each
 * public method builds a step function that returns true when it is done, and Interval or
 * IntervalRealtime calls it once per interval until that happens. Interval waits with
 * WaitForSeconds, which follows scaled time, while IntervalRealtime polls
 * Time.realtimeSinceStartup and so keeps running while timeScale is 0. The adders append one
 * character per step to whatever the label already holds, optionally playing a sound, and the
 * removers strip one character or word per step. The returned Coroutine lets the caller stop the
 * animation early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn {
	public static class TextAnimator {

		public static Coroutine ShowTextCharByChar(MonoBehaviour behaviour, UILabel receiver, string data, float interval) {
			return behaviour.StartCoroutine( Interval( interval, CreateCharByCharTextAdder(receiver, data)) );
		}

		public static Coroutine ShowTextCharByChar(MonoBehaviour behaviour, UILabel receiver, string data, float interval, System.Action onComplete) {
			return behaviour.StartCoroutine( Interval( interval, CreateCharByCharTextAdder(receiver, data), onComplete) );
		}

		public static Coroutine ShowTextCharByCharRealtime(MonoBehaviour behaviour, UILabel receiver, string data, float interval) {
			return behaviour.StartCoroutine( IntervalRealtime( interval, CreateCharByCharTextAdder(receiver, data)) );
		}

		public static Coroutine ShowTextCharByCharRealtime(MonoBehaviour behaviour, UILabel receiver, string data, float interval, System.Action onComplete) {
			return behaviour.StartCoroutine( IntervalRealtime( interval, CreateCharByCharTextAdder(receiver, data), onComplete) );
		}

		public static Coroutine ShowTextCharByCharWithSound(MonoBehaviour behaviour, UILabel receiver, string data, float interval, string sound) {
			return behaviour.StartCoroutine( Interval( interval, CreateCharByCharTextAdder(receiver, data, sound)) );
		}

		public static Coroutine ShowTextCharByCharWithSound(MonoBehaviour behaviour, UILabel receiver, string data, float interval, string sound, System.Action onComplete) {
			return behaviour.StartCoroutine( Interval( interval, CreateCharByCharTextAdder(receiver, data, sound), onComplete) );
		}

		public static Coroutine ShowTextCharByCharRealtimeWithSound(MonoBehaviour behaviour, UILabel receiver, string data, float interval, string sound) {
			return behaviour.StartCoroutine( IntervalRealtime( interval, CreateCharByCharTextAdder(receiver, data, sound)) );
		}

		public static Coroutine ShowTextCharByCharRealtimeWithSound(MonoBehaviour behaviour, UILabel receiver, string data, float interval, string sound, System.Action onComplete) {
			return behaviour.StartCoroutine( IntervalRealtime( interval, CreateCharByCharTextAdder(receiver, data, sound), onComplete) );
		}

		public static Coroutine ShowTextCharByCharWithSoundAndColor(MonoBehaviour behaviour, UILabel receiver, string data, float interval, string sound) {
			return behaviour.StartCoroutine( Interval( interval, CreateColoredCharByCharTextAdder(receiver, data, sound)) );
		}

		/// <summary>
		/// The closure captures data and shortens it on each call, so each adder is single-use. The
		/// label is not cleared first. Empty data finishes on the first step, after one wait,
		/// without touching the label.
		/// </summary>
		private static Func<bool> CreateCharByCharTextAdder(UILabel receiver, string data, string sound = null) {
			return () => {
				if (data.Length > 0) {
					string addedChar = data[0].ToString();
					data = data.Remove(0, 1);
					receiver.text += addedChar;
					
					if(sound != null)
						SoundsBank.PlayOneShot(sound,receiver.transform);
				}
				
				return data.Length <= 0;
			};
		}

		/// <summary>
		/// color persists across steps inside the closure. A leading "[...]" tag is consumed
		/// without a step of its own, and every following character is wrapped as the tag plus the
		/// character plus "[-]" until a tag containing "-" clears it. For example, "[ff0000]Hi[-]!"
		/// appends "[ff0000]H[-]", then "[ff0000]i[-]", then a plain "!".
		/// </summary>
		private static Func<bool> CreateColoredCharByCharTextAdder(UILabel receiver, string data, string sound = null) {
			string color = null;

			return () => {
				if (data.Length > 0) {
					if (data[0].Equals('[')) {
						int index = data.IndexOf(']') + 1;
						
						// A "[" with no closing "]" gives an index of 0, so it is printed as an
						// ordinary character.
						if (index > 0) {
							string addition = data.Substring(0, index);
							data = data.Remove(0, index);
							
							// Substring(0, Length) keeps the whole tag, brackets included.
							color = addition.Contains("-") ? null : addition.Substring(0, addition.Length);
						}
					}
				}

				if (data.Length > 0) {
					string addedChar = data[0].ToString();
					data = data.Remove(0, 1);
					
					if (color != null) {
						receiver.text += color + addedChar + "[-]";
					} else {
						receiver.text += addedChar;
					}
					
					if(sound != null)
						SoundsBank.PlayOneShot(sound,receiver.transform);
				}

				return data.Length <= 0;
			};
		}

		public static Coroutine HideTextCharByChar(MonoBehaviour behaviour, UILabel receiver, float interval) {
			return behaviour.StartCoroutine( Interval( interval, CreateCharByCharTextRemover(receiver) ) );
		}

		public static Coroutine HideTextCharByCharRealtime(MonoBehaviour behaviour, UILabel receiver, float interval) {
			return behaviour.StartCoroutine( IntervalRealtime( interval, CreateCharByCharTextRemover(receiver) ) );
		}

		/// <summary>
		/// Re-reads the label on every step, so text changed elsewhere in the meantime is what gets
		/// trimmed. A label that is already empty finishes on the first step.
		/// </summary>
		private static Func<bool> CreateCharByCharTextRemover(UILabel receiver) {
			return () => {
				string data = receiver.text;

				if (data.Length > 0) {
					data = data.Remove(data.Length - 1, 1);
					receiver.text = data;
				}

				return data.Length == 0;
			};
		}

		public static Coroutine HideTextWordByWord(MonoBehaviour behaviour, UILabel receiver, float interval) {
			// The words are split when this is called, not on the first step, so later edits to
			// the label are overwritten. For example, "a b c" becomes "a b", then "a", then ""
			// over three steps.
			string data = receiver.text;
			List<string> output = new List<string>( data.Split(new char[] { ' ' }) );
			
			return behaviour.StartCoroutine( Interval(interval, () => {
				if (output.Count > 0) {
					output.RemoveAt(output.Count - 1);
					receiver.text = string.Join(" ", output.ToArray());
				}
				
				return output.Count == 0;
			}));
		}

		/// <summary>
		/// Spreads maxTime evenly over the characters: 10 characters and 2 seconds give 0.2. Empty
		/// text returns maxTime instead of dividing by zero.
		/// </summary>
		public static float CalculateIntervalForTime(string text, float maxTime) {
			if (text.Length == 0)
				return maxTime;
			else
				return maxTime / text.Length;
		}

		/// <summary>
		/// The wait comes before each handler call, so the first change appears one interval after
		/// the start.
		/// </summary>
		public static IEnumerator Interval(float time, Func<bool> handler) {
			while (true) {
				yield return new WaitForSeconds(time);

				if (handler()) {
					break;
				}
			}
		}

		public static IEnumerator Interval(float time, Func<bool> handler, System.Action onComplete) {
			while (true) {
				yield return new WaitForSeconds(time);

				if (handler()) {
					break;
				}
			}
			
			// Runs only after the handler reports completion. Stopping the coroutine early skips
			// it.
			if (onComplete != null)
				onComplete();
		}

		public static IEnumerator IntervalRealtime(float time, Func<bool> handler) {
			while (true) {
				float start = Time.realtimeSinceStartup;

				// The start time is re-read on every loop, so each step waits a full interval of
				// real time from when the previous step ended.
				while (Time.realtimeSinceStartup < start + time) {
					yield return null;
				}

				if (handler()) {
					break;
				}
			}
		}

		public static IEnumerator IntervalRealtime(float time, Func<bool> handler, System.Action onComplete) {
			while (true) {
				float start = Time.realtimeSinceStartup;

				while (Time.realtimeSinceStartup < start + time) {
					yield return null;
				}

				if (handler()) {
					break;
				}
			}
			
			if (onComplete != null)
				onComplete();
		}
	}
}
