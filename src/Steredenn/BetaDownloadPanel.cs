/*
 * Popover warning that the running version will expire soon, listing the current and newest
 * version numbers from VersionChecker. Showing requests the overlay, fills the label, waits 0.1 s,
 * then slides the table in and shows the continue button; Submit or Back plays that button and
 * goes back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
	public class BetaDownloadPanel : PopoverPanel
	{
		public OverlayPanel overlayPanel;

		[Header("Views")]
		public UIWidget tableView;

		[Header("Labels")]
		public UILabel versionsLabel;

		[Header("Buttons")]
		public ButtonPadWidget continueButton;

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
			if (UIController.SubmitOrBackWasPressed())
			{
				continueButton.Trigger();
				GoBack();
			}
		}

		private IEnumerator AnimateForward(Action onComplete)
		{
			RequestOverlay();

			SetVersions();

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));

			TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);

			PlayButton(continueButton, true);

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// The overlay stays for 0.4 s while the table and button animate out, then it is dismissed
		/// and onComplete runs after another 0.4 s.
		/// </summary>
		private IEnumerator AnimateReverse(Action onComplete)
		{
			TweenAnimator.PlayReverse<TweenPosition>(tableView);

			PlayButton(continueButton, false);

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

			DismissOverlay();

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Buttons inactive in the hierarchy are left alone rather than shown or hidden.
		/// </summary>
		private void PlayButton(ButtonPadWidget button, bool forward)
		{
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

		public void SetVersions()
		{
			// The bracketed hex codes and [-] are NGUI color markup that color the warning and the
			// new version.
			versionsLabel.text =
				"[ED9301]WARNING: THIS VERSION WILL EXPIRE SOON.[-]\n\n" +
				"CURRENT VERSION: " + VersionChecker.CURRENT_VERSION + "\n" +
				"NEW VERSION: [ED9301]" + VersionChecker.NEWEST_VERSION + "[-]";
		}
	}
}
