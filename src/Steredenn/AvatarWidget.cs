/*
 * Shows the signed-in user's nickname and picture from GameServices.UserService and keeps them
 * current. Start stores the texture already on the widget as the fallback avatar. It subscribes to
 * the sign-in, sign-out and info-changed events, each of which reruns SetProfile. It hides the
 * widget when the user should not be displayed or is missing or anonymous. OnDestroy removes the
 * same three handlers, and Hide fades out through an optional TweenAlpha before deactivating.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class AvatarWidget: MonoBehaviour {

        public UILabel nickname;
        public UITexture texture;
        public UILabel warning;

        [Header("Optionals")] public UILabel bestScore;

        private Texture defaultAvatar;

        /// <summary>
        /// The handlers are held by the service, so they still fire while this object is inactive
        /// and SetProfile can turn it back on.
        /// </summary>
        public void Start() {
            defaultAvatar = texture.mainTexture;

            GameServices.UserService.OnUserSignIn += OnUserSignIn;
            GameServices.UserService.OnUserSignOut += OnUserSignOut;
            GameServices.UserService.OnUserInfoChanged += OnUserInfoChanged;

            if(!GameServices.UserService.DisplayUser) {
                gameObject.SetActive(false);
            }
            else if(GameServices.UserService.User != null && !(GameServices.UserService.User is AnonymousProfile)) {
                SetProfile();
            }
            else {
                gameObject.SetActive(false);
            }
        }

        public void OnDestroy() {
            GameServices.UserService.OnUserSignIn -= OnUserSignIn;
            GameServices.UserService.OnUserSignOut -= OnUserSignOut;
            GameServices.UserService.OnUserInfoChanged -= OnUserInfoChanged;
        }

        public void Hide() {
            // Unity can't start a coroutine on an inactive object, and there is nothing to hide
            // anyway.
            if(!gameObject.activeInHierarchy) return;

            var tween = gameObject.GetComponent<TweenAlpha>();
            if(tween != null) {
                tween.PlayReverse();
                // Deactivation waits for the reversed fade to run its full duration.
                StartCoroutine(Timer.Start(tween.duration, () => {
                    gameObject.SetActive(false);
                }));
            }
            else {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unlike Start, this shows the widget for an anonymous or missing user too, with the
        /// localized placeholder nickname, default avatar and warning, so a sign-out leaves it
        /// visible.
        /// </summary>
        private void SetProfile() {
            if(GameServices.UserService.DisplayUser) {
                gameObject.SetActive(GameServices.UserService.DisplayUser);

                if(GameServices.UserService.User != null && !(GameServices.UserService.User is AnonymousProfile)) {
                    nickname.text = GameServices.UserService.User.userName;
                    // A user without an image falls back to the texture captured in Start.
                    texture.mainTexture = GameServices.UserService.User.image != null ? GameServices.UserService.User.image : defaultAvatar;
                    ShowWarning(false);
                }
                else {
                    nickname.text = I18n.GetString("Main_Profile_Nickname").ToUpper();
                    texture.mainTexture = defaultAvatar;
                    ShowWarning(true);
                }
            }
        }

        /// <summary>
        /// The warning label is optional and is skipped when unassigned.
        /// </summary>
        private void ShowWarning(bool yes) {
            if(warning != null) {
                warning.gameObject.SetActive(yes);
            }
        }

        /// <summary>
        /// Writes the entry's points only when the optional best-score label is assigned.
        /// </summary>
        private void SetBestScore(LeaderboardEntry line) {
            if(bestScore != null) {
                bestScore.text = line.points.ToString();
            }
        }

        private void OnUserSignOut() {
            SetProfile();
        }

        private void OnUserSignIn() {
            SetProfile();
        }

        private void OnUserInfoChanged() {
            SetProfile();
        }
    }

}
