/*
 * Controls screen shown before a run, with buttons for the tutorial, starting the game and going
 * back. Show refreshes the swap and pick sprites, then slides in the table and buttons over the
 * overlay. Each choice plays its button; back returns at once, while tutorial and start hide the
 * panel and continue once hiding completes.
 */
using System;
using System.Collections;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
	public class ControlsPanel : PopoverPanel
	{
		public IntroScript introScript;
		public OverlayPanel overlayPanel;

		[Header("Views")]
		public UIWidget tableView;

		[Header("Sprites")]
		public UISprite swapSprite;
		public UISprite pickSprite;

		[Header("Buttons")]
		public ButtonPadWidget tutorialButton;
		public ButtonPadWidget startButton;
		public ButtonPadWidget backButton;

		public override void Show(Action onComplete)
		{
			SettingsPanel.ChangeGamepadControls(swapSprite, pickSprite);
			StartCoroutine(AnimateForward(onComplete));
		}

		public override void Hide(Action onComplete)
		{
			StartCoroutine(AnimateReverse(onComplete));
		}

		public void StartGame()
		{
			gameObject.SetActive(false);

			var avatar = FindObjectOfType<AvatarWidget>();
			if (avatar != null)
			{ avatar.Hide(); }

			introScript.PlayIntroAndLaunchGame();
		}

		public void StartTutorial()
		{
			gameObject.SetActive(false);
			
			// The panel has just deactivated itself and Unity stops coroutines on inactive
			// objects, so the delay runs through Loom: after 0.4 s the screen fades to black, then
			// the music stops and the Tutorial scene loads.
			Loom.RunCoroutine(
				Timer.Start(
				.4f,
				() => ScreenFader.Fade(
					FadeMode.FadeOut, 
					1, 
					Color.black, 
					false, 
					() =>
						{
							MusicPlayer.Stop();
							SceneManager.LoadScene("Tutorial");
						})));
		}

		protected override void OnAction()
		{
			// The checks are independent, so several buttons pressed in the same frame each fire.
			if (UIController.Action3WasPressed())
			{
				TriggerTutorial();
			}
			if (UIController.SubmitWasPressed())
			{
				TriggerStart();
			}
			if (UIController.BackWasPressed())
			{
				TriggerBack();
			}
		}

		public void TriggerTutorial()
		{
			tutorialButton.Trigger();
			Hide(StartTutorial);
		}

		public void TriggerStart()
		{
			startButton.Trigger();
			Hide(StartGame);
		}

		public void TriggerBack()
		{
			backButton.Trigger();
			GoBack();
		}

		private IEnumerator AnimateForward(Action onComplete)
		{
			RequestOverlay();

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));

			TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);

			PlayButton(tutorialButton, true);
			PlayButton(startButton, true);
			PlayButton(backButton, true);

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// The overlay stays for 0.4 s while the table and buttons slide out, then goes, and
		/// onComplete runs 0.4 s later.
		/// </summary>
		private IEnumerator AnimateReverse(Action onComplete)
		{
			TweenAnimator.PlayReverse<TweenPosition>(tableView);

			PlayButton(tutorialButton, false);
			PlayButton(startButton, false);
			PlayButton(backButton, false);

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

			DismissOverlay();

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Inactive buttons are skipped rather than shown or hidden.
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
	}
}
