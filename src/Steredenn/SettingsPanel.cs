/*
 * Runs the settings popover, which hosts three pages (base settings, input mappings and graphics)
 * in one animated window with a shared set of pads. Directional input and actions go first to
 * whichever page is current. The panel itself only handles opening mappings or graphics from the
 * base page, and the back action, which returns to the base page or leaves the panel. The Display
 * methods swap which control group is active, and every animation helper skips pads that are
 * inactive. While the panel is open in a game scene it blocks the player's pause, and hiding saves
 * the game before animating out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

//
// Settings and buttons UI
//

namespace Fenrirex.Steredenn
{
    public class SettingsPanel : PopoverPanel
    {
        // Source
        public OverlayPanel overlayPanel;

        [Header("Views")]
        public UIWidget tableView;

        // Panel buttons
        [Header("Panel buttons")]
        public ButtonPadWidget mappingsButton;

        public ButtonPadWidget graphicsButton;

        public ButtonPadWidget backButton;

        // Panel titl
        [Header("Panel labels")]
        public UILabel titleLabel;

        // Controls
        [Header("Controls")]
        public GameObject sliderControls;

        public GameObject toggleControls;

        public GameObject chooserControls;

        // Variable buttons
        [Header("Control buttons")]
        public ButtonPadWidget toggleButton;

        public ButtonPadWidget increaseButton;

        public ButtonPadWidget decreaseButton;

        public ButtonPadWidget previousButton;

        public ButtonPadWidget nextButton;

        public ButtonPadWidget okButton;

        // Pages
        [Header("Pages")]
        public UIPage settingsPage;

        public MappingSettingsPage mappingsPage;

        public UIPage graphicsPage;

        /// <summary>
        /// Set to the base page in Start and changed only through SetPage; OnAction and the
        /// directional handlers forward to it, so it must be set before any input arrives.
        /// </summary>
        private UIPage currentPage = null;

        #region Initialization

        /// <summary>
        /// Hides the graphics pad outside the "Menu" scene; because PlayButton skips inactive pads,
        /// the show and hide animations then leave it hidden.
        /// </summary>
        public void Start()
        {
            // Graphics visible only at main menu
            currentPage = settingsPage;
            graphicsButton.gameObject.SetActive(IsInMainMenu());
        }

        #endregion

        #region Panel behavior

        /// <summary>
        /// When a GameUI instance exists, blocks the in-game pause while the panel is open; only
        /// Hide's completion callback lifts the block.
        /// </summary>
        public override void Show(Action onComplete)
        {
            // Limit nav in game
            if (GameUI.instance != null)
            {
                GameUI.instance.BlockPlayerPause = true;
            }

            // Start part one
            StartCoroutine(AnimateForward(onComplete));
        }

        /// <summary>
        /// Saves before the reverse animation starts. After the animation completes, about 0.8 s
        /// later, it clears the pause block and raises the caller's callback.
        /// </summary>
        public override void Hide(Action onComplete)
        {
            // Save game
            GameSaveHandler.SaveGame();

            // Loop animation
            StartCoroutine(AnimateReverse(() =>
            {
                // Limit nav in game
                if (GameUI.instance != null)
                {
                    GameUI.instance.BlockPlayerPause = false;
                }

                onComplete.Raise();
            }));
        }

        /// <summary>
        /// Requests the overlay, waits 0.1 s, then slides the table in and shows every pad that
        /// PlayButton finds active; onComplete runs without waiting for the tweens.
        /// </summary>
        IEnumerator AnimateForward(Action onComplete)
        {
            RequestOverlay();

            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));

            // Main window
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);

            PlayButton(toggleButton, true);
            PlayButton(increaseButton, true);
            PlayButton(decreaseButton, true);
            PlayButton(previousButton, true);
            PlayButton(nextButton, true);
            PlayButton(okButton, true);

            PlayButton(mappingsButton, true);
            PlayButton(graphicsButton, true);
            PlayButton(backButton, true);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Reverses the table and hides the pads, waits 0.4 s, dismisses the overlay and waits
        /// another 0.4 s before calling onComplete.
        /// </summary>
        IEnumerator AnimateReverse(Action onComplete)
        {
            // Main window
            TweenAnimator.PlayReverse<TweenPosition>(tableView);

            PlayButton(toggleButton, false);
            PlayButton(increaseButton, false);
            PlayButton(decreaseButton, false);
            PlayButton(previousButton, false);
            PlayButton(nextButton, false);
            PlayButton(okButton, false);

            PlayButton(mappingsButton, false);
            PlayButton(graphicsButton, false);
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
        /// Tests activeInHierarchy, so a pad is also skipped when any parent is inactive; unlike
        /// the other popovers' helpers, this one never activates a pad.
        /// </summary>
        void PlayButton(ButtonPadWidget button, bool forward)
        {
            // Don't play inactive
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

        #endregion

        #region Controls

        public void DisplaySliderControls()
        {
            HideControls();
            sliderControls.SetActive(true);
        }

        public void DisplayToggleControls()
        {
            HideControls();
            toggleControls.SetActive(true);
        }

        /// <summary>
        /// Activates the OK pad before animating it because PlayButton ignores inactive pads;
        /// without showSubmit the pad stays off.
        /// </summary>
        public void DisplayChooserControls(bool showSubmit = false)
        {
            HideControls();
            chooserControls.SetActive(true);

            if (showSubmit)
            {
                okButton.gameObject.SetActive(true);
                PlayButton(okButton, true);
            }
            else
            {
                okButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns off all three control groups and the OK pad, so at most one group is active after
        /// any Display method.
        /// </summary>
        void HideControls()
        {
            sliderControls.SetActive(false);
            toggleControls.SetActive(false);
            chooserControls.SetActive(false);
            okButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The current page handles its own actions first, then the panel checks mappings, graphics
        /// and back; a back press therefore reaches the page before TriggerBack runs.
        /// </summary>
        protected override void OnAction()
        {
            // Specific actions in page
            currentPage.OnAction();

            // Mappings
            if (UIController.Action3WasPressed())
            {
                TriggerMappings();
            }

            // Graphics
            if (UIController.Action4WasPressed())
            {
                TriggerGraphics();
            }

            // Back
            if (UIController.BackWasPressed())
            {
                TriggerBack();
            }
        }

        protected override void OnTop()
        {
            currentPage.OnTop();
        }

        protected override void OnBottom()
        {
            currentPage.OnBottom();
        }

        protected override void OnLeft()
        {
            currentPage.OnLeft();
        }

        protected override void OnRight()
        {
            currentPage.OnRight();
        }

        #endregion

        #region Pop Over

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }

        #endregion

        #region Buttons actions

        public void TriggerDecrease()
        {
            decreaseButton.Trigger();
        }

        public void TriggerIncrease()
        {
            increaseButton.Trigger();
        }

        public void TriggerToggle()
        {
            toggleButton.Trigger();
        }

        public void TriggerPrevious()
        {
            previousButton.Trigger();
        }

        public void TriggerNext()
        {
            nextButton.Trigger();
        }

        public void TriggerOk()
        {
            okButton.Trigger();
        }

        /// <summary>
        /// Ignored unless the base page is current, so the mappings action does nothing from inside
        /// mappings or graphics.
        /// </summary>
        void TriggerMappings()
        {
            // Only from base settings
            if (currentPage != settingsPage)
            {
                return;
            }

            mappingsButton.Trigger();
            SetPage(mappingsPage);
        }

        /// <summary>
        /// Requires both the base page and the "Menu" scene, which matches Start hiding the
        /// graphics pad elsewhere.
        /// </summary>
        void TriggerGraphics()
        {
            // Only from base settings
            if (currentPage != settingsPage)
            {
                return;
            }

            // Only from main menu
            if (!IsInMainMenu())
            {
                return;
            }

            graphicsButton.Trigger();
            SetPage(graphicsPage);
        }

        /// <summary>
        /// While the mappings page is recording, back is ignored entirely and the pad is not
        /// pulsed. From a sub-page it returns to the base page with the page pads shown again; from
        /// the base page it calls GoBack to leave the panel.
        /// </summary>
        void TriggerBack()
        {
            // Ignore on recording
            if (currentPage == mappingsPage && mappingsPage.IsCurrentlyRecording())
            {
                return;
            }

            backButton.Trigger();

            // Return to settings page ?
            if (currentPage != settingsPage)
            {
                SetPage(settingsPage, true);
            }
            else
            {
                // Back
                GoBack();
            }
        }

        /// <summary>
        /// Deactivates every page, activates the new one and updates the title, then after 0.1 s
        /// shows or hides the mappings and graphics pads. showButtons defaults to false, so
        /// entering a sub-page hides them, and only the return to the base page passes true.
        /// </summary>
        void SetPage(UIPage page, bool showButtons = false)
        {
            HidePages();

            currentPage = page;
            currentPage.gameObject.SetActive(true);

            ChangeTitle();

            // Show buttons
            StartCoroutine(Timer.Start(0.1f, delegate
            {
                PlayButton(mappingsButton, showButtons);
                PlayButton(graphicsButton, showButtons);
            }));
        }

        void HidePages()
        {
            settingsPage.gameObject.SetActive(false);
            mappingsPage.gameObject.SetActive(false);
            graphicsPage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Leaves the title unchanged when the page is none of the three known pages.
        /// </summary>
        void ChangeTitle()
        {
            if (currentPage == settingsPage)
            {
                titleLabel.text = I18n.GetString("Settings_Panel_Title").ToUpper();
            }
            else if (currentPage == mappingsPage)
            {
                titleLabel.text = I18n.GetString("Settings_Mappings_Title").ToUpper();
            }
            else if (currentPage == graphicsPage)
            {
                titleLabel.text = I18n.GetString("Settings_Graphics_Title").ToUpper();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Compares the active scene's name with "Menu"; Start uses it to hide the graphics pad and
        /// TriggerGraphics uses it to refuse the graphics page.
        /// </summary>
        public bool IsInMainMenu()
        {
            return SceneManager.GetActiveScene().name == "Menu";
        }

        /// <summary>
        /// Chooses sprite names for two gamepad buttons: Pad_X and Pad_Y by default, or Dual_Square
        /// and Dual_Triangle when the current device reports a PlayStation pad. The default names
        /// also apply when no device is found. With gamepadInverseXY set the two names swap, so on
        /// a non-PlayStation pad swap shows Pad_Y and pick shows Pad_X. A null sprite is skipped.
        /// </summary>
        public static void ChangeGamepadControls(UISprite swap = null, UISprite pick = null)
        {
            InControl.InputDevice device = UIController.Device();
            string swapSpriteName = "Pad_X";
            string pickSpriteName = "Pad_Y";

            // Override names for PS
            if (device != null && device.IsPlaystation())
            {
                swapSpriteName = "Dual_Square";
                pickSpriteName = "Dual_Triangle";
            }

            bool inverseXY = GameSaveHandler.Settings.gamepadInverseXY;

            // Change sprite
            if (swap != null)
            {
                swap.spriteName = inverseXY ? pickSpriteName : swapSpriteName;
            }
            if (pick != null)
            {
                pick.spriteName = inverseXY ? swapSpriteName : pickSpriteName;
            }
        }

        #endregion
    }
}
