/*
 * Holds the player's settings and fills them with defaults in the parameterless constructor. It
 * writes them to a save by name through ISerializable, and its reading constructor matches each
 * stored name, so a name not found in the save leaves that field at its initial value. The Apply
 * methods each send one setting to the part of the game that uses it: SoundsBank for volumes,
 * Screen for resolution and fullscreen, ScreenFlashs, I18n for language and GameUI for cinema
 * mode. The static GodMode and CinemaMode flags are not part of the saved data.
 */
namespace Fenrirex.Steredenn
{
    using System.Linq;
    using System.Runtime.Serialization;
    using UnityEngine;

    /// <summary>
    /// Settings of game.
    /// </summary>
    [System.Serializable]
    public class GameSettings : ISerializable
    {
        #region Fields

        /// <summary>
        /// The system language key recorded by ApplyLang; forceLang holds a language chosen over
        /// it, and empty means none.
        /// </summary>
        public string systemLang = string.Empty;
        public string forceLang = string.Empty;
        public float musicVolume;
        public float soundVolume;
        public bool screenFullscreen;
        public int screenWidth;
        public int screenHeight;
        public bool allowFlashs;
        public bool allowRumble;
        public bool gamepadInverseXY;
        public TouchMoveMode touchMoveMode;

        // Debug modes in game
        public static bool GodMode, CinemaMode;

        /// <summary>
        /// Always false, whatever is saved.
        /// </summary>
        public static bool EnableTouch
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults: the last entry of Screen.resolutions, fullscreen, full music and sound volume,
        /// flashes and rumble on, no gamepad axis inversion and no language keys.
        /// </summary>
        public GameSettings()
        {
            var res = GetHighestResolution();

            screenWidth = res.width;
            screenHeight = res.height;
            screenFullscreen = true;
            musicVolume = 1.0f;
            soundVolume = 1.0f;
            allowFlashs = true;
            allowRumble = true;
            gamepadInverseXY = false;
            forceLang = string.Empty;
            systemLang = string.Empty;
        }

        /// <summary>
        /// Runs instead of the parameterless constructor, so a name not found in the save keeps
        /// only its field initializer. For example, a save without "musicVolume" loads with a music
        /// volume of 0 rather than 1.
        /// </summary>
        protected GameSettings(SerializationInfo info, StreamingContext context)
        {
            var entries = info.GetEnumerator();
            while (entries.MoveNext())
            {
                var entry = entries.Current;

                switch (entry.Name)
                {
                    case "musicVolume":
                        // These are unboxing casts, so each stored value must have exactly the
                        // field's type (float, bool or int).
                        this.musicVolume = (float)entry.Value;
                        break;
                    case "soundVolume":
                        this.soundVolume = (float)entry.Value;
                        break;
                    case "screenFullscreen":
                        this.screenFullscreen = (bool)entry.Value;
                        break;
                    case "screenWidth":
                        this.screenWidth = (int)entry.Value;
                        break;

                    case "screenHeight":
                        this.screenHeight = (int)entry.Value;
                        break;
                    case "allowFlashs":
                        this.allowFlashs = (bool)entry.Value;
                        break;
                    case "allowRumble":
                        this.allowRumble = (bool)entry.Value;
                        break;
                    case "gamepadInverseXY":
                        this.gamepadInverseXY = (bool)entry.Value;
                        break;

                    case "forceLang":
                        // A null stored value is read back as an empty string.
                        this.forceLang = entry.Value != null ? entry.Value.ToString() : string.Empty;
                        break;

                    case "systemLang":
                        this.systemLang = entry.Value != null ? entry.Value.ToString() : string.Empty;
                        break;

                }
            }
        }

        #endregion

        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("musicVolume", this.musicVolume);
            info.AddValue("soundVolume", this.soundVolume);
            info.AddValue("screenFullscreen", this.screenFullscreen);
            info.AddValue("screenWidth", this.screenWidth);
            info.AddValue("screenHeight", this.screenHeight);
            info.AddValue("allowFlashs", this.allowFlashs);
            info.AddValue("allowRumble", this.allowRumble);
            info.AddValue("gamepadInverseXY", this.gamepadInverseXY);
            // A null language is written as an empty string.
            info.AddValue("forceLang", forceLang != null ? forceLang : string.Empty);
            info.AddValue("systemLang", systemLang != null ? systemLang : string.Empty);
        }

