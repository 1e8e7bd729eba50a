/*
 * Sets up a 0.2-second position tween that moves the selector 15 units to the right of where it
 * currently stands.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class SelectorWidget : Fenrirex.Steredenn.PopWidget<TweenPosition>
	{
		protected override void PrepareTween(TweenPosition tween) {
			tween.SetStartToCurrentValue();
			tween.duration = 0.2f;
			tween.to = tween.from;
			tween.to.x += 15;
		}
	}
}
