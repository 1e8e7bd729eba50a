/*
 * A pressable pad button: PrepareTween sets up the TweenScale supplied by the PopWidget base to
 * shrink from the current scale to 0.95 over 0.2 s. A separate alpha tween, added in Awake, fades
 * the whole object in and out through Show and Hide. When triggered, the button plays a submit or
 * back sound chosen by the sound field, and nothing for None.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class ButtonPadWidget : PopWidget<TweenScale> {
		
		public enum ActionSound {
			None,
			Submit,
			Back,
		}
		
		public ActionSound sound;
		
		private TweenAlpha alpha;

		public override void Awake() {
			base.Awake();
			// base.Awake runs first. Show, Hide, IsVisible and ResetVisibility all use alpha, so
			// none of them can be called before Awake.
			this.alpha = CreateTweenAlpha(this.gameObject);
		}
		
		public void Show() {
			this.alpha.PlayForward();
		}
		
		public void Hide() {
			this.alpha.PlayReverse();
		}

		public bool IsVisible() {
			// Visibility comes from the tween's last play direction, so this returns true as soon
			// as Show is called, before the fade has finished.
			return AnimationOrTween.Direction.Forward == this.alpha.direction;
		}

		public void ResetVisibility() {
			this.alpha.ResetToBeginning();
		}
		
		protected override void PrepareTween(TweenScale tween) {
			tween.SetStartToCurrentValue();
			tween.duration = 0.2f;
			tween.to.x = 0.95f;
			tween.to.y = 0.95f;
		}

		protected override void OnTriggered() {
			switch (this.sound) {
				case ActionSound.Submit: {
					SoundsBank.PlayOneShot(SoundsList.UIButtonSelection, this.transform);
					break;
				}
				case ActionSound.Back: {
					SoundsBank.PlayOneShot(SoundsList.UIButtonBack, this.transform);
					break;
				}
			}
		}
		
		private static TweenAlpha CreateTweenAlpha(GameObject go) {
			TweenAlpha tween = go.AddComponent<TweenAlpha>();
			// Fades from 0 (transparent) to 1 (opaque) over 0.4 s. PlayForward shows the object
			// and PlayReverse hides it.
			tween.from = 0;
			tween.to = 1;
			tween.duration = 0.4f;
			return tween;
		}
	}
}
