/*
 * Draws a full-screen texture tinted by a color whose alpha ramps between 0 and 1 over a duration,
 * then raises FadeComplete and can remove itself. Start sets the starting alpha and direction from
 * the mode and builds a shared 1x1 white texture when needed. Update advances alpha by scaled or
 * unscaled time, and OnGUI repaints the overlay every GUI pass. The static Fade overloads spawn a
 * new object and set its fields before its Start runs, so Start sees the requested settings.
 */
using UnityEngine;
using System;

namespace Fenrirex
{
    /// <summary>
    /// Create a temporary GameObject to perform full screen fade. Attach this to any object to make it fade.
    /// </summary>
    public class ScreenFader : MonoBehaviour
    {
        /// <summary>
        /// Texture that will overlay the screen. This can be a black image or a loading graphic
        /// </summary>
        private static Texture2D blankTexture;

        public FadeMode mode;

        public Texture2D customTexture;

        public bool destroyWhenComplete;

        public bool realtime;

        /// <summary>
        /// Set only by Fade. On completion it decides whether the whole object or just this
        /// component is destroyed.
        /// </summary>
        bool createdGameObject;
        float alpha;
        float alphaTarget;
        /// <summary>
        /// Direction of the alpha change: -1 for a fade in, +1 for a fade out.
        /// </summary>
        float sign;
        float previousRealtime;
        bool ended;

        public event Action FadeComplete;

        public float duration = 1f;

        public Color color = Color.black;

        void Start()
        {
            ended = false;
            // Only built when neither the shared nor a custom texture exists. With customTexture
            // set, OnGUI never needs the blank one.
            if (blankTexture == null && customTexture == null)
            {
                blankTexture = new Texture2D(1, 1);

                for (int i = 0; i < blankTexture.width; i++)
                {
                    for (int j = 0; j < blankTexture.height; j++)
                    {
                        blankTexture.SetPixel(i, j, Color.white);
                    }
                }

                blankTexture.Apply();
            }


            // FadeIn starts fully covered and clears; FadeOut starts clear and covers the screen.
            switch (mode)
            {
                case FadeMode.FadeIn:
                    alpha = 1f;
                    alphaTarget = 0f;
                    sign = -1f;
                    break;
                case FadeMode.FadeOut:
                    alpha = 0f;
                    alphaTarget = 1f;
                    sign = 1f;
                    break;
            }

            previousRealtime = Time.realtimeSinceStartup;
        }

        void Update()
        {
            var timeDelta = Time.deltaTime;
            // Wall-clock difference since the last frame, so the fade still progresses when
            // Time.timeScale is 0.
            if (realtime) timeDelta = Time.realtimeSinceStartup - previousRealtime;

            if (alpha >= 0f && alpha <= 1f)
            {
                // With duration 2 and a 0.5 s frame, alpha moves by 0.25. The clamp lands it
                // exactly on 0 or 1, so the equality test below can succeed.
                alpha += sign * (timeDelta / duration);
                alpha = Mathf.Clamp(alpha, 0f, 1f);
            }

            // The ended flag makes the event and destruction happen once, although alpha stays at
            // the target on later frames.
            if (alpha == alphaTarget && !ended)
            {
                ended = true;

                if (FadeComplete != null)
                    FadeComplete();

                if (destroyWhenComplete)
                {
                    // A fader made by Fade owns its object and removes it entirely. One attached
                    // to an existing object removes only itself.
                    if (createdGameObject)
                        Destroy(gameObject);
                    else
                        Destroy(this);
                }
            }

            previousRealtime = Time.realtimeSinceStartup;
        }

        void OnGUI()
        {
            // The alpha of the caller's color is overwritten every pass, so only its RGB matters.
            color.a = alpha;
            GUI.color = color;
            // A very low depth draws this overlay above other OnGUI content with higher depth.
            GUI.depth = -1000;
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), (customTexture == null) ? blankTexture : customTexture);
        }

        /// <summary>
        /// Shortest overload: destroys on completion, uses scaled time and registers no callback.
        /// </summary>
        public static ScreenFader Fade(FadeMode mode, float duration, Color color)
        {
            return Fade(mode, duration, color, true, null);
        }

        public static ScreenFader Fade(FadeMode mode, float duration, Color color, bool destroyOnComplete, Action callback)
        {
            return Fade(mode, duration, color, destroyOnComplete, false, callback);
        }

        public static ScreenFader Fade(FadeMode mode, float duration, Color color, bool destroyOnComplete, bool realtime, Action callback)
        {
            var fader = new GameObject("Screen fader");
            fader.AddComponent<ScreenFader>();
            var fading = fader.GetComponent<ScreenFader>();
            // Marks that this fader owns its GameObject, so completion destroys the object rather
            // than only the component.
            fading.createdGameObject = true;
            fading.mode = mode;
            fading.duration = duration;
            fading.color = color;
            fading.destroyWhenComplete = destroyOnComplete;
            fading.realtime = realtime;
            if (callback != null) fading.FadeComplete += callback;
            return fading;
        }
    }
}
