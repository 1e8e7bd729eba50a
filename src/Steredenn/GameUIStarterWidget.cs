/*
 * Plays the warning intro before a run. The object is activated with both labels hidden, and the
 * main camera's CC_AnalogTV effect is enabled while its scanline count eases from 0 to 800 over
 * 1.5 s. Then a subtitle is typed out, PlayReverse runs on the labels' TweenAlpha components, the
 * scanlines ease back to 0, and the object deactivates itself a second later. Each phase is
 * started by the completion callback or timer of the phase before it.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class GameUIStarterWidget : MonoBehaviour {
		public UILabel labelTitle;
		public UILabel labelSubtitle;
		
		private CC_AnalogTV analog;

		public void Play() {
			this.gameObject.SetActive(true);
			this.labelTitle.alpha = 0;
			this.labelSubtitle.alpha = 0;
			this.labelSubtitle.text = string.Empty;
			
			if (this.analog == null) {
				// The effect is looked up on the main camera once and cached. If the component is
				// missing, the lines below throw.
				this.analog = Camera.main.gameObject.GetComponent<CC_AnalogTV>();
			}
			
			this.analog.scanlinesCount = 0;
			this.analog.enabled = true;
			
			
			this.StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, 0f, 800f, 1.5f, step => {
				this.analog.scanlinesCount = step;
			}, this.PlayPhase2));
			
			SoundsBank.Play(SoundsList.UIGameStarterWarning, this.transform);
		}

		private void PlayPhase2() {
			this.StartCoroutine(Timer.Start(0.2f, () => {
				// Typing starts 0.2 s after the scanlines reach their peak.
				TextAnimator.ShowTextCharByChar(this, this.labelSubtitle, "PIRATE FLEET SIGNATURES DETECTED", 0.05f, () => {
				});
			}));
			
			// Phase 3 is scheduled 2 s after phase 2 begins, whether or not the typing has
			// finished.
			this.StartCoroutine(Timer.Start(2f, this.PlayPhase3));
		}

		private void PlayPhase3() {
			TweenAlpha titleAlpha = this.labelTitle.GetComponent<TweenAlpha>();
			titleAlpha.PlayReverse();
			TweenAlpha subtitleAlpha = this.labelSubtitle.GetComponent<TweenAlpha>();
			subtitleAlpha.PlayReverse();
			
			// Scanlines ease from their current count back to 0 over 0.5 s, and then Stop runs.
			this.StartCoroutine(Interpolators.Curve(Interpolators.EaseInCurve, this.analog.scanlinesCount, 0f, 0.5f, step => {
				this.analog.scanlinesCount = step;
			}, this.Stop));
		}
		
		private void Stop() {
			// The warning started with SoundsBank.Play in Play is stopped here, when the scanlines
			// reach 0.
			SoundsBank.Stop(SoundsList.UIGameStarterWarning);
			this.analog.enabled = false;
			this.StartCoroutine(Timer.Start(1f, () => {
				this.gameObject.SetActive(false);
			}));
		}
	}
}
