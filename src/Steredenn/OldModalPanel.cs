/*
 * Shows one modal dialog per scene through static Show and Hide, which reach the instance stored
 * in Awake. Show pauses the player, stores the message, solver and callbacks, sets the text and
 * buttons for that message, then opens the panel with all NGUI input blocked through
 * InControlNGUI. While the modal is open, Update polls the solver each frame and reads Action1 and
 * Action2 on InControl's active device to raise the submit and back callbacks. Hide unpauses the
 * player and runs a timed close sequence; input is unblocked only at its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using InControl;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace Fenrirex.Steredenn {
	public class OldModalPanel : MonoBehaviour {
        public static bool IsUsed { get; private set; }

		public GameObject rootPanel;
		public UILabel title;
		public UILabel description;
		public ButtonPadWidget okButton, backButton;
		public UILabel okButtonLabel;
        public UILabel backButtonLabel;
		public UIWidget container;

		public TweenAlpha alphaTween;

		private Action onSubmit, onBack;
		private Func<bool> solverFunction;
		private Action callback;
		private ModalMessages message;

		private static OldModalPanel instance;

		/// <summary>
		/// The most recently awoken instance is the one the static methods use.
		/// </summary>
		private void Awake() {
			instance = this;
			rootPanel.SetActive(false);
            OldModalPanel.IsUsed = false;
		}

		public void Update() {
            // Nothing is polled while the modal is not in use, so the callbacks of a hidden modal
            // never run again.
            if (!OldModalPanel.IsUsed) {
                return;
            }

            // solver is polled every frame. When it returns true the modal hides and callback
            // runs.
            if (this.solverFunction != null && this.solverFunction()) {
                Hide();
                // The button checks below still run in the same frame the solver closes the modal.
                EventEx.Raise(this.callback);
            }

            // WasPressed holds only in the frame the button goes down, so one press raises one
            // callback.
            if (InputManager.ActiveDevice.Action1.WasPressed)
            {
               EventEx.Raise(this.onSubmit);
            }
            if (InputManager.ActiveDevice.Action2.WasPressed)
            {
               EventEx.Raise(this.onBack);
            }
        }

        public static void Show(ModalMessages message, Func<bool> solver, Action callback, Action okCallback = null, Action backCallback = null) {
            // Without an instance nothing changes: IsUsed stays false and the player is not
            // paused.
            if (instance == null) {
                Logger.LogError("Missing Modal panel, cannot display it.", "red");
                return;
            }

            OldModalPanel.IsUsed = true;

            PlayerScript player = GameObject.FindObjectOfType<PlayerScript>();
            if (player != null) {
                player.Pause();
            }

			// The callbacks are stored before SetLayoutForMessage runs, because the layout reads
			// them and may fill in defaults.
			instance.message = message;
			instance.callback = callback;
			instance.solverFunction = solver;
            instance.onSubmit = okCallback;
            instance.onBack = backCallback;

            instance.SetLayoutForMessage();
			instance.ShowPanel();
		}

		public static void Hide() {
            if (instance == null) {
                Logger.LogError("Missing Modal panel, cannot hide it.", "red");
                return;
            }

            OldModalPanel.IsUsed = false;

            PlayerScript player = GameObject.FindObjectOfType<PlayerScript>();
            if (player != null) {
                player.Unpause();
            }

			instance.HidePanel();
		}

        public void ShowPanel() {
            // Stops any hide in progress, so it cannot turn the panel off and unblock input after
            // it is shown again.
            StopAllCoroutines();
            InControlNGUI.BlockAllInputs = true;
            StartCoroutine(OnAnimateStart());
        }

        public void HidePanel() {
            StartCoroutine(OnAnimateEnd());
        }

		public IEnumerator OnAnimateStart() {
			this.rootPanel.SetActive(true);
			this.okButton.Show();
			this.backButton.Show();
			TweenAnimator.PlayForward<TweenDeltaPosition.Tween>(this.container);
			this.alphaTween.PlayForward();
			yield return null;
		}

		public IEnumerator OnAnimateEnd() {
			this.okButton.Hide();
			this.backButton.Hide();
			// The close sequence waits 0.2 s for the buttons, then the container tween's duration,
			// then the alpha tween's. For example, 0.3 s and 0.25 s make about 0.75 s before the
			// root turns off.
			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.2f));
			TweenAnimator.PlayReverse<TweenDeltaPosition.Tween>(this.container);
			float duration = this.container.GetComponent<TweenDeltaPosition.Tween>().duration;
			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(duration));
			this.alphaTween.PlayReverse();
			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(this.alphaTween.duration));
			this.rootPanel.SetActive(false);
            // Input stays blocked until the panel is fully gone.
            InControlNGUI.BlockAllInputs = false;
			yield return null;
		}

        private void SetLayoutForMessage() {
            // Any other message value leaves the text as it was and only sets button visibility.
            switch (this.message) {
                case ModalMessages.InvalidProfile:
                    this.SetInvalidProfile();
                    break;

                case ModalMessages.MissingController:
                    this.SetMissingController();
                    break;
            }

            // Runs after the layout methods, so each button shows exactly when its final callback
            // exists.
            this.okButton.gameObject.SetActive(this.onSubmit != null);
            this.backButton.gameObject.SetActive(this.onBack != null);
        }

        private void SetMissingController() {
            this.SetLayout(I18n.GetString("Modal_Controller_Title"),
                I18n.GetString("Modal_Controller_Content"),
                I18n.GetString("Modal_Controller_Ok"),
                I18n.GetString("Modal_Button_Exit"));

            this.okButton.gameObject.SetActive(true);
            // The caller's submit callback is always replaced here, unlike onBack. Submit waits
            // for the next input to be assigned to player 1.
            this.onSubmit = () => {
                PlayerManagerScript.AssignNextInputToPlayer(1, false, true, (InputDevice device) => {
                    // If the device used Action2 in that frame, the modal stays open. Otherwise it
                    // closes, and the Menu scene reloads only when it is the active scene.
                    if (!InputManager.ActiveDevice.Action2.WasPressed) {
                        Hide();
                        if (SceneManager.GetActiveScene().name == "Menu") {
                            SceneManager.LoadScene("Menu");
                        }
                    }
                });
            };

            if (this.onBack == null) {
                this.onBack = () => {
                    UnityEngine.Time.timeScale = 1f;
                    // Time is restored first; the Menu load follows 0.25 real seconds later
                    // through Loom.
                    Loom.RunCoroutine(Timer.StartRealtime(0.25f, () => {
                        SceneManager.LoadScene("Menu");
                    }));
                };
                this.backButton.gameObject.SetActive(true);
            }
        }

        private void SetInvalidProfile() {
            this.SetLayout(I18n.GetString("Modal_Profile_Title"), 
                String.Format(I18n.GetString("Modal_Profile_Content"), 
                GameServices.UserService.User != null ? GameServices.UserService.User.userName : I18n.GetString("Main_Profile_Nickname")), 
                I18n.GetString("Modal_Profile_Ok"), 
                I18n.GetString("Modal_Button_Exit"));

            // Defaults are used only when the caller passed no callback.
            if (this.onSubmit == null) {
                this.onSubmit = () => GameServices.UserService.RequestSignIn(true);
                this.okButton.gameObject.SetActive(true);
            }

            if (this.onBack == null) {
                this.onBack = () => {
                    UnityEngine.Time.timeScale = 1f;
                    SceneManager.LoadScene("Menu");
                };
                this.backButton.gameObject.SetActive(true);
            }
        }

        private void SetLayout(string titleText, string descriptionText, string okButtonText, string backButtonText) {
            // Turns the two-character sequence backslash-n from localized strings into real line
            // breaks, then every label is upper-cased.
            descriptionText = descriptionText.Replace("\\n", "\n");

            this.title.text = titleText.ToUpper();
            this.description.text = descriptionText.ToUpper();
            this.okButtonLabel.text = okButtonText.ToUpper();
            this.backButtonLabel.text = backButtonText.ToUpper();
        }
	}
}
