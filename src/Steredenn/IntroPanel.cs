/*
 * Plays the intro credits. The bands appear with a credits sound, then labels are typed out
 * character by character in a timed sequence, with a ticking sound under each name. The logo
 * appears partway through, and the press-start text comes last. Hide erases the labels if the
 * sequence had finished, fades the logo and shrinks the bands before calling back. A flag set when
 * the sequence completes lets Hide interrupt it midway.
 */
using System.Collections;
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Controls the intro panel
	/// </summary>
	public class IntroPanel : MasterPanel
	{
		public UILabel productionLabel;
		public UILabel presentationLabel;
        public UILabel velbedorRole;
        public UILabel velbedorLabel;
        public UILabel valbetixRole;
        public UILabel valbetixLabel;
        public UILabel plusRole;
        public UILabel plusLabel;
        public UILabel lanleraRole;
        public UILabel lanleraLabel;
        public UILabel tornetorRole;
        public UILabel tornetorLabel;
        public UILabel pressStartLabel;

        public UISprite backgroundBand;
        public UISprite topBand;
        public UISprite bottomBand;

        public UISprite logo;

        private bool hasFinishedStartAnimation;

		public void Awake()
		{
            // The bands and logo start hidden and are switched on during AnimateForward.
            if (backgroundBand != null)
            {
                backgroundBand.gameObject.SetActive(false);
            }
            if (topBand != null)
            {
                topBand.gameObject.SetActive(false);
            }
            if (bottomBand != null)
            {
                bottomBand.gameObject.SetActive(false);
            }
            if (logo != null)
            {
                logo.gameObject.SetActive(false);
            }
		}
		
		public override void Show(Action onComplete)
		{
			// The flag goes true only in the completion delegate, after the press-start text
			// begins.
			hasFinishedStartAnimation = false;
			StartCoroutine(AnimateForward(delegate
            {
				hasFinishedStartAnimation = true;
				if(onComplete != null)
				{
					onComplete();
				}
            }));
		}

		public override void Hide(Action onComplete)
		{
			if(!hasFinishedStartAnimation)
			{
				// An unfinished intro is cut off: coroutines running on this panel stop and all
				// labels go inactive, so the reverse sequence skips the text erase.
				StopAllCoroutines();
				DeactivateTexts();
			}
			StartCoroutine(AnimateReverse(onComplete));
		}

		private IEnumerator AnimateForward(Action onComplete)
		{
            DeactivateTexts();
            // These waits use scaled game time, unlike the realtime text and sound helpers.
            yield return new WaitForSeconds(0.1f);
            backgroundBand.gameObject.SetActive(true);
            topBand.gameObject.SetActive(true);
            bottomBand.gameObject.SetActive(true);
            SoundsBank.PlayOneShot(SoundsList.UIIntroShowCredits, transform);
            
            yield return new WaitForSeconds(0.5f);

            AnimateTextForward(productionLabel, 0.4f);
            AnimateTextForward(presentationLabel, 1.0f, SoundsList.UIIntroProductionText);
            yield return new WaitForSeconds(0.3f);

            logo.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);
            
            // Each name starts 0.5 s after the previous one (0.4 s before the last); its tick
            // sound runs for 0.4 s, or 0.3 s for the last two.
            PlaySoundInterval(velbedorLabel, SoundsList.UIIntroNameText, 0.4f);
            AnimateTextForward(velbedorRole, 0.5f);
            AnimateTextForward(velbedorLabel, 0.5f);

            yield return new WaitForSeconds(0.5f);

            PlaySoundInterval(valbetixLabel, SoundsList.UIIntroNameText, 0.4f);
            AnimateTextForward(valbetixRole, 0.5f);
            AnimateTextForward(valbetixLabel, 0.5f);
            
            yield return new WaitForSeconds(0.5f);

            PlaySoundInterval(plusLabel, SoundsList.UIIntroNameText, 0.4f);
            AnimateTextForward(plusRole, 0.5f);
            AnimateTextForward(plusLabel, 0.5f);

            yield return new WaitForSeconds(0.5f);

            PlaySoundInterval(lanleraLabel, SoundsList.UIIntroNameText, 0.3f);
            AnimateTextForward(lanleraRole, 0.4f);
            AnimateTextForward(lanleraLabel, 0.4f);

            yield return new WaitForSeconds(0.4f);

            PlaySoundInterval(tornetorLabel, SoundsList.UIIntroNameText, 0.3f);
            AnimateTextForward(tornetorRole, 0.3f);
            AnimateTextForward(tornetorLabel, 0.3f);

            yield return new WaitForSeconds(0.5f);

            AnimateTextForward(pressStartLabel, 0.5f, SoundsList.UIIntroStartText);
                   
            if(onComplete != null)
            {
                onComplete();
            }
		}

		private IEnumerator AnimateReverse(Action onComplete)
		{
			if(hasFinishedStartAnimation)
			{
				// GetComponentsInChildren returns only active labels by default, so each label
				// shown by the sequence is erased over 0.6 s.
				UILabel[] labels = GetComponentsInChildren<UILabel>();
				foreach(UILabel label in labels)
				{
					AnimateTextReverse(label, 0.6f);
				}
				yield return new WaitForSeconds(0.6f);
			}
			// After an interrupted intro this is the first step, so the logo fades and the bands
			// follow 0.3 s later.
			TweenAnimator.PlayReverse<TweenAlpha>(logo);
            yield return new WaitForSeconds(0.3f);
            
            SoundsBank.PlayOneShot(SoundsList.UIIntroHideCredits, transform);
            TweenAnimator.PlayReverse<TweenScale>(topBand);
            TweenAnimator.PlayReverse<TweenScale>(bottomBand);
            TweenAnimator.PlayReverse<TweenScale>(backgroundBand);

            yield return new WaitForSeconds(0.5f);

			if(onComplete != null)
			{
				onComplete();
			}
		}

		private void PlaySoundInterval(UILabel receiver, string sound, float max)
		{
			// The first argument is an absolute real-time deadline, not a duration.
			StartCoroutine(ExecuteSoundInterval(Time.realtimeSinceStartup + max, 0.03f, delegate
			{
				SoundsBank.PlayOneShot(sound, receiver.transform);
            }));
        }

        private IEnumerator ExecuteSoundInterval(float deadline, float interval, System.Action handler)
        {
            // The deadline is checked only before each wait, so the last sound can play just after
            // it. With 0.4 s and 0.03 s, about 13 or 14 sounds play, fewer when frames run longer
            // than 0.03 s.
            while (Time.realtimeSinceStartup < deadline)
            {
                float start = Time.realtimeSinceStartup;
                // Yields one frame at a time until the interval has passed in real time.
                while (Time.realtimeSinceStartup < (start + interval))
                {
                    yield return null;
                }
                handler();
            }
            yield break;
        }

		private void AnimateTextForward(UILabel label, float duration, string sound = null)
		{
			AnimateText(label, duration, true, sound);
		}
		
		private void AnimateTextReverse(UILabel label, float duration)
		{
			AnimateText(label, duration, false);
		}

		private void AnimateText(UILabel label, float duration, bool forward, string sound = null)
		{
			// A null label is skipped without error.
			if(label == null)
			{
				return;
			}
			label.gameObject.SetActive(true);
			// The label's current text is captured before clearing, so the text set in the scene
			// is what gets typed back.
			string text = label.text;
			if(forward)
			{
				label.text = string.Empty;
				// The per-character interval is derived from the text and the duration, so each
				// label finishes in about the given time whatever its length.
				TextAnimator.ShowTextCharByCharRealtimeWithSound(this, label, text, TextAnimator.CalculateIntervalForTime(text, duration), sound);
			}
			else
			{
				TextAnimator.HideTextCharByCharRealtime(this, label, TextAnimator.CalculateIntervalForTime(text, duration));
			}
		}

		private void DeactivateTexts()
		{
			UILabel[] labels = GetComponentsInChildren<UILabel>();
			foreach(UILabel label in labels)
			{
				label.gameObject.SetActive(false);
			}
		}
	}
}
