using UnityEngine;
using System.Collections.Generic;
using Fenrirex;
using System;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Sound and general settings page. Values are written into GameSaveHandler.Settings
    /// immediately but are not saved to disk here.
    /// </summary>
    public class GameSettingsPage : SettingsPage
    {
        /// <summary>
        /// Rows of this settings page
        /// </summary>
        private enum Setting
        {
            /// <summary>
            /// These values must match the order of the rows in selectors, because currentIndex is
            /// compared against them.
            /// </summary>
            Sound = 0,
            Music = 1,
            Cinema = 2,
            Flash = 3,
            Vibrations = 4,
            Language = 5
        }

        /// Labels
        [Header("Labels")]
        /// <summary>
        /// Label for the Sound settings
        /// </summary>
        public UILabel labelSound;
        /// <summary>
        /// Label for the Music settings
        /// </summary>
        public UILabel labelMusic;
        /// <summary>
        /// Label for the Language settings
        /// </summary>
        public UILabel labelLanguage;

        /// Widgets
        [Header("Sliders")]
        /// <summary>
        /// Slider for the Sound
        /// </summary>
		public UISlider sliderSound;
        /// <summary>
        /// Slider for the Music
        /// </summary>
		public UISlider sliderMusic;    

        /// Toggles
        [Header("Toggles")]
        /// <summary>
        /// Toggle for the cinema mode
        /// </summary>
        public UIToggle toggleCinema;

        /// <summary>
        /// UI toggle controller for the flashes
        /// </summary>
        public UIToggle toggleFlashes;

        /// <summary>
        /// UI toggle controller for the vibrations
        /// </summary>
        public UIToggle toggleVibrations;

        /// Controls
        [Header("Containers")]
        /// <summary>
        /// Container for the lang chooser settings
        /// </summary>
        public GameObject langContainer;

        /// <summary>
        /// Current index of the lang selected
        /// </summary>
        private int currentLangIndex = 0;

        /// <summary>
        /// List of available langs
        /// </summary>
        private KeyValuePair<string, string>[] langs;

        public override void Awake()
        {
            // Init langs
            langs = I18n.GetLangs();

            // Main menu is different, override the selectors collection
            if (!settingsPanel.IsInMainMenu())
            {
                // Outside the main menu, the last row (Language) is hidden and removed before
                // base.Awake runs, so the base class never counts it.
                var last = selectors[selectors.Count - 1];
                if (last != null)
                {
                    last.gameObject.SetActive(false);
                    selectors.Remove(last);
                }
            }

            // Has to run after the selectors list has been trimmed above.
            base.Awake();
        }

        public override void Start()
        {
            // Lang selector
            langContainer.SetActive(settingsPanel.IsInMainMenu());

            // Start
            base.Start();
        }

        public override void OnEnable()
        {
            // Initialize UI
            InitSlider(sliderSound, GameSaveHandler.Settings.soundVolume, OnSoundChanged);
            InitSlider(sliderMusic, GameSaveHandler.Settings.musicVolume, OnMusicChanged);
            InitToggle(toggleCinema, GameSettings.CinemaMode, OnCinemaChanged);
            InitToggle(toggleFlashes, GameSaveHandler.Settings.allowFlashs, OnFlashChanged);
            InitToggle(toggleVibrations, GameSaveHandler.Settings.allowRumble, OnVibrationChanged);
            // Sets currentLangIndex and the label to the active language. If the active language
            // is not in langs, both keep their previous values.
            InitLanguage(I18n.GetCurrentLang());

            // Processing settings may have updated values
            base.OnEnable();
        }

        public override void MoveLeftOrRight(UIHorizontalDirection direction)
        {
            switch (currentIndex)
            {
                // Sound volume
                case (int)Setting.Sound:
                    ActionSlider(sliderSound, direction);
                    break;

                // Music volume
                case (int)Setting.Music:
                    ActionSlider(sliderMusic, direction);
                    break;

                /// Language
                case (int)Setting.Language:
                    OnLanguageChanged(direction);
				break;
            }
        }

        protected override void DisplayCurrentControls()
        {
            switch (currentIndex)
            {
                // Sound / Music
                case (int)Setting.Sound:
                case (int)Setting.Music:
                    settingsPanel.DisplaySliderControls();
                    break;

                case (int)Setting.Cinema:
                case (int)Setting.Flash:
                case (int)Setting.Vibrations:
                    settingsPanel.DisplayToggleControls();
                    break;

                // Language
                case (int)Setting.Language:
                    settingsPanel.DisplayChooserControls(false);
                    break;
            }
        }

        public override void OnAction()
        {
            // Parsing options
            switch (currentIndex)
            {

                // On cinema mode activation
                case (int)Setting.Cinema:
                    ActionToggle(toggleCinema);
                    break;

                // On allow flashes activation
                case (int)Setting.Flash:
                    ActionToggle(toggleFlashes);
                    break;

                // On allow vibrations activation
                case (int)Setting.Vibrations:
                    ActionToggle(toggleVibrations);
                    break;
            }
        }

#region Events

        /// <summary>
        /// On new sound volume value
        /// </summary>
        /// <param name="newValue"></param>
        private void OnSoundChanged(float newValue)
        {
            // Test sound
            Logger.Log("SETTINGS - Sounds volume: " + newValue, "default");

			// Sets volume
			SetSliderLabel(labelSound, newValue);

            // If needs update
            if (!isInitializing && GameSaveHandler.Settings.soundVolume != newValue)
            {
                // The test sound plays only when the value really changes, never while the sliders
                // are being initialised.
                SoundsBank.PlayOneShot(SoundsList.SettingsSoundTest, transform);

                // We don;t save this settings yet, user has to confirm
                GameSaveHandler.Settings.soundVolume = newValue;
                GameSaveHandler.Settings.ApplySoundVolume();
            }
        }

        /// <summary>
        /// On new music volume value
        /// </summary>
        /// <param name="newValue"></param>
        private void OnMusicChanged(float newValue)
        {
            Logger.Log("SETTINGS - Music volume: " + newValue, "default");

            // Sets volume
			SetSliderLabel(labelMusic, newValue);

			//  If needs update
			if (!isInitializing && GameSaveHandler.Settings.musicVolume != newValue)
            {
                // We don't save this settings yet, user has to confirm
                GameSaveHandler.Settings.musicVolume = newValue;
                GameSaveHandler.Settings.ApplyMusicVolume();
            }
        }

        private void OnCinemaChanged(bool newValue)
        {
            Logger.Log("SETTINGS - Cinema mode: " + (newValue ? "on" : "off"), "default");
            PlayToggleSound(newValue);
            
            // We don't save this settings yet, user has to confirm
            if (!isInitializing)
            {
                GameSettings.CinemaMode = newValue;
                GameSettings.ApplyCinemaMode();
            }
        }

        /// <summary>
        /// On allow flashes value
        /// </summary>
        /// <param name="newValue"></param>
        private void OnFlashChanged(bool newValue)
        {
            Logger.Log("SETTINGS - Allow flashs: " + newValue, "default");
            PlayToggleSound(newValue);
            
            // We don't save this settings yet, user has to confirm
            if (!isInitializing)
            {
                GameSaveHandler.Settings.allowFlashs = newValue;
                GameSaveHandler.Settings.ApplyFlashs();
            }
        }

        /// <summary>
        /// On allow vibration
        /// </summary>
        /// <param name="newValue"></param>
        private void OnVibrationChanged(bool newValue)
        {
            Logger.Log("SETTINGS - Allow vibrations: " + newValue, "default");
            PlayToggleSound(newValue);
            
            // We don't save this settings yet, user has to confirm
            if (!isInitializing)
            {
                GameSaveHandler.Settings.allowRumble = newValue;
            }
        }

#endregion

#region Language
        
        /// <summary>
        /// Processes every changes for the lang
        /// </summary>
        private void OnLanguageChanged(UIHorizontalDirection direction)
        {
            // Moves left or right through the languages, wrapping at both ends. With 3 languages,
            // going left from 0 gives 2 and going right from 2 gives 0.
            currentLangIndex += (direction == UIHorizontalDirection.Left) ? -1 : 1;
            if (currentLangIndex < 0)
            {
				// If langs is empty, the index becomes -1 and ChangeLanguage throws.
				currentLangIndex = langs.Length - 1;
			}
            if (currentLangIndex >= langs.Length)
            {
				currentLangIndex = 0;
			}

			ChangeLanguage(currentLangIndex);
		}

		/// <summary>
        /// Changes the local lang
        /// </summary>
		/// <param name="i">Index.</param>
        private void ChangeLanguage(int i){

			// Apply modifications UI
			KeyValuePair<string, string> lang = langs[i];

			// If we are in default sys scenario, we just write the key as null so we will be able to fully restore sys lang 
			var sysLang = I18n.GetSystemLang();
			// Only the Key is compared: choosing the system language stores null, so the game
			// keeps following the system language instead of locking it.
			bool isUsingSysLang = sysLang.Key == lang.Key;
			GameSaveHandler.Settings.forceLang = (isUsingSysLang) ? null : lang.Key;

            GameSaveHandler.Settings.ApplyLang();
            labelLanguage.text = lang.Value.ToUpper();
		}

		/// <summary>
        /// Inits the language configuration
        /// </summary>
		/// <param name="init">Init.</param>
		private void InitLanguage(KeyValuePair<string, string> init){

			for (var i = 0; i < langs.Length; i++) {
				var lang = langs [i];
				if (lang.Key == init.Key) {
					currentLangIndex = i;
					// This applies the language again even when it is already the current one.
					ChangeLanguage (i);
				}
			}
		}

#endregion

        /// Helpers
        private void SetSliderLabel(UILabel label, float newValue){

            if (label != null) {
                // Rounds the volume up to a multiple of ten and shows it as three digits. For
                // example, 0.43 becomes 050 and 1.0 becomes 100.
                label.text = (Mathf.Ceil(newValue * 10f) * 10f).ToString ("000");
			}
		}

    }
}
