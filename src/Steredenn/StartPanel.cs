/*
 * Runs the main menu. It binds each menu button to its popover or to quitting, locks or unlocks
 * mode buttons from save data and online services, and writes a build label that lists recognized
 * command-line flags. Static fields carry state across scene loads: SubViewToRestore names a
 * popover to reopen, and Update turns it into a trigger on the StackedSubViews stack. Once the
 * menu is available, Update pops and runs at most one trigger per call, so the last pushed
 * sub-view opens first. In OnGUI, a debug key combination loads a tester scene.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Fenrirex.Steredenn
{
	public class StartPanel : HierarchyPanel
	{
        /// <summary>
        /// None means nothing is pending; ShouldRestoreSubView and Update both test against it.
        /// </summary>
        public enum RestorableSubView
        {
            Arena,
            Challenge,
            DailyRun,
            None
        }

        // Controls
        public PopoverPanel controlsPanel;

        // Super-play
        public PopoverPanel superplayPanel;
		
        // Boss battle
        public PopoverPanel arenaPanel;

        // Co-op mode
        public PopoverPanel coopPanel;

        // More-play
        public PopoverPanel dailyRunPanel;

        // Scores
        public PopoverPanel challengesPanel;
		
        // Score board
        public PopoverPanel scorePanel;
		
        // Settings
        public PopoverPanel settingsPanel;

        // Credits
        public PopoverPanel creditsPanel;
		
		// Buttons
		public UIWidget playButton;

		public UIWidget superplayButton;
		
		public UIWidget coopButton;

		public UIWidget arenaButton;
		
        public UIWidget challengesButton;

        public UIWidget scoresButton;

		public UIWidget settingsButton;
		
		public UIWidget creditsButton;

        public UIWidget exitButton;

        // Unlock buttons
        public ButtonUnlockWidget superplayUnlockButton;
        public ButtonUnlockWidget arenaUnlockButton;
        public ButtonUnlockWidget dailyUnlockButton;
        public ButtonUnlockWidget scoresUnlockButton;

        // Build label
        public UILabel buildLabel;

        /// <summary>
        /// Set only by StartExit; once true, Update stops restoring sub-views and OnGUI ignores the
        /// debug keys.
        /// </summary>
        private bool isLeavingThisView;

        // Enables to save state cross scenes
        public static RestorableSubView SubViewToRestore = RestorableSubView.None;

        // Enables retour on consecutive sub-views (from Boss, go to Daily run)
        public static Stack<Action> StackedSubViews = new Stack<Action>();

        // Usefor for save (force pop on stuff related to daily run)
        public static bool ShouldRestoreSubView()
        {
            // True while a restore is pending; Update sets the field back to None as soon as it
            // queues the trigger.
            return SubViewToRestore != RestorableSubView.None;
        }

        #region Initialization

        /// <summary>
        /// Runs on each enable; the first assignment replaces the old text, so the version, the "
        /// (STEAM)" tag and the GetArguments flags are never appended twice.
        /// </summary>
        public void OnEnable()
        {
            if (buildLabel != null)
            {
                buildLabel.text = "BUILD#" + VersionChecker.CURRENT_VERSION + VersionChecker.SUFFIX + string.Empty;
                buildLabel.text += " (STEAM)";
                buildLabel.text += GetArguments();
            }
        }

        #endregion

        #region Updates

        /// <summary>
        /// Clears SubViewToRestore before pushing, so a pending sub-view is queued only once; a
        /// value with no trigger is cleared without pushing. Queued triggers wait until IsAvailable
        /// reports true, and each Update then pops and runs only the most recent one.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Don't view retore on switching back in main menu
            if (isLeavingThisView)
            {
                return;
            }

            if (SubViewToRestore != RestorableSubView.None)
            {
                var subViewTrigger = CreateSubViewRestorationTrigger(SubViewToRestore);
                SubViewToRestore = RestorableSubView.None;

                // Got something to restore !
                if (subViewTrigger != null)
                {
                    StackedSubViews.Push(subViewTrigger);
                }
            }

            // Pulling subview once back in main menu
            if (IsAvailable() && StackedSubViews.Count > 0)
            {
                // Pop back to play boss last
                StackedSubViews.Pop()();
            }
        }

        #endregion

        #region Views

        /// <summary>
        /// Binds buttons to their popovers and the exit button to StartExit, then sets the lock
        /// states. Show repeats EnableModes, so lock states follow save and service changes between
        /// visits.
        /// </summary>
        public override void OnBindAndPrepare()
		{
			BindSubView(playButton, controlsPanel);

			BindSubView(challengesButton, dailyRunPanel);

            BindSubView(arenaButton, arenaPanel);

			BindSubView(superplayButton, superplayPanel);
			
			BindSubView(scoresButton, scorePanel);
			
			BindSubView(settingsButton, settingsPanel);
			
			BindSubView(creditsButton, creditsPanel);

            // Quit
            BindAction(exitButton, StartExit);

            // Enable
            EnableModes();
		}

		/// <summary>
		/// Starts the forward animation, sets the user presence to "Menu" and re-evaluates which
		/// mode buttons are unlocked.
		/// </summary>
		public override void Show(Action onComplete)
		{
            // Animate
            StartCoroutine(AnimateForward(onComplete));

            // Prepare modes
            GameServices.UserService.SetPresence("Menu");
            EnableModes();
		}

        /// <summary>
        /// Maps each restorable id to a trigger that opens its popover; None returns null, which
        /// Update skips.
        /// </summary>
        Action CreateSubViewRestorationTrigger(RestorableSubView subView)
        {
            // Depends on id
            switch(subView)
            {
                case RestorableSubView.Arena:
                    {
                        return CreateIndependentSubViewTrigger(arenaPanel);
                    }
                case RestorableSubView.Challenge:
                    {
                        return CreateIndependentSubViewTrigger(challengesPanel);
                    }
                case RestorableSubView.DailyRun:
                    {
                        return CreateIndependentSubViewTrigger(dailyRunPanel);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Until the save handler is ready, all four unlock buttons are locked and the checks are
        /// skipped, since the superplay and arena checks read the save.
        /// </summary>
        void EnableModes()
        {
            // Everything is disabled by default ! (music)
            if (!GameSaveHandler.IsReady)
            {
                dailyUnlockButton.Unlock(false);
                superplayUnlockButton.Unlock(false);
                arenaUnlockButton.Unlock(false);
                scoresUnlockButton.Unlock(false);

                return;
            }

            // Enable accordingly 
            dailyUnlockButton.Unlock(ShouldEnableDaily());
            superplayUnlockButton.Unlock(ShouldEnableSuperplay());
            arenaUnlockButton.Unlock(ShouldEnableArena());
            scoresUnlockButton.Unlock(ShouldEnableScores());
        }

        bool ShouldEnableSuperplay()
        {
            return GameSaveHandler.Save.game.SuperplayUnlocked;
        }

        bool ShouldEnableArena()
        {
            return GameSaveHandler.Save.unlocks.bosses.Any((b) => b.IsUnlocked);
        }

        bool ShouldEnableChallenges()
        {
            // Challenges all available (individually unlocked)
            return true;
        }

        /// <summary>
        /// Requires the daily run service to exist and report itself available; scores use the same
        /// test against the leaderboard service.
        /// </summary>
        bool ShouldEnableDaily()
        {
            return GameServices.DailyrunService != null && GameServices.DailyrunService.IsServiceAvailable;
        }

        bool ShouldEnableScores()
        {
            // Leaderboards are enabled whenever the service is there, even if failed
            return GameServices.LeaderboardService != null && GameServices.LeaderboardService.IsServiceAvailable;
        }

        /// <summary>
        /// Marks the view as being left before quitting, so Update no longer restores sub-views and
        /// OnGUI ignores input.
        /// </summary>
        public void StartExit()
        {
            isLeavingThisView = true;
            Application.Quit();
        }
		
		#endregion

        #region Arguments helper

        /// <summary>
        /// Lower-cases each command-line argument and tests it by substring against the
        /// input-manager flag names and the screen size options, appending a tag for each match.
        /// Controller flags are collected and written after the loop. PS3 wins over PS4 and Xbox
        /// 360 over Xbox One, but one PlayStation tag and one Xbox tag can both appear. After a
        /// keyboard-only argument, controller flags in later arguments are ignored, while earlier
        /// ones still count. Any exception yields an empty string.
        /// </summary>
        string GetArguments()
        {
            try
            {
                var arguments = Environment.GetCommandLineArgs();
                var text = string.Empty;

                bool keyboardOnly = false;
                bool useXbox360 = false;
                bool useXboxOne = false;
                bool usePs3 = false;
                bool usePs4 = false;

                foreach (var argument in arguments)
                {
                    var small = argument.ToLower();

                    // RAW input 
                    if (small.Contains(InputManagerScript.RAW_INPUT))
                    {
                        text += " +RAW_INPUT";
                    }

                    // Keyboard only
                    if (small.Contains(InputManagerScript.KEYBOARD_ONLY))
                    {
                        keyboardOnly = true;
                        text += " +KEYBOARD_ONLY";
                    }

                    // No XInput
                    if (small.Contains(InputManagerScript.NO_XINPUT))
                    {
                        text += " +NO_XINPUT";
                    }

                    // Window size fixed
                    if (small.Contains("-screen-width"))
                    {
                        text += " +FIXED_WIDTH";
                    }

                    if (small.Contains("-screen-height"))
                    {
                        text += " +FIXED_HEIGHT";
                    }

                    if (small.Contains("-screen-fullscreen"))
                    {
                        text += " +FIXED_WINDOW";
                    }

                    // Controller override
                    if (!keyboardOnly)
                    {
                        if (small.Contains(InputManagerScript.FORCE_XBOX360))
                        {
                            useXbox360 = true;
                        }

                        if (small.Contains(InputManagerScript.FORCE_XBOXONE))
                        {
                            useXboxOne = true;
                        }
                        if (small.Contains(InputManagerScript.FORCE_PS3))
                        {
                            usePs3 = true;
                        }
                        if (small.Contains(InputManagerScript.FORCE_PS4))
                        {
                            usePs4 = true;
                        }
                    }
                }

                if (usePs3)
                {
                    text += " +PS3_CONTROLLER";
                }
                else if (usePs4)
                {
                    text += " +PS4_CONTROLLER";
                }
                if (useXbox360)
                {
                    text += " +XBOX360_CONTROLLER";
                }
                else if (useXboxOne)
                {
                    text += " +XBOXONE_CONTROLLER";
                }

                return text;
            }
            catch
            {

            }

            return string.Empty;
        }

        #endregion

        #region Debug cheats

        /// <summary>
        /// Ctrl or Command together with Shift, Alt and T loads the "Tester" scene. This only works
        /// while the menu is idle: not leaving, not inside a sub-view and not transitioning.
        /// </summary>
        private void OnGUI()
        {
            // Wait until we can pass
            if (isLeavingThisView || isInSubView || isTransitioning)
            {
                return;
            }

            var e = Event.current;

            if (e.control || e.command)
            {
                if (e.shift && e.alt)
                {
                    if (e.keyCode == KeyCode.T)
                    {
                        SceneManager.LoadScene("Tester");
                    }
                }
            }
        }
        #endregion
    }
}
