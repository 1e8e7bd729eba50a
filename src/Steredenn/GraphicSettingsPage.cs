/*
 * Drives a settings page with two rows, a fullscreen toggle and a resolution chooser, on top of
 * the shared SettingsPage navigation. Awake fills the static resolution list from
 * Screen.resolutions. Start finds the entry that matches the current screen size and keeps it as
 * the starting choice. Left and right input then step through the list, and a blinking warning and
 * the OK button show whenever the choice differs from that start. Fullscreen changes are applied
 * and saved at once. A new resolution is applied only after submit, which saves and reloads the
 * Menu scene on success.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrirex;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
    public class GraphicSettingsPage : SettingsPage
    {
        /// <summary>
        /// Rows of this settings page
        /// </summary>
        private enum Setting
        {
            Fullscreen = 0,
            Resolution = 1
        }

        /// Resolutions
        private class UIResolution
        {
            public int width;
            public int height;

            public UIResolution(int width, int height)
            {
                this.width = width;
                this.height = height;
            }

            public override string ToString()
            {
                return width + "x" + height;
            }
        }
        /// <summary>
        /// Shared by all instances and rebuilt by every Awake. Entries keep only width and height,
        /// so a size listed at several refresh rates appears more than once.
        /// </summary>
        private static List<UIResolution> Resolutions;

        /// Labels
        [Header("Labels")]
        /// <summary>
        /// Label for the Resolution value
        /// </summary>
        public UILabel labelResolution;
        /// <summary>
        /// Label for the warning
        /// </summary>
        public UILabel labelWarning;

        /// Toggles
        [Header("Toggles")]
        /// <summary>
        /// UI toggle controller for the fullscreen
        /// </summary>
        public UIToggle toggleFullscreen;

        /// Resolutions
        private int startResolution;

        /// <summary>
        /// Current index of the resolution selected
        /// </summary>
        private int currentResolution;

        /// <summary>
        /// Intensity of the label blinking
        /// </summary>
        private float blinkDirection = 1f;

        /// <summary>
        /// Current intensity of the label blinking
        /// </summary>
        private float blinkValue = 1f;
        
        public override void Awake()
        {
            // Resolutions must be filled here, before Start reads and indexes it.
            base.Awake();

            /// Get resolutions
            Resolutions = GetResolutions();
        }

        public override void Start()
        {
            // Fullscreen
            InitToggle(toggleFullscreen, GameSaveHandler.Settings.screenFullscreen, OnFullscreenChanged);

            // Resolution
            var current = GetCurrentResolution();
            // With no exact match, for example a 1000x700 window that is not in the list, the last
            // listed entry is used.
            if (current.HasValue)
            {
                currentResolution = current.Value;
            }
            else
            {
                currentResolution = Resolutions.Count - 1;
            }
            // This is the reference for change detection: the chooser controls, the warning and
            // the OK button all compare the current choice against it.
            startResolution = currentResolution;
            labelResolution.text = Resolutions[currentResolution].ToString();
            
            base.Start();
        }

        public void Update(){

            // Resolution warning
            if (labelWarning.gameObject.activeInHierarchy)
            {
                // The direction flips at either bound. It starts at 1 going up, so the first frame
                // flips it down, and the alpha then sweeps between 1 and 0.3.
                if(blinkValue >= 1f || blinkValue <=0.3f)
                {
                    blinkDirection = -blinkDirection;
                }

                // At 0.02 per frame, one sweep from 1 down to 0.3 takes about 35 frames, so the
                // blink speed follows the frame rate.
                blinkValue += 0.02f * blinkDirection;
                labelWarning.alpha = blinkValue;
            }
        }
        
        public override void MoveLeftOrRight(UIHorizontalDirection direction)
        {
            switch(currentIndex)
            {
                /// Resolution
                case (int)Setting.Resolution:
                    ChangeResolution(direction);
                    break;
            }
        }

        protected override void DisplayCurrentControls()
        {
            switch (currentIndex)
            {
                /// Toggle
                case (int)Setting.Fullscreen:
                    settingsPanel.DisplayToggleControls();
                    break;


                case (int)Setting.Resolution:
                    // Passes whether the selection differs from the starting one.
                    settingsPanel.DisplayChooserControls(startResolution != currentResolution);
                    break;
            }
        }

        public override void OnAction()
        {
            // Parsing options
            switch (currentIndex)
            {
                // On fullscreen activation
                case (int)Setting.Fullscreen:
                    ActionToggle(toggleFullscreen);
                    break;

                /// Apply new resolution
                case (int)Setting.Resolution:
                    ActionResolution();
                    break;
            }
        }

        private void ActionResolution()
        {
            // Nothing is applied while the choice is still the starting resolution.
            if (startResolution == currentResolution)
            {
                return;
            }

            // Only a submit press applies. The resolution change runs 0.3 seconds after TriggerOk,
            // so the panel's OK response runs before the screen changes.
            if (UIController.SubmitWasPressed ())
            {
                settingsPanel.TriggerOk();
                StartCoroutine(Timer.Start(0.3f, () =>
                {
                    ApplyResolution();
                }));
            }
        }

        /// Resolutions methodss

        /// <summary>
        /// Changing the resolution
        /// </summary>
        /// <param name="direction"></param>
        private void ChangeResolution(UIHorizontalDirection direction)
        {
            ActionChooser(direction);
			
			// Left steps back one entry and right steps forward one.
			var resolutionModifier = direction == UIHorizontalDirection.Left ? -1 : 1;
            currentResolution += resolutionModifier;

            // Clamp into interval
            if (currentResolution <= 0)
            {
                // The ends clamp instead of wrapping: Left at index 0 stays at 0, and Right at the
                // last index stays there.
                currentResolution = 0;
            }
            if (currentResolution >= Resolutions.Count)
            {
                currentResolution = Resolutions.Count - 1;
            }

            labelResolution.text = Resolutions[currentResolution].ToString();

            WarnNewResolution();
        }

        /// <summary>
        /// Controls wether we should change the warning
        /// </summary>
        private void WarnNewResolution()
        {
            var isResolutionDifferent = startResolution != currentResolution;

            // The warning and the OK button appear only while the choice differs from the starting
            // one, and going back to it hides them again.
            labelWarning.gameObject.SetActive(isResolutionDifferent);
            settingsPanel.okButton.gameObject.SetActive(isResolutionDifferent);
        }
        
        /// <summary>
        /// Apply
        /// </summary>
        private bool ApplyResolution()
        {
            var resolution = Resolutions[currentResolution];
            // If the screen already has this size, success is reported without saving or
            // reloading.
            if (Screen.width == resolution.width && Screen.height == resolution.height)
            {
                return true;
            }
            
            // Get current values
            var widthBackup = GameSaveHandler.Settings.screenWidth;
            var heightBackup = GameSaveHandler.Settings.screenHeight;

            // Save new values
            GameSaveHandler.Settings.screenWidth = resolution.width;
            GameSaveHandler.Settings.screenHeight = resolution.height;

            // We save and ask for confirmation if success
            var isResolutionSuccessFul = GameSaveHandler.Settings.ApplyResolution(false);

            // Success saves the settings and reloads the Menu scene. Failure restores the
            // backed-up width and height and applies them again, so the screen and the stored
            // settings agree.
            if (isResolutionSuccessFul){
                GameSaveHandler.SaveGame ();

                // We need to reload the scene (stupid unity)
                SceneManager.LoadScene("Menu");
            
            } else {
                GameSaveHandler.Settings.screenWidth = widthBackup;
                GameSaveHandler.Settings.screenHeight = heightBackup;
				// Reapply to get the right resolution back
				GameSaveHandler.Settings.ApplyResolution (false);
            }

            return isResolutionSuccessFul;
        }

        /// Fullscreen method

        /// <summary>
        /// On fullscreen value
        /// </summary>
        /// <param name="newValue"></param>
        private void OnFullscreenChanged(bool newValue)
        {
            Logger.Log("SETTINGS - Fullscreen: " + newValue, "default");
            PlayToggleSound(newValue);
            
            // During initialization only the log and the sound run. After that the value is
            // applied and saved immediately, with no confirmation step.
            if (!isInitializing)
            {
                GameSaveHandler.Settings.screenFullscreen = newValue;
                GameSaveHandler.Settings.ApplyFullscreen();
                GameSaveHandler.SaveGame ();
            }
        }

        /// Get the current resolution
        private int? GetCurrentResolution()
        {
            var i = 0;
            // Width and height must both match. The index of the first matching entry is returned,
            // so duplicates resolve to their first position, and null is returned when nothing
            // matches.
            foreach (var resolution in Resolutions)
            {
                if (resolution.width == Screen.width && resolution.height == Screen.height)
                {
                    return i;
                }
                i++;
            }

            return null;
        }

        /// <summary>
        /// Get all supported resolutions
        /// </summary>
        /// <returns></returns>
        private static List<UIResolution> GetResolutions()
        {
            var r = new List<UIResolution>();
            // The order follows Screen.resolutions, so the chooser steps through sizes in that
            // order and the fallback in Start takes its last entry.
            foreach (var resolution in Screen.resolutions)
            {
                r.Add(new UIResolution(resolution.width, resolution.height));
            }
            return r;
        }
        
    }

}
