/*
 * Plays the end-of-mission screen. Show fades the screen to black, waits, then types the label's
 * text out character by character and calls back. Hide erases the text word by word, fades the
 * black away, waits, and hides the label before calling back.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Fenrirex.Steredenn
{
	public class VictoryWidget : MonoBehaviour
    {
        public const float WAIT_DURATION = 7.0f; 

		[Header("Labels")]
		public UILabel textLabel; // "Mission complete!"
		
        [Header("Sprites")]
        public UISprite fadeScreenSprite;

		private string fullText;

		public void Awake ()
		{
			if (fadeScreenSprite != null) {
				// Multiplying by zero clears every component, alpha included, so the fade screen
				// starts invisible.
				fadeScreenSprite.color = (Color.white * 0);
			}
		}
		
		public void OnEnable ()
		{
			DeactivateTexts ();
		}

		public void Update ()
		{
		}

		public void Show ()
		{
            Show(null);
		}

		public void Hide ()
		{
			Hide(null);
		}
		
        public void Show(Action onComplete)
		{
            // Init widget
			DeactivateTexts();
			
			StartCoroutine(AnimateForward(onComplete));
		}	
        
        public void Hide(Action onComplete)
		{
			StartCoroutine(AnimateReverse(onComplete));
		}

        private IEnumerator AnimateForward(Action onComplete) {
            // Screen fade
			StartCoroutine(Interpolators.LinearRealtime(0f, 1f, 3.5f, (float step) => {
				fadeScreenSprite.color = Color.black * step;
            }));
            
            // Wait
			yield return new WaitForSeconds(WAIT_DURATION - 4.0f);
            
			yield return new WaitForSeconds(0.2f);
            
            // Text
			AnimateText(textLabel, 0.25f);
            
			if (onComplete != null) {
				onComplete();
			}
        }

        private IEnumerator AnimateReverse(Action onComplete)
		{
			// Hide text
			TextAnimator.HideTextWordByWord(this, textLabel, 0.025f);
			
			// Screen fade
			StartCoroutine(Interpolators.LinearRealtime(1f, 0f, 0.25f, (float step) => {
				fadeScreenSprite.color = Color.black * step;
			}));
			
			// The 0.25-second scaled wait matches the fade's length; the 2 real seconds after it
			// pass before the label is hidden.
			yield return new WaitForSeconds(0.25f);
			
			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(2));
			
            // Reset widget
			DeactivateTexts();
            
            // Call callback
            if (onComplete != null) {
                onComplete();
            }
		}

		private void AnimateText(UILabel label, float interval) {
			label.gameObject.SetActive (true);

			// The full text is kept from the first show: Hide erases the label word by word.
			if (fullText == null) {
				fullText = label.text;
			}
			string text = fullText;
			// Cleared so the text is built up again from empty.
			label.text = string.Empty;

			TextAnimator.ShowTextCharByCharRealtime (this, label, text, interval);
		}

		private void DeactivateTexts()
		{
			textLabel.gameObject.SetActive(false);
		}

		private void FadeIn()
		{
		}
		
		private void FadeOut()
		{
		}
	}
}
