/*
 * Runs the tutorial text box. Show opens the container, plays the side-sprite scale tweens and the
 * panel and avatar fade tweens forward, and types a localized string in character by character
 * with sound. Hide plays them in reverse, erases the text word by word and turns the container off
 * after half a second. The submit button is shown and hidden on its own through ShowButton and
 * HideButton. currentAnim holds the text coroutine, so each new text or removal stops the previous
 * one, and currentButtonAnim holds a pending delayed button hide.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class TutorialTextPanel : MonoBehaviour {

        [Header("Data")]
        public UILabel label;

        [Header("Container")]
        public UIWidget container;

        [Header("Text")]
        public UI2DSprite leftSprite;
        public UI2DSprite rightSprite;
        public UISprite panelSprite;
        public UI2DSprite avatarSprite;

        public ButtonPadWidget submitButton;

        private TweenScale leftScale;
        private TweenScale rightScale;
        private TweenAlpha panelAlpha;
        private TweenAlpha avatarAlpha;

        private Coroutine currentAnim;
        private Coroutine currentButtonAnim;

        /// <summary>
        /// The button and the container both start off until Show.
        /// </summary>
        public void Awake() {
            leftScale = leftSprite.GetComponent<TweenScale>();
            rightScale = rightSprite.GetComponent<TweenScale>();
            panelAlpha = panelSprite.GetComponent<TweenAlpha>();
            avatarAlpha = avatarSprite.GetComponent<TweenAlpha>();
            submitButton.gameObject.SetActive(false);
            container.gameObject.SetActive(false);
        }

        public void Show(string stringKey) {
            // This also cancels a pending deactivation from Hide, so calling Show within that half
            // second keeps the container on.
            StopAllCoroutines();
            submitButton.ResetVisibility();
            submitButton.gameObject.SetActive(false);
            container.gameObject.SetActive(true);

            SoundsBank.PlayOneShot(SoundsList.UIPanelShow, transform);
            
            ShowText(stringKey);
        }

        public void Hide() {
            StopAllCoroutines();
            SoundsBank.PlayOneShot(SoundsList.UIPanelHide, transform);
            HideText();
            StartCoroutine(Timer.Start(.5f, () => {
                container.gameObject.SetActive(false);
            }));
        }


        #region Button
        public void ShowButton() {
            submitButton.gameObject.SetActive(true);
            StopButtonCoroutine();
            submitButton.Show();
        }

        public void HideButton() {
            StopButtonCoroutine();
            submitButton.Trigger();
            // The hide runs .025 s later in real time. The coroutine is kept so a following
            // ShowButton can cancel it before the button disappears.
            currentButtonAnim = StartCoroutine(Timer.StartRealtime(.025f, submitButton.Hide));
        }

        private void StopButtonCoroutine() {
            if(currentButtonAnim != null) {
                StopCoroutine(currentButtonAnim);
            }
        }
        #endregion

        #region Text
        private void ShowText(string stringKey) {
            leftScale.PlayForward();
            rightScale.PlayForward();
            panelAlpha.PlayForward();
            avatarAlpha.PlayForward();

            SetText(stringKey);
        }

        private void HideText() {
            leftScale.PlayReverse();
            rightScale.PlayReverse();
            panelAlpha.PlayReverse();
            avatarAlpha.PlayReverse();

            RemoveText();
        }

        /// <summary>
        /// Shows the button first, then the text.
        /// </summary>
        public void SetTextAndButton(string stringKey) {
            ShowButton();
            SetText(stringKey);
        }

        /// <summary>
        /// Stops any running typing or erasing so only one animation writes to the label, then
        /// clears it; a null or empty key leaves the label blank.
        /// </summary>
        public void SetText(string stringKey) {
            if(currentAnim != null) {
                StopCoroutine(currentAnim);
                currentAnim = null;
            }
            label.text = string.Empty;

            if(string.IsNullOrEmpty(stringKey)) {
                return;
            }

            string text = TransformKeyToText(stringKey);
            // An optional UILocalizedText on the label receives the full text before it starts
            // appearing.
            UpdateFont(text);
            currentAnim = TextAnimator.ShowTextCharByCharWithSoundAndColor(this, label, text, TextAnimator.CalculateIntervalForTime(text, .2f), SoundsList.UIIntroStartText);
        }

        public void RemoveTextAndButton() {
            HideButton();
            RemoveText();
        }

        public void RemoveText() {
            if(currentAnim != null) {
                StopCoroutine(currentAnim);
                currentAnim = null;
            }
            // Timing is computed from the text currently in the label, since that is what gets
            // erased.
            currentAnim = TextAnimator.HideTextWordByWord(this, label, TextAnimator.CalculateIntervalForTime(label.text, .05f));
        }

        /// <summary>
        /// A missing translation gives an empty string. Literal backslash-n pairs in the
        /// translation become real line breaks, and everything is upper-cased.
        /// </summary>
        private string TransformKeyToText(string key) {
            string text = I18n.GetString(key);
            return string.IsNullOrEmpty(text) ? string.Empty : text.Replace("\\n", "\n").ToUpper();
        }
        #endregion

        #region Utils
        private void UpdateFont(string text) {
            UILocalizedText plusText = label.GetComponent<UILocalizedText>();
            if(plusText != null) {
                plusText.UpdateFont(text);
            }
        }
        #endregion
    }
}
