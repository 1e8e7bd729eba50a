/*
 * Drives a leaderboard popover: it slides in a table view and button pads, and forwards
 * directional input to the score widget. Up and down move between results, and left and right move
 * between pages. Start subscribes to the score widget's OnLinesLoading and OnLinesLoadingComplete
 * events, which set the loading state. While isLoaded is false, each Update blinks the loading
 * label. Whenever a page changes or loading finishes, ShowButtons replays the previous and next
 * pads, so each one appears only when the widget reports a page in that direction.
 */
using System.Collections;
using UnityEngine;
using System;

//
// Score and button UI
//

namespace Fenrirex.Steredenn
{
    public class ScorePanel : PopoverPanel
    {
        // Source
        public OverlayPanel overlayPanel;

        // Grid
        public ScoreWidget scoreWidget;

        // Views
        [Header("Views")]
        public UIWidget tableView;

        // Panel buttons
        [Header("Button Pads")]
        public ButtonPadWidget previousButton;

        public ButtonPadWidget nextButton;

        public ButtonPadWidget detailButton;

        public ButtonPadWidget focusButton;

        public ButtonPadWidget friendsButton;

        public ButtonPadWidget achievementsButton;

        public ButtonPadWidget backButton;

        // Panel label
        [Header("Labels")]
        public UILabel focusLabel;

        public UILabel friendsLabel;

        // Loading
        public UILabel loadingLabel;

        // Private state
        private Blinker loadingBlinker = new Blinker(0.03f);

        /// <summary>
        /// Starts false so the label blinks until the first OnLinesLoadingComplete; OnLinesLoading
        /// sets it back to false for each reload.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Read once in Awake from the leaderboard service; TriggerDetail returns at once when it
        /// is false.
        /// </summary>
        private bool isDetailAvailable;

        #region Initialization

        /// <summary>
        /// Hides the table view and the detail and achievements pads up front; AnimateForward
        /// reactivates the table, while no method in this class reactivates those two pads.
        /// </summary>
        public void Awake()
        {
            // Start hidden
            tableView.gameObject.SetActive(false);

            // Check detail availability
            isDetailAvailable = GameServices.LeaderboardService.DetailAvailable;
            detailButton.gameObject.SetActive(false);
            achievementsButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Subscribes to the score widget's loading events, which drive the loading label, the page
        /// pads and the focus label; a missing widget is logged as an error first.
        /// </summary>
        public void Start()
        {
            if (scoreWidget == null)
            {
                Logger.LogError(this + ": missing score widget.");
            }

            // Hook UI events
            scoreWidget.OnLinesLoading += this.OnLinesLoading;
            scoreWidget.OnLinesLoadingComplete += this.OnLinesLoadingComplete;
        }

        #endregion

        #region Updates

        public override void Update()
        {
            base.Update();

            if (!isLoaded)
            {
                loadingBlinker.Update(loadingLabel);
            }
        }

        #endregion
        
        #region UI updates

        void OnLinesLoading()
        {
            loadingLabel.gameObject.SetActive(true);
            isLoaded = false;
        }

        /// <summary>
        /// Refreshes the page pads and the focus label from the widget's new state, then marks
        /// loading done so Update stops blinking the label.
        /// </summary>
        void OnLinesLoadingComplete()
        {
            ShowButtons();

            // Set focus text
            SetFocusText();

            isLoaded = true;

            // Reset loading
            loadingLabel.gameObject.SetActive(false);
        }

        #endregion

        #region Panel behavior

        public override void Show(Action onComplete)
        {
            // Start part one
            StartCoroutine(AnimateForward(onComplete));
        }

        public override void Hide(Action onComplete)
        {
            StartCoroutine(AnimateReverse(onComplete));
        }

        /// <summary>
        /// Each pad action is checked on its own, so several presses in one call all run, in the
        /// order submit, back, friends, achievements, focus.
        /// </summary>
        protected override void OnAction()
        {
            // Submit
            if (UIController.SubmitWasPressed())
            {
                TriggerDetail();
            }

            // Back
            if (UIController.BackWasPressed())
            {
                TriggerBack();
            }

            // Friends
            if (UIController.Action3WasPressed())
            {
                TriggerFriends();
            }

            // Achievements
            if (UIController.Action4WasPressed())
            {
                TriggerAchievements();
            }

            // Focus
            if (UIController.Action5WasPressed())
            {
                TriggerFocus();
            }
        }

        protected override void OnLeft()
        {
            TriggerPreviousPage();
        }

        protected override void OnRight()
        {
            TriggerNextPage();
        }

        protected override void OnTop()
        {
            scoreWidget.ShowPreviousResult();
        }

        protected override void OnBottom()
        {
            scoreWidget.ShowNextResult();
        }

        #endregion

        #region Animations

        /// <summary>
        /// Requests the overlay and waits 0.1 s, then slides the table in and shows the pads.
        /// Previous and next appear only when the widget has a page in that direction. onComplete
        /// runs as soon as the pads start, without waiting for their tweens.
        /// </summary>
        IEnumerator AnimateForward(Action onComplete)
        {
            RequestOverlay();

            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));

