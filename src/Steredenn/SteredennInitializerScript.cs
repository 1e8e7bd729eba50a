using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class SteredennInitializerScript : MonoBehaviour
    {
        /// <summary>
        /// Static, so frame rate and vsync are set once per run even if this object's Awake runs
        /// again. The cursor settings below are reapplied on every Awake.
        /// </summary>
        private static bool Initialized = false;

        private void Awake()
        {
            if (!Initialized)
            {
                Application.targetFrameRate = 60;

                int refreshRate = Screen.currentResolution.refreshRate;
                // vSyncCount is 1 only on a 60 Hz display, where vsync matches the 60 fps target.
                // Any other refresh rate turns vsync off and relies on targetFrameRate. The logged
                // flag is true when vsync is on.
                bool enableVSync = refreshRate == 60;
                QualitySettings.vSyncCount = enableVSync ? 1 : 0;

                Logger.Log("TARGET FRAMERATE: " + Application.targetFrameRate + " VSYNC: " + enableVSync);

                Initialized = true;
            }

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        private void Start()
        {
            // Services initialization
            GameServices.Initialize();

            // After game save load we load game settings
            GameSaveHandler.OnLoadComplete += GameSaveLoaded;

            // Auto SignIn
            GameServices.UserService.RequestSignIn(false);
        }

        /// <summary>
        /// Called after game save successfully loaded from GameSaveHandler
        /// </summary>
        void GameSaveLoaded()
        {
            // Runs on every OnLoadComplete raised after Start subscribed. The handler is never
            // removed here.
            LoadSettings();
        }

        /// <summary>
        /// Apply games settings to game (resolution, music and sound volumes, language, flashes)
        /// </summary>
        void LoadSettings()
        {
            // Resolution initialization
            GameSaveHandler.Settings.ApplyResolution(true);

            // Music and sound volume initialization
            GameSaveHandler.Settings.ApplyMusicVolume();
            GameSaveHandler.Settings.ApplySoundVolume();

            // Language
            GameSaveHandler.Settings.ApplyLang();

            // Screen flashes
            GameSaveHandler.Settings.ApplyFlashs();
        }

        private void OnApplicationQuit()
        {
            // Pairs with GameServices.Initialize in Start.
            GameServices.Shutdown();
        }
    }
}
