/*
 * Lets the player choose an integer seed in a popover and start a game with it. The seed starts at
 * 0 and changes by ±1 on left and right and by ±100 on up and down. Held bumpers and triggers add
 * throttled repeated steps of ±10 and ±100. Reset returns the seed to 0 and random draws a new
 * one, and every change goes through UpdateSeed, which rewrites the label. Starting hides the
 * panel first and loads the game scene only from the hide animation's completion callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    public class SuperplayPanel : PopoverPanel
	{
        /// <summary>
        /// Minimum number of seconds between repeated bumper or trigger steps in OnAction.
        /// </summary>
        private const float INTERVAL_MIN = 0.1f;
        /// <summary>
        /// Bounds for RandomSeed; Random.Next excludes the upper one, so random seeds range from
        /// -10000 to 9999.
        /// </summary>
        private const int MIN_VALUE = -10000;
        private const int MAX_VALUE = 10000;

        // Source
        public IntroScript introScript;
        public OverlayPanel overlayPanel;

		[Header("Views")]
		public UIWidget tableView;
		
        // Value
        [Header("Superplay")]
        public UILabel seedLabel;
        public UILabel explanationLabel;

        // Buttons
        [Header("Buttons")]
        public ButtonPadWidget previousButton;
        public ButtonPadWidget nextButton;
        public ButtonPadWidget resetButton;
        public ButtonPadWidget randomButton;
		public ButtonPadWidget startButton;
		public ButtonPadWidget backButton;

        // Seed
        private int currentSeed;

        // Update restriction
        private float cooldown = 0;

        System.Random random = new System.Random();

        #region Initialization

        /// <summary>
        /// Sets the seed to 0 and fills the explanation text, turning literal "\n" sequences in the
        /// localized string into real line breaks before upper-casing.
        /// </summary>
        public void Awake()
		{
            ResetSeed();
            explanationLabel.text = I18n.GetString("Superplay_Panel_Explanation").Replace("\\n", "\n").ToUpper();
		}
		
		#endregion

		#region Panel behavior

		public override void Show(System.Action onComplete)
		{
            // Start part one
            StartCoroutine(AnimateForward(onComplete));
		}
		
		public override void Hide(System.Action onComplete)
		{
            // Start part one
            StartCoroutine(AnimateReverse(onComplete));
        }

        /// <summary>
        /// Deactivates the panel's object so it takes no further input, stores the chosen seed in
        /// the level parameters and loads the "Game" scene; TriggerStart runs it as Hide's
        /// callback.
        /// </summary>
        public void StartGame()
        {
            // Disable controls
            this.gameObject.SetActive(false);

            LevelGeneratorParameters.SetGameParameters(currentSeed, 1, false, false, WeaponEnum.SMG, WeaponEnum.None, true, false, null);
            SceneManager.LoadScene("Game");
        }

        /// <summary>
        /// Buttons are tested one by one, in order. Held bumpers and triggers repeat through
        /// cooldown, which adds up frame time and fires at most once per 0.1 s. For example,
        /// holding the right trigger adds 100 per firing, about 1000 per second. Held buttons
        /// stack, so the right bumper and right trigger together add 110 per firing.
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
            if (UIController.Action3WasPressed())
            {
                TriggerReset();
            }
            if (UIController.Action4WasPressed())
            {
                TriggerRandom();
            }
            // Speed up when going long with buttons
            if (cooldown >= INTERVAL_MIN)
            {
                cooldown = 0;

                if (UIController.Device().LeftBumper.IsPressed)
                {
                    TriggerDecrease(10);
                }
                if (UIController.Device().RightBumper.IsPressed)
                {
                    TriggerIncrease(10);
                }
                if (UIController.Device().LeftTrigger.IsPressed)
                {
                    TriggerDecrease(100);
                }
                if (UIController.Device().RightTrigger.IsPressed)
                {
                    TriggerIncrease(100);
                }
            }
            cooldown += Time.deltaTime;
        }

        protected override void OnLeft()
        {
            TriggerDecrease();
        }

        protected override void OnBottom()
        {
            TriggerDecrease(100);
        }

        protected override void OnRight()
        {
            TriggerIncrease();
        }

        protected override void OnTop()
        {
            TriggerIncrease(100);
        }

        #endregion

        #region Values changes

        /// <summary>
        /// Forces the step negative with Abs, so TriggerDecrease(10) and TriggerDecrease(-10) both
        /// subtract 10; TriggerIncrease mirrors this with a positive step.
        /// </summary>
        private void TriggerDecrease(int increment = 1)
        {
            ChangeSeed(-System.Math.Abs(increment));
            previousButton.Trigger();
        }

        private void TriggerIncrease(int increment = 1)
        {
            ChangeSeed(System.Math.Abs(increment));
            nextButton.Trigger();
        }


        public void TriggerReset()
        {
            ResetSeed();
            resetButton.Trigger();
        }

        public void TriggerRandom()
        {
            RandomSeed();
            randomButton.Trigger();
        }

        /// <summary>
        /// Pulses the start pad, then hides with StartGame as the completion, so the scene loads
        /// about 0.8 s later, after the reverse animation and the overlay dismissal.
        /// </summary>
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

        private void ResetSeed()
        {
            currentSeed = 0;
            UpdateSeed();
        }

        private void RandomSeed()
        {
            currentSeed = random.Next(MIN_VALUE, MAX_VALUE);
            UpdateSeed();
        }

        private void ChangeSeed(int increment)
        {
            currentSeed += increment;
            UpdateSeed();
        }

        /// <summary>
        /// Prefixes "+" for zero and positive seeds, so 0 shows "+0", 42 shows "+42" and -7 shows
        /// "-7".
        /// </summary>
        private void UpdateSeed()
        {
            seedLabel.text = (currentSeed >= 0 ? "+" : string.Empty) + currentSeed;
        }

        #endregion

        #region Animations

        /// <summary>
        /// Requests the overlay, waits 0.1 s, slides the table in and shows the active pads;
        /// onComplete runs without waiting for the tweens.
        /// </summary>
        IEnumerator AnimateForward(System.Action onComplete)
        {
            RequestOverlay();

            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));

            // Main window
            TweenAnimator.ActivateAndPlayForward<TweenPosition>(tableView);

            PlayButton(startButton, true);
            PlayButton(backButton, true);

            PlayButton(previousButton, true);
            PlayButton(nextButton, true);
            PlayButton(resetButton, true);
            PlayButton(randomButton, true);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Hides everything, waits 0.4 s, dismisses the overlay and waits another 0.4 s before
        /// calling onComplete.
        /// </summary>
        IEnumerator AnimateReverse(System.Action onComplete)
        {
            // Main window
            TweenAnimator.PlayReverse<TweenPosition>(tableView);

            PlayButton(startButton, false);
            PlayButton(backButton, false);

            PlayButton(previousButton, false);
            PlayButton(nextButton, false);
            PlayButton(resetButton, false);
            PlayButton(randomButton, false);

            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

            DismissOverlay();

            yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.4f));

            if (onComplete != null)
            {
                onComplete();
            }
        }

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

        #region Pop Over

        public override OverlayPanel GetOverlay()
        {
            return overlayPanel;
        }

        #endregion
    }
}
