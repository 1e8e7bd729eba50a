/*
 * Shows a warning screen and then moves on to the Menu scene. Awake fades in from black. When that
 * fade ends, the countdown is set to 2.75 s of unscaled time and the panel fades in, with the
 * loading indicator shown .3 s later. When the countdown runs out, Update starts the exit once:
 * hide the indicator, wait 2 s, reverse the panel fade and fade to black, then load Menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn {
    public class WarningPanel : MonoBehaviour {

        private const float DISPLAY_DURATION = 2.75f;

        public TweenAlpha alpha;

        private float cooldown;
        private bool exiting;

        private void Awake() {
            // A large value so Update cannot begin the exit before the fade-in callback sets the
            // real duration.
            cooldown = 999f;
            ScreenFader.Fade(FadeMode.FadeIn, .8f, Color.black, true, () => {
                cooldown = DISPLAY_DURATION;
                StartCoroutine(OnAnimateStart());
            });
        }

        private void Update() {
            if(exiting) return;

            cooldown -= Time.unscaledDeltaTime;

            if(cooldown < 0) {
                exiting = true;
                StartCoroutine(OnAnimateEnd());
            }
        }


        #region Animation
        private System.Collections.IEnumerator OnAnimateStart() {
            alpha.enabled = true;
            alpha.PlayForward();

            // These coroutine waits use scaled time, unlike the unscaled countdown in Update.
            yield return new WaitForSeconds(.3f);
            SaveLoadWidget.Show(SaveLoadWidget.State.LOADING);

            yield return null;
        }

        private System.Collections.IEnumerator OnAnimateEnd() {
            SaveLoadWidget.Hide();

            yield return new WaitForSeconds(2);
            alpha.PlayReverse();

            ScreenFader.Fade(FadeMode.FadeOut, 1.5f, Color.black, false, () => {
                SceneManager.LoadScene("Menu");
            });

            yield return null;
        }
        #endregion
    }
}
