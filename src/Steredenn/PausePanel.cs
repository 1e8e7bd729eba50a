/*
 * Runs the pause menu on top of the HierarchyPanel machinery, with resume, restart, settings and
 * menu buttons, a pause label, an upgrades HUD, a radial blur on the main camera and an overlay.
 * Show activates the root and slides in; the start hook fades the blur and label in, claims the
 * overlay and shows the upgrades after 0.2 s. Hide turns off navigation and selection, slides out,
 * fades the blur and overlay away, then deactivates the root. A button click slides the buttons
 * away and only then resumes play, opens settings or changes scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Fenrirex.Steredenn
{
    public class PausePanel : HierarchyPanel
    {   
        // Constants
        private const float PAUSE_MIN_BLUR = 0f;
        /// <summary>
        /// The blur rises from 0 to this amount over the transition time, 0.2 s.
        /// </summary>
        private const float PAUSE_MAX_BLUR = 0.08f;
        private const float PAUSE_BLUR_TRANSITION_DURATION = 0.2f;

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Dependencies
        */
        public OverlayPanel overlayPanel;
        public PopoverPanel settingsPanel;

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Panel members
        */
        public GameObject root;
        public UILabel pauseLabel;

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Widgets
        */
        [Header("Buttons")]
        public UIWidget resumeButton;
        public UIWidget restartButton;
        public UIWidget settingsButton;
        public UIWidget menuButton;
        [Header("Upgrades")]
        public UpgradesHUDWidget upgrades;

        public override void OnBindAndPrepare()
        {
            // Binding order sets the slide order: resume, restart, settings, menu.
            this.BindAction(this.resumeButton, this.Resume);
            this.BindAction(this.restartButton, this.Restart);
            this.BindSubView(this.settingsButton, this.settingsPanel);
            this.BindAction(this.menuButton, this.StartMenu);

            this.pauseLabel.gameObject.SetActive(false);
            this.upgrades.Hide();
        }

        public void OnEnable()
        {
            // Restart is greyed out in a daily run; Restart() checks the same condition again.
            this.restartButton.GetComponent<UIButton>().isEnabled = !this.IsInDailyRun();
        }

        public override void Show(Action onComplete)
        {
            // Stops a running slide-out so its callback cannot deactivate the root after this
            // show. It also stops any blur fade this component started, which is why ShowBlur may
            // find a part-way amount.
            StopAllCoroutines();
            this.root.SetActive(true);
            this.StartCoroutine(AnimateForward(onComplete));
        }


        public override void Hide(Action onComplete)
        {
            StopAllCoroutines();

            // make sure nothing from the panel can be sent to joystick handler
            this.DeactivateNavigation();

            // desactivate selection
            UICamera.selectedObject = null;

            // hide root panel at the end of the tween
            var cb = new Action(() => {
                // The caller's callback runs before the root is deactivated.
                if (onComplete != null)
                {
                    onComplete();
                }
                this.root.SetActive(false);
            });

            this.StartCoroutine(AnimateReverse(cb));
        }

        public void Resume()
        {
            // Resume only asks GameUI and the player to leave pause; it does not hide this panel
            // itself.
            if (GameUI.instance != null)
            {
                GameUI.instance.DismissPause();
            }

            PlayerScript player = GameObject.FindObjectOfType<PlayerScript>();
            if (player != null)
            {
                player.Unpause();
            }
        }

        public void Restart()
        {
            if (this.IsInDailyRun())
            {
                return;
            }

            this.LoadScene(SceneManager.GetActiveScene().name);
        }

        public void StartMenu()
        {
            MusicPlayer.Stop();
            ChallengeScript activeChallenge = GameObject.FindObjectOfType<ChallengeScript>();
            if (activeChallenge != null) {
                // The running challenge is recorded before leaving, so the menu can reopen its
                // view.
                ChallengeOverPanel.SetRestorableSubView(activeChallenge);
            }
            this.LoadScene("Menu");
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Animation Delegates
        */
        protected override IEnumerator OnAnimateForwardStarted()
        {
            this.ShowBlur();
            // If another panel holds OverlayLock, no overlay is shown for the pause.
            this.RequestOverlay();
            this.AnimateLabel(this.pauseLabel, true);
            // The upgrades appear once the blur has finished rising.
            yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(PAUSE_BLUR_TRANSITION_DURATION));
            this.AnimateUpgrades(true);
            yield return null;
        }
        /// <summary>
        /// A full hide removes the blur and overlay as well as the label and upgrades.
        /// </summary>
        protected override IEnumerator OnAnimateReverseStarted()
        {
            this.AnimateUpgrades(false);
            this.HideBlur();
            this.DismissOverlay();
            this.AnimateLabel(this.pauseLabel, false);
            yield return null;
        }
        /// <summary>
        /// A button click hides only the label and upgrades; the blur and overlay stay for what the
        /// handler opens next.
        /// </summary>
        protected override IEnumerator OnAnimateStarted()
        {
            this.AnimateUpgrades(false);
            this.AnimateLabel(this.pauseLabel, false);
            yield return null;
        }

        private void AnimateUpgrades(bool forward)
        {
            // Upgrades are neither shown nor hidden in the Challenge and Tutorial scenes.
            if (this.ShouldShowUpgrades())
            {
                if (forward)
                {
                    this.upgrades.Show();
                }
                else
                {
                    this.upgrades.Hide();
                }
            }
        }
        private void AnimateLabel(UILabel label, bool forward, bool reset = false)
        {
            if (label != null) {
                if (forward)
                {
                    label.gameObject.SetActive(true);
                    TweenAnimator.PlayForward<TweenAlpha>(label, reset);
                }
                else
                {
                    // The label is faded out but not deactivated.
                    TweenAnimator.PlayReverse<TweenAlpha>(label, reset);
                }
            }
        }

        /*
        ┣━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━Utils
        */
        private void ShowBlur() {
            // Expects a CC_RadialBlur component on the main camera.
            CC_RadialBlur blur = Camera.main.gameObject.GetComponent<CC_RadialBlur>();
            // A blur already at full amount is not restarted, so pausing twice does not make it
            // jump; one left part-way by a stopped fade ramps up again.
            if (blur.enabled && blur.amount >= PAUSE_MAX_BLUR)
            {
                return;
            }

            blur.amount = PAUSE_MIN_BLUR;
            blur.enabled = true;

            StartCoroutine(Interpolators.LinearRealtime(PAUSE_MIN_BLUR,
                PAUSE_MAX_BLUR,
                PAUSE_BLUR_TRANSITION_DURATION,
                (step) => {
                    blur.amount = step;
                },
                null));
        }

        private void HideBlur() {
            CC_RadialBlur blur = Camera.main.gameObject.GetComponent<CC_RadialBlur>();

            // Always starts from the full amount and turns the effect off when the fade ends.
            StartCoroutine(Interpolators.LinearRealtime(PAUSE_MAX_BLUR,
                PAUSE_MIN_BLUR,
                PAUSE_BLUR_TRANSITION_DURATION,
                (step) => {
                    blur.amount = step;
                },
                delegate {
                    blur.enabled = false;
                }));
        }

        private bool IsInDailyRun() {
            // Without a level generator, the run counts as not daily.
            if (LevelGenerator.Instance == null) {
                return false;
            }
            return LevelGenerator.Instance.isDailyRun;
        }

        private bool ShouldShowUpgrades() {
            return (SceneManager.GetActiveScene().name != "Challenge" && SceneManager.GetActiveScene().name != "Tutorial");
        }

        private void LoadScene(string scene) {
            MenuChangeSceneScript menuChangeScene = GameObject.FindObjectOfType<MenuChangeSceneScript>();
            // If the scene has no MenuChangeSceneScript, no scene change happens.
            if (menuChangeScene != null) {
                menuChangeScene.ChangeScene(scene);
            }
        }

        public override OverlayPanel GetOverlay() { return this.overlayPanel; }
    }
}