            // Main window
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);

            PlayButton(previousButton, scoreWidget.HasPrevious);
            PlayButton(nextButton, scoreWidget.HasNext);
            PlayButton(focusButton, true);
            PlayButton(friendsButton, true);
            PlayButton(backButton, true);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Reverses the table and hides every pad at once, waits 0.4 s, dismisses the overlay and
        /// waits another 0.4 s. Only then does it call onComplete, so callers are notified about
        /// 0.8 s after Hide.
        /// </summary>
        IEnumerator AnimateReverse(Action onComplete)
        {
            // Main window
            TweenAnimator.PlayReverse<TweenPosition>(tableView);

            PlayButton(previousButton, false);
            PlayButton(nextButton, false);
            PlayButton(focusButton, false);
            PlayButton(friendsButton, false);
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
        /// Activates the pad before showing it, so a pad that is currently inactive can still
        /// appear; the false branch only calls Hide and leaves the object active.
        /// </summary>
        void PlayButton(ButtonPadWidget button, bool forward)
        {
            if (forward)
            {
                button.gameObject.SetActive(true);
                button.Show();
            }
            else
            {
                button.Hide();
            }
        }

        #endregion

        #region Pop Over

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }

        #endregion

        #region Buttons actions

        public void TriggerBack()
        {
            backButton.Trigger();
            GoBack();
        }

        public void TriggerDetail()
        {
            // Can we ?
            if (!isDetailAvailable)
            {
                return;
            }
        }

        public void TriggerAchievements()
        {
        }

        /// <summary>
        /// Toggles the widget first so the label reads the new state: in friends-only mode it shows
        /// the Scores_Button_ShowAll text, otherwise Scores_Button_ShowFriends.
        /// </summary>
        public void TriggerFriends()
        {
            scoreWidget.ToggleFriendsOnly();

            friendsButton.Trigger();
            friendsLabel.text = scoreWidget.IsFriendsOnly() ? I18n.GetString("Scores_Button_ShowAll").ToUpper() : I18n.GetString("Scores_Button_ShowFriends").ToUpper();
        }

        /// <summary>
        /// Pages back and pulses the pad only when a previous page exists, but always replays the
        /// pads so they follow the widget's HasPrevious and HasNext after the move.
        /// </summary>
        public void TriggerPreviousPage()
        {
            if (scoreWidget.HasPrevious)
            {
                previousButton.Trigger();
                scoreWidget.ShowPreviousPage();
            }

            ShowButtons();
        }

        public void TriggerNextPage()
        {
            if (scoreWidget.HasNext)
            {
                nextButton.Trigger();
                scoreWidget.ShowNextPage();
            }

            ShowButtons();
        }

        public void TriggerFocus()
        {
            scoreWidget.SwapLoadMode();

            focusButton.Trigger();

            SetFocusText();
        }

        /// <summary>
        /// Uses the Scores_Button_FocusMe text when IsFocusOnFirst is true and
        /// Scores_Button_FocusFirst otherwise, upper-cased; this also runs after each load
        /// completes.
        /// </summary>
        public void SetFocusText()
        {
            // Set focus text
            focusLabel.text = scoreWidget.IsFocusOnFirst() ? I18n.GetString("Scores_Button_FocusMe").ToUpper() : I18n.GetString("Scores_Button_FocusFirst").ToUpper();
        }

        /// <summary>
        /// Shows each page pad when the widget has a page in its direction and hides it otherwise.
        /// </summary>
        public void ShowButtons()
        {
            PlayButton(previousButton, scoreWidget.HasPrevious);
            PlayButton(nextButton, scoreWidget.HasNext);
        }

        #endregion
    }
}
