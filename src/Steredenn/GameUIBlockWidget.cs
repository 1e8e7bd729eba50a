/*
 * A HUD block that appears by stretching its child sprite horizontally from zero width while the
 * whole widget fades in, and disappears by playing both tweens backwards. The direction field
 * picks which side the sprite grows from.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(UIWidget))]
	public class GameUIBlockWidget : MonoBehaviour {

		public enum Direction {
			Left,
			Right,
		}
		
		public Direction direction;
		
		private UIWidget view;
		private UI2DSprite sprite;
		private TweenScale scale;
		private TweenAlpha alpha;

		private static TweenScale CreateTweenScale(GameObject go) {
			TweenScale tween = go.AddComponent<TweenScale>();
			// Only x is set, so the sprite stretches horizontally from nothing to full width; y
			// and z are left untouched.
			tween.from.x = 0f;
			tween.to.x = 1f;
			tween.duration = 0.3f;
			return tween;
		}
		
		private static TweenAlpha CreateTweenAlpha(GameObject go) {
			TweenAlpha tween = go.AddComponent<TweenAlpha>();
			tween.from = 0;
			tween.to = 1;
			tween.duration = 0.25f;
			// The 0.1 s delay starts the fade a little after the stretch begins.
			tween.delay = 0.1f;
			return tween;
		}

		public void Awake() {
			this.view   = this.GetComponent<UIWidget>();
			// Only the first UI2DSprite found on this object or its children is animated.
			this.sprite = this.GetComponentInChildren<UI2DSprite>();

			// Adapt sprite pivot according to direction.
			this.sprite.pivot = this.direction == Direction.Left ?
				UIWidget.Pivot.Left :
				UIWidget.Pivot.Right;

			// The alpha tween goes on the widget's object and the scale tween on the sprite's. The
			// fade therefore covers the whole block, while only the sprite stretches.
			this.alpha = CreateTweenAlpha(this.view.gameObject);
			this.scale = CreateTweenScale(this.sprite.gameObject);
		}
		
		public void Show() {
			this.scale.PlayForward();
			this.alpha.PlayForward();
		}
		
		public void Hide() {
			this.scale.PlayReverse();
			this.alpha.PlayReverse();
		}
	}
}
