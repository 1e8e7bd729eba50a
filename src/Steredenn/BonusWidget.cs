/*
 * Presents a bonus pick-up. Prepare writes the upper-cased weapon name and tints the holo sprite.
 * Show plays the label fade and holo scale tweens forward, and Hide snaps both back to their start
 * rather than reversing. Awake must run first, since it fetches those tweens from the label and
 * holo.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class BonusWidget: MonoBehaviour {

        public UILabel label;
        public UI2DSprite holo;
        public UISprite pickButton;

        private TweenAlpha labelTween;
        private TweenScale holoTween;

        public void Awake() {
            if(label != null) {
                labelTween = label.GetComponent<TweenAlpha>();
            }
            if(holo != null) {
                holoTween = holo.GetComponent<TweenScale>();
            }
        }

        public void Prepare(string weapon, Color color) {
            if(label != null) {
                label.text = weapon.ToUpper();
            }
            if(holo != null) {
                holo.color = color;
            }
        }

        public void Show() {
            labelTween.PlayForward();
            holoTween.PlayForward();
        }

        public void Hide() {
            labelTween.ResetToBeginning();
            holoTween.ResetToBeginning();
        }

        /// <summary>
        /// Only the holo's alpha changes; the label is untouched.
        /// </summary>
        public void SetAlpha(float a) {
            if(holo != null) {
                holo.alpha = a;
            }
        }
    }
}
