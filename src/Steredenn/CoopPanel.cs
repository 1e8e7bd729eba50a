/*
 * Runs the co-op panel's show and hide sequences and turns submit and back input into button
 * actions. Showing requests the overlay, waits 0.1 s, then slides the table in and shows the two
 * buttons. Hiding plays these steps in reverse and dismisses the overlay between two 0.4 s waits,
 * so onComplete fires only after the whole sequence.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Controls the co-op panel
	/// </summary>
    public class CoopPanel : PopoverPanel
    {
        public OverlayPanel overlayPanel;

        [Header("Views")]
        public UIWidget tableView;

        [Header("Buttons")]
        public ButtonPadWidget startButton;
        public ButtonPadWidget backButton;

        [Header("P1")]
        public UILabel labelStartP1;
        public UILabel labelInputP1;
        public UISprite spritePadP1;
        public UISprite spriteKeyboardP1;

        [Header("P2")]
        public UILabel labelStartP2;
        public UILabel labelInputP2;
        public UISprite spritePadP2;
        public UISprite spriteKeyboardP2;


		public override void Show(Action onComplete)
		{
            StartCoroutine(AnimateForward(onComplete));
		}

		public override void Hide(Action onComplete)
		{
            StartCoroutine(AnimateReverse(onComplete));
		}

		/// <summary>
		/// Submit and back are checked independently, so both actions run if both report pressed in
		/// the same call.
		/// </summary>
		protected override void OnAction()
        {
            if (UIController.SubmitWasPressed())
            {
                TriggerStart();
            }
            if (UIController.BackWasPressed())
            {
                TriggerBack();
            }
        }

        /// <summary>
        /// Only plays the start button's trigger; unlike TriggerBack, it does not leave the panel.
        /// </summary>
        public void TriggerStart()
        {
            startButton.Trigger();
        }

        public void TriggerBack()
        {
            backButton.Trigger();
            GoBack();
        }

        private IEnumerator AnimateForward(Action onComplete)
        {
            RequestOverlay();
            // The overlay is requested first, so it starts 0.1 s ahead of the table tween.
            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);
            PlayButton(startButton, true);
            PlayButton(backButton, true);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private IEnumerator AnimateReverse(Action onComplete)
        {
            TweenAnimator.PlayReverse<TweenPosition>(tableView);
            PlayButton(startButton, false);
            PlayButton(backButton, false);
            // The table and buttons get 0.4 s to tween out before the overlay goes, and the
            // overlay gets another 0.4 s before onComplete.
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
            // A button inactive in the hierarchy is skipped, so a disabled button is neither shown
            // nor hidden.
            if (!button.gameObject.activeInHierarchy)
            {
                return;
            }
            if (forward)
            {
                button.Show();
            }
            else
            {
                button.Hide();
            }
        }

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }
    }
}