        #endregion


        public void ApplyMusicVolume()
        {
            SoundsBank.SetMusicVolume(musicVolume);
        }

        /// <summary>
        /// Applies the stored width, height and fullscreen flag and returns whether the screen now
        /// uses them or was left to the command line.
        /// </summary>
        public bool ApplyResolution(bool initialLoad = false)
        {

            bool viaCommandLine = false;
            // Only on the initial load, a command-line argument containing "screen-height" or
            // "screen-width" in any letter case counts as a resolution set by the command line.
            if (initialLoad)
            {
                // can be -batchmode not set if executed with the actual game starter
                string[] cmdargs = System.Environment.GetCommandLineArgs();
                foreach (var arg in cmdargs)
                {
                    if (arg.ToLower().Contains("screen-height") || arg.ToLower().Contains("screen-width"))
                    {
                        viaCommandLine = true;
                    }
                }
            }

            // Returns true without calling Screen when the command line set the size or the screen
            // already has it; for example, a 1920x1080 screen with 1920 and 1080 stored.
            if (viaCommandLine || (Screen.width == screenWidth && Screen.height == screenHeight))
            {
                return true;
            }

            Logger.Log("SETTINGS - Applying resolution (" + screenWidth + "x" + screenHeight + ")", "default");

            // The resolution is applied only if the stored size matches an entry of
            // Screen.resolutions exactly; otherwise the screen is left unchanged and false is
            // returned.
            bool compatible = IsResolutionCompatible(screenWidth, screenHeight);
            if (compatible)
            {
                Screen.SetResolution(screenWidth, screenHeight, screenFullscreen);
            }
            else
            {
                Logger.LogError("SETTINGS - Unsupported screen resolution (" + screenWidth + "x" + screenHeight + ")", "red");
            }

            return compatible;
        }

        /// <summary>
        /// Only width and height are compared; any other fields of a Resolution are ignored.
        /// </summary>
        public static bool IsResolutionCompatible(int width, int height)
        {
            Resolution[] resolutions = Screen.resolutions;
            foreach(var res in resolutions)
            {
                if (res.width == width && res.height == height)
                {
                    return true;
                }
            }
            return false;
        }

        public static Resolution GetHighestResolution()
        {
            Resolution[] resolutions = Screen.resolutions;
            // Takes the last entry of Screen.resolutions, so the array must contain at least one
            // entry.
            return resolutions[resolutions.Length-1];
        }

        public void ApplyFullscreen()
        {
            Logger.Log("SETTINGS - Applying fullscreen (" + this.screenFullscreen + ")", "default");
            // Sets the stored resolution again along with the flag, without the compatibility
            // check that ApplyResolution makes.
            Screen.SetResolution(this.screenWidth, this.screenHeight, this.screenFullscreen);
        }

        public void ApplySoundVolume()
        {
            SoundsBank.SetSoundVolume(this.soundVolume);
        }

        /// <summary>
        /// Passes the flashes setting to ScreenFlashs, whose own flag only Enable and Disable set.
        /// </summary>
        public void ApplyFlashs()
        {
            if (this.allowFlashs)
            {
                ScreenFlashs.Enable();
            }
            else
            {
                ScreenFlashs.Disable();
            }
        }

        public static void ApplyCinemaMode()
        {
            // Cinema mode is applied only when a GameUI instance exists.
            if(GameUI.instance != null)
            GameUI.instance.SetCinemaMode();
        }

        /// <summary>
        /// Tracks changes to the system language. If the system key differs from the stored one,
        /// the new key is stored and the forced language is dropped, and I18n is not called in that
        /// pass. When the key is unchanged, a forced language is applied if there is one, and the
        /// default language otherwise. For example, a stored key A and a system that now reports B
        /// leave systemLang set to B and forceLang null, and the next call falls through to
        /// SetDefaultLanguage.
        /// </summary>
        public void ApplyLang()
        {
            var sys = I18n.GetSystemLang();
            string newSystemKey = sys.Key;
            if (this.systemLang != newSystemKey)
            {
                this.systemLang = newSystemKey;
                this.forceLang = null;
            }
            else if (!string.IsNullOrEmpty(this.forceLang))
            {
                I18n.SetLanguage(this.forceLang);
            }
            else
            {
                I18n.SetDefaultLanguage();
            }
        }
    }
}
