/*
 * Requests a sign-in with a handler that removes itself on the first sign-in event. The handler is
 * subscribed before the request so an event raised during RequestSignIn still reaches it.
 */
namespace Fenrirex.Steredenn {
    public class UserProfileHelper {

        public static void SignIn(bool force) {
            GameServices.UserService.OnUserSignIn += OnUserSignIn;
            GameServices.UserService.RequestSignIn(force);
        }

        public static void OnUserSignIn() {
            GameServices.UserService.OnUserSignIn -= OnUserSignIn;
        }
    }
}
