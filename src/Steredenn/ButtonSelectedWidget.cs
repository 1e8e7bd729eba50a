using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(NavigationWidget))]
	public class ButtonSelectedWidget : MonoBehaviour {

		public float direction = 1f;
		
		private CustomTween tween;
		private NavigationWidget widget;

		private bool shouldAwait;
		private bool shouldReset;
		private bool isPlayed;

		/// <summary>
		/// The slide target is captured from the position at Awake: 40 units along x, negated when
		/// direction is -1.
		/// </summary>
		public void Awake() {
			this.tween = this.GetComponent<UIWidget>().gameObject.AddComponent<CustomTween>();
			this.tween.SetStartToCurrentValue();
			this.tween.duration = 0.2f;
			this.tween.to = this.tween.from;
			this.tween.to.x += this.direction * 40;
			this.tween.enabled = false;
		}

		/// <summary>
		/// The flag is only ever cleared by that tween's finish callback, so hover does nothing
		/// until it has completed once.
		/// </summary>
		public void Start() {
			// Await an animation before playing the first forward animation,
			// if any is found on the game object.
			TweenDeltaPosition.Tween tween = this.GetComponent<TweenDeltaPosition.Tween>();
			if (tween != null) {
				this.shouldAwait = true;
				tween.SetOnFinished(() => {
					if (this.shouldAwait) {
						this.shouldAwait = false;
					}
				});
			}

			// Register callbacks.
			this.widget = this.GetComponent<NavigationWidget>();
			this.widget.OnHover += this.PlayForward;
			this.widget.OnNormal += this.PlayReverse;
		}

		/// <summary>
		/// While the widget is unusable the slide is forgotten, and the next hover restarts from
		/// the original position.
		/// </summary>
		public void Update() {
			if (!this.widget.IsUsable) {
				this.isPlayed = false;
				this.shouldReset = true;
			}
		}

		public void PlayForward() {
			// Prevent playing tween before waiting for another.
			if (this.shouldAwait) {
				return;
			}
			
			// Ensure the tween is starting from the original position.
			if (this.shouldReset) {
				this.tween.ResetToBeginning();
				this.shouldReset = false;
			}

			// Play it.
			this.tween.enabled = true;
			this.tween.PlayForward();
			this.isPlayed = true;
		}

		public void PlayReverse() {
			// Prevent playing reverse if tween not played.
			if (this.shouldAwait || !this.isPlayed) {
				return;
			}

			this.tween.PlayReverse();
			this.isPlayed = false;
		}

		private class CustomTween : TweenPosition {
		}
	}
}
