/*
 * Flashes the main camera background and every ScreenFlashSprite found at start through random
 * colors at a set rate. After a set duration it restores the background, resets those sprites to
 * white and destroys itself. Flash creates one such object unless flashing is disabled or one is
 * still alive. The static flashEnabled switch gates only new flashes.
 */
#region

using Fenrirex.Steredenn;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Marks a sprite to be tinted by flashes and caches its renderer in Awake.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class ScreenFlashSprite : MonoBehaviour
    {
        public SpriteRenderer Sprite { get; private set; }

        private void Awake()
        {
            Sprite = GetComponent<SpriteRenderer>();
        }
    }

    public class ScreenFlashs : MonoBehaviour
    {
        /// <summary>
        /// Set to the newest flash. A destroyed object compares equal to null in Unity, so a new
        /// flash is allowed once the previous one has gone.
        /// </summary>
        private static ScreenFlashs instance;
        public float rate = 0.05f;
        public float duration = 1f;
        public Color[] colors = {Color.white, Color.red, Color.green};
        public bool background = true;
        private Color baseColor;
        private Color currentColor;
        private bool ended;
        private ScreenFlashSprite[] spritesToFlash;
	    
	    // Method for disabling screenflashes in the settings. To take effect also when already resolution change has occured and ScreenFlashs run during game start, it is static and checked on awake/start.
	    private static bool flashEnabled = true;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // Saved so the end timer can restore it.
            baseColor = Camera.main.backgroundColor;
            ended = false;

            if (colors.Length == 0)
            {
                Logger.LogWarning(this + " need at least one color to flash!");
                Destroy(gameObject);
            }
            currentColor = colors[0];

            // Sprites are collected once; any spawned later in the flash are not tinted.
            spritesToFlash = FindObjectsOfType<ScreenFlashSprite>();

            StartCoroutine(Timer.Start(rate, true, () =>
            {
                if (ended) return;
                // The integer Range excludes its maximum, so any index from 0 to Length - 1 can be
                // picked.
                currentColor = colors[Random.Range(0, colors.Length)];
                Camera.main.backgroundColor = currentColor;
                foreach (var sf in spritesToFlash)
                    sf.Sprite.color = currentColor;
            }));
            StartCoroutine(Timer.Start(duration, () =>
                {
                    ended = true;
                    Camera.main.backgroundColor = baseColor;
                    // Sprites return to white, not to whatever color they had before the flash.
                    foreach (var sfx in spritesToFlash)
                        sfx.Sprite.color = Color.white;
                    Destroy(gameObject);
                }));
        }

        public static void Flash(float duration, float rate)
        {
            // White plus two random colors.
            Flash(duration, rate, new[] {Color.white, RandomEx.GetColor(), RandomEx.GetColor()});
        }

        public static void Flash(float duration, float rate, params Color[] colors)
        {
            // When disabled, or while a flash is still alive, the call does nothing.
            if (!flashEnabled) return;
            if (instance != null) return;
            var f = new GameObject("Screen flash");
            var flash = f.AddComponent<ScreenFlashs>();
            flash.duration = duration;
            flash.rate = rate;
            // Set after AddComponent but before Start runs, so Start uses these values.
            flash.colors = colors;
        }
	    
	    // Method for disabling screenflashes in the settings.
	    public static void Disable()
	    {
		    // Affects only later Flash calls; a flash already running continues.
		    flashEnabled = false;
		    return;
	    }
	    
	    public static void Enable()
	    {
		    flashEnabled = true;
		    return;
	    }
    }
}
