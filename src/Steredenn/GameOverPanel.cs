/*
 * Drives the game over screen. On enable it finds the level generator and score script, picks the
 * loop or empty slider background, and animates the progress bar and its thumb from zero to values
 * chosen by the last boss reached. It then writes the combo and loop line and rebinds the buttons.
 * Daily runs get a single button that returns to the menu with the daily run view restored; other
 * runs get restart, scores and menu. The animation overrides request the overlay, bring the views
 * in, and take them out again before dismissing it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Controls the game over panel
	/// </summary>
	public class GameOverPanel : HierarchyPanel
	{
        [Header("Panels")]
        public OverlayPanel overlayPanel;
        public PopoverPanel scoresPanel;

		[Header("Labels")]
		public UILabel dataLabel;

		[Header("Buttons")]
		public UIWidget restartButton;
        public UIWidget scoresButton;
        public UIWidget menuButton;

		[Header("Views")]
		public UIWidget scoreView;
        public UIWidget recapView;

		[Header("Slider")]
		public UIWidget sliderView;
        public UISlider sliderProgress;
        public UISlider sliderThumb;

        [Header("Progress images")]
        public UI2DSprite fullSprite;
        public UI2DSprite loopSprite;
        public UI2DSprite emptySprite;

        private LevelGenerator level;

		public void OnEnable()
		{
			level = FindObjectOfType<LevelGenerator>();

            // A run above 1 means at least one loop was completed; the loop sprite then backs the
            // slider instead of the empty one.
            bool isLooping = level.Run > 1;
            loopSprite.gameObject.SetActive(isLooping);
            emptySprite.gameObject.SetActive(!isLooping);
            sliderProgress.backgroundWidget = isLooping ? loopSprite : emptySprite;

			if (sliderProgress != null && level != null)
			{
                // Both bars rise from 0 to a value set by the last boss entry, each with an
                // interpolation duration of 2.
                AnimateSlider(sliderProgress, GetProgressValue(level.Progression));
				if (sliderThumb != null)
				{
                    AnimateSlider(sliderThumb, GetProgressThumbValue(level.Progression));
				}
			}

            SetData(level, FindObjectOfType<ScoreScript>());

            // Bound once: each binding adds a click handler (and the scores panel's OnBack one).
            RebuildBindings();
		}

		private void AnimateSlider(UIProgressBar slider, float endValue)
		{
            // Each step writes the interpolated value, and the final callback sets the exact end
            // value so the bar settles on the target.
            StartCoroutine(Interpolators.Linear(0f, endValue, 2f, 
                (step) => { slider.value = step; },
                () => { slider.value = endValue; }
                ));
		}

		public override void OnBindAndPrepare()
		{
            // The views start hidden so the forward animation can tween them in.
            scoreView.gameObject.SetActive(false);
            recapView.gameObject.SetActive(false);
		}

		public override void Show(Action onComplete)
		{
            StartCoroutine(AnimateForward(onComplete));
		}

		public override void Hide(Action onComplete)
		{
            StartCoroutine(AnimateReverse(onComplete));
		}

		/// <summary>
		/// Start the game
		/// </summary>
		public void StartMainButton()
		{
            MusicPlayer.SetPauseEffect(false);
            // After a daily run the restart button leads back to the menu with the daily run view
            // marked for restoring; otherwise the game scene reloads for a new run.
            if (level.isDailyRun)
            {
                StartPanel.SubViewToRestore = StartPanel.RestorableSubView.DailyRun;
                LoadScene("Menu");
            }
            else
            {
                LoadScene("Game");
            }
		}

		/// <summary>
		/// Restores the bindings after a change of language for instance
		/// </summary>
		private void RebuildBindings()
		{
            // The widget list is replaced before binding, so only the buttons bound below are in
            // it.
            widgets = new System.Collections.Generic.List<UIWidget>();
            BindAction(restartButton, StartMainButton);
            // On daily runs the scores and menu buttons are left unbound and are then disabled and
            // hidden by SetButtons.
            if (!level.isDailyRun)
            {
                BindSubView(scoresButton, scoresPanel);
                BindAction(menuButton, () =>
                {
                    MusicPlayer.SetPauseEffect(false);
                    LoadScene("Menu");
                });
            }

            SetButtons(level.isDailyRun);
		}
        private void SetButtons(bool isDaily)
        {
            SetMainButton(isDaily);
            bool showButtons = !isDaily;
            // Both disabled and deactivated, so a daily run shows the main button alone.
            menuButton.GetComponent<UIButton>().isEnabled = showButtons;
            menuButton.gameObject.SetActive(showButtons);

            scoresButton.GetComponent<UIButton>().isEnabled = showButtons;
            scoresButton.gameObject.SetActive(showButtons);
            // The scores button is unlocked only while the leaderboard service reports itself
            // available.
            if(showButtons)
                UnlockScores(GameServices.LeaderboardService.IsServiceAvailable);
        }

        private void SetMainButton(bool isDaily)
        {
            UILabel label = restartButton.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                // The same button reads as menu on daily runs and as restart otherwise.
                label.text = I18n.GetString(isDaily ? "Over_Button_Menu" : "Over_Button_Restart").ToUpper();
            }
        }

        private void UnlockScores(bool unlock)
        {
            ButtonUnlockWidget unlockWidget = scoresButton.GetComponent<ButtonUnlockWidget>();
            // Buttons without a ButtonUnlockWidget are left as they are.
            if (unlockWidget != null)
            {
                unlockWidget.Unlock(unlock);
            }
        }

		#region Animation
		/// <summary>
		/// Forward start requests the overlay and forward end brings the views in; reverse start
		/// sends them out and reverse end dismisses the overlay, each returning after one null
		/// yield.
		/// </summary>
		protected override IEnumerator OnAnimateForwardStarted()
		{
			RequestOverlay();
			yield return null;
		}

		protected override IEnumerator OnAnimateForwardEnded()
		{
			ShowViews(true);
			yield return null;
		}

		protected override IEnumerator OnAnimateReverseStarted()
		{
			ShowViews(false);
			yield return null;
		}

		protected override IEnumerator OnAnimateReverseEnded()
		{
			DismissOverlay();
			yield return null;
		}

		/// <summary>
		/// Plays the views out, as the reverse-start override does.
		/// </summary>
		protected override IEnumerator OnAnimateStarted()
		{
			ShowViews(false);
			yield return null;
		}

		private void ShowViews(bool forward)
		{
			if (forward)
			{
				TweenAnimator.ActivateAndPlayForward<TweenAlpha>(scoreView);
                TweenAnimator.ActivateAndPlayForward<TweenAlpha>(sliderView);
                TweenAnimator.ActivateAndPlayForward<TweenScale>(recapView);
				// The game over sound plays only when the views come in.
				SoundsBank.Play(SoundsList.UIGameOverMessage, transform);
			}
			else
			{
                TweenAnimator.PlayReverse<TweenAlpha>(scoreView);
                TweenAnimator.PlayReverse<TweenAlpha>(sliderView);
                TweenAnimator.PlayReverse<TweenScale>(recapView);
			}
		}
		#endregion

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }

        private void LoadScene(string scene)
        {
            var changer = FindObjectOfType<MenuChangeSceneScript>();
            // Without a MenuChangeSceneScript in the scene, nothing loads.
            if (changer != null)
            {
                changer.ChangeScene(scene);
            }
        }

		private void SetData(LevelGenerator generator, ScoreScript score)
        {
            // A missing generator or score hides the data line instead of showing partial values.
            if (generator == null || score == null)
            {
                dataLabel.gameObject.SetActive(false);
                return;
            }
            dataLabel.gameObject.SetActive(true);

            // For example, Run 3 with combo 12 produces "COMBO x12   2 LOOP", with the two words
            // taken from localization.
            int run = generator.Run - 1;// display past run, not current one
            int combo = score.Combo;
            System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty);
            builder.Append(I18n.GetString("Over_Label_Combo").ToUpper());
            builder.Append(" ");
            builder.Append("x" + combo);
            builder.Append("   ");
            builder.Append(run.ToString());
            builder.Append(" ");
            builder.Append(I18n.GetString("Over_Label_Loop").ToUpper());

            dataLabel.text = builder.ToString();
		}

        #region Temp
        private float GetProgressValue(Progression progress)
        {
            // No progression, or one without bosses, leaves the bar at its smallest value, 0.006.
            if (progress == null)
            {
                return 0.006f;
            }

            ProgressionPart part = GetLastProgressionPart(progress);

            if (part == null)
            {
                return 0.006f;
            }

            // The last boss entry picks a pair of values, the larger one once that boss is
            // defeated. A Cruiser gives 0.321, or 0.496 when defeated, and any type not listed
            // falls to 0.774 or the full 1.
            switch (part.type)
            {
                case ShipEnum.Bomber:
                    return part.defeated ? 0.085f : 0.034f;
                case ShipEnum.Frigate:
                    return part.defeated ? 0.177f : 0.112f;
                case ShipEnum.Destroyer:
                    return part.defeated ? 0.296f : 0.201f;
                case ShipEnum.Cruiser:
                    return part.defeated ? 0.496f : 0.321f;
                case ShipEnum.Carrier:
                    return part.defeated ? 0.619f : 0.527f;
                case ShipEnum.Battleship:
                    return part.defeated ? 0.749f : 0.644f;
                default:
                    return part.defeated ? 1f : 0.774f;
            }
        }

        private float GetProgressThumbValue(Progression progress)
        {
            if (progress == null)
            {
                return 0.063f;
            }

            ProgressionPart part = GetLastProgressionPart(progress);

            if (part == null)
            {
                return 0.063f;
            }

            // The thumb table chains: each defeated value equals the next type's undefeated one
            // (Bomber defeated 0.132 equals Frigate 0.132), so beating a boss puts the thumb where
            // the next one starts.
            switch (part.type)
            {
                case ShipEnum.Bomber:
                    return part.defeated ? 0.132f : 0.063f;
                case ShipEnum.Frigate:
                    return part.defeated ? 0.218f : 0.132f;
                case ShipEnum.Destroyer:
                    return part.defeated ? 0.321f : 0.218f;
                case ShipEnum.Cruiser:
                    return part.defeated ? 0.499f : 0.321f;
                case ShipEnum.Carrier:
                    return part.defeated ? 0.614f : 0.499f;
                case ShipEnum.Battleship:
                    return part.defeated ? 0.729f : 0.614f;
                default:
                    return part.defeated ? 1f : 0.729f;
            }
        }

        private ProgressionPart GetLastProgressionPart(Progression progress)
        {
            ProgressionPart part = null;
            // An empty boss list gives null, which both value tables turn into their fallback.
            if (progress.bosses.Count > 0)
            {
                part = progress.bosses[progress.bosses.Count - 1];
            }
            return part;
        }
        #endregion
	}
}
