/*
 * Static helpers that look up a tweener component of type T on a widget and either enable it or
 * play it forward or in reverse, optionally rewinding it first. Every play overload funnels into
 * Play with explicit direction and reset flags, and a null widget makes Enable and Play do
 * nothing.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public static class TweenAnimator
	{
		public static void Enable<T> (UIWidget widget, bool enable) where T : UITweener
		{
			if (null != widget) 
			{
				T tween = widget.GetComponent<T> ();
				tween.enabled = enable;
			}
		}

		public static void Play<T> (UIWidget widget, bool forward, bool reset) where T : UITweener
		{
			if (null != widget) 
			{
				T tween = widget.GetComponent<T> ();
				
				if (reset) {
					// Rewinds before playing, so the tween starts from its beginning instead of
					// its current position.
					tween.ResetToBeginning ();
				}
				
				if (forward) 
				{
					tween.PlayForward ();
				} 
				else 
				{
					tween.PlayReverse ();
				}
			}
		}
		
		public static void Play<T> (UIWidget widget, bool forward) where T : UITweener
		{
			Play<T> (widget, forward, false);
		}
		
		public static void ActivateAndPlayForward<T> (UIWidget widget) where T : UITweener
		{
			ActivateAndPlayForward<T> (widget, false);
		}
		
		public static void ActivateAndPlayForward<T> (UIWidget widget, bool reset) where T : UITweener
		{
			// Unlike Play, this dereferences widget before any null check, so widget must not be
			// null.
			widget.gameObject.SetActive (true);
			PlayForward<T> (widget, reset);
		}
		
		public static void PlayForward<T> (UIWidget widget) where T : UITweener
		{
			Play<T> (widget, true, false);
		}
		
		public static void PlayForward<T> (UIWidget widget, bool reset) where T : UITweener
		{
			Play<T> (widget, true, reset);
		}
		
		public static void PlayReverse<T> (UIWidget widget) where T : UITweener
		{
			Play<T> (widget, false, false);
		}
		
		public static void PlayReverse<T> (UIWidget widget, bool reset) where T : UITweener
		{
			Play<T> (widget, false, reset);
		}
	}
}
