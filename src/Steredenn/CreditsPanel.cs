/*
 * Shows and hides the credits panel. After the overlay is requested, two table columns slide in
 * and a thank-you label fades in; on hide they reverse before the overlay is dismissed. Either
 * submit or back leaves the panel, through the back button's trigger followed by GoBack.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Controls the credits panel
	/// </summary>
    public class CreditsPanel : PopoverPanel
    {
        public OverlayPanel overlayPanel;

        [Header("Credits")]
        public UIWidget leftTableView;
        public UIWidget rightTableView;

        public UILabel thankLabel;

        public ButtonPadWidget backButton;

		public override void Show(Action onComplete)
		{
            StartCoroutine(AnimateForward(onComplete));
		}

		public override void Hide(Action onComplete)
		{
            StartCoroutine(AnimateReverse(onComplete));
		}

		protected override void OnAction()
        {
            // Submit and back are treated alike here, since the back button is the panel's only
            // action.
            if (UIController.SubmitOrBackWasPressed())
            {
                backButton.Trigger();
                GoBack();
            }
        }

        private IEnumerator AnimateForward(Action onComplete)
        {
            RequestOverlay();
            // The 0.1 s wait separates the overlay request from the tweens that follow.
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(leftTableView);
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(rightTableView);
            TweenAnimator.ActivateAndPlayForward<TweenAlpha>(thankLabel);
            PlayButton(backButton, true);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private IEnumerator AnimateReverse(Action onComplete)
        {
            TweenAnimator.PlayReverse<TweenPosition>(leftTableView);
            TweenAnimator.PlayReverse<TweenPosition>(rightTableView);
            TweenAnimator.PlayReverse<TweenAlpha>(thankLabel);
            PlayButton(backButton, false);
            // Hiding takes 0.8 s in total: 0.4 s for the columns, label and button to play out,
            // then 0.4 s after the overlay is dismissed before onComplete.
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));
            DismissOverlay();
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void PlayButton(ButtonPadWidget button, bool forward)
        {
            // An inactive back button is left untouched rather than shown or hidden.
            if (!button.gameObject.activeInHierarchy)
            {
                return;
            }
            if (forward)
                button.Show();
            else
                button.Hide();
        }

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }
    }
}
