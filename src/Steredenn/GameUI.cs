using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Fenrirex;
using System;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Scene-level owner of the game HUD, pause panel, victory view and timer display. The last
    /// instance to wake becomes the static instance that other scripts call.
    /// </summary>
    public class GameUI : MonoBehaviour
    {
        /// Configuration

        /// Constants
        /// <summary>
        /// Main color for this game
        /// </summary>
        public const string MAIN_COLOR = "#ED9301";

        /// <summary>
        /// Blur range and transition length for the pause backdrop; none of the code here reads
        /// these constants.
        /// </summary>
        private const float PAUSE_MIN_BLUR = 0.0f;
        private const float PAUSE_MAX_BLUR = 0.08f;
        private const float PAUSE_BLUR_TRANSITION_DURATION = 0.2f;

        /// Singleton
        /// <summary>
        /// Global instance
        /// </summary>
		public static GameUI instance;

        /// Global UI
        [Header("HUD")]
        /// <summary>
        /// Main HUD container
        /// </summary>
		public GameUIHUDWidget hudView;

        /// <summary>
        /// Score display
        /// </summary>
		public GameUIScoreWidget scoreView;

        /// <summary>
        /// Bonus display
        /// </summary>
		public WeaponWidget hudWeaponView;

        /// <summary>
        /// Victory view
        /// </summary>
        public VictoryWidget victoryWidget;

        [Header("Indicators")]
        /// <summary>
        /// Container for all timers
        /// </summary>
		public GameObject timersView;

        /// <summary>
        /// Container for all performance values
        /// </summary>
        public GameObject performancesView;

        /// <summary>
        /// Timer representation
        /// </summary>
        public UILabel timerLabel;

        /// <summary>
        /// Parent for all instancied Bonus Widgets
        /// </summary>
		public Transform bonusWidgetParent;

        [Header("Widgets")]
        /// <summary>
        /// The panel for warnings
        /// </summary>
        public WarningWidget warningPanel;

        /// <summary>
        /// The panel for pausing
        /// </summary>
        public GameObject pausePanel;

        [Header("Start")]
        public GameUIStarterWidget starterView;

        /// Cinema mode
        [Header("Cinema mode")]
        public List<GameObject> hideInCinema = new List<GameObject>();
        /// <summary>
        /// Holds the active state of each hideInCinema entry, in list order, captured when cinema
        /// mode turns on and read back when it turns off.
        /// </summary>
        private List<bool> cinemaPreviousStates = new List<bool>();

        /// Varaiables

        /// <summary>
        /// When true, the GameUI does NOT show UI
        /// </summary>
		public static bool DoNotDisplay = false;

        void Awake()
        {
            // Set before any other setup, so code that runs after this Awake can reach
            // GameUI.instance even when a panel is missing.
            instance = this;

            // Warning panel
            if (warningPanel == null)
            {
                Logger.LogError("GameUI - MISSING WARNING PANEL, SHITLOAD OF ERRORS INCOMING", "red");
            }
            else
            {
                // The warning panel is turned on before Initialize, so it starts active regardless
                // of its state in the scene.
                warningPanel.gameObject.SetActive(true);
                warningPanel.Initialize();
            }

            // Pause panel
            if (pausePanel == null)
            {
                Logger.LogError("GameUI - MISSING PAUSE PANEL", "red");
            }
            else
            {
                // The pause panel always starts hidden; SetPause is what shows it.
                pausePanel.gameObject.SetActive(false);
            }

            // Score view
			if (scoreView == null) {
				Logger.LogWarning(this + ": MISSING SCORE SCRIPT", "#ff5000ff");
			}

            /// Victory view
            if (victoryWidget == null)
            {
                Logger.LogError("GameUI - MISSING VICTORY WIDGET", "red");
            }
            else
            {
                victoryWidget.gameObject.SetActive(false);
            }

            // If the scene has an intro, we hide the Game HUD
            var introScript = FindObjectOfType<IntroScript>();
			// When the scene has an intro, the HUD starts inactive. ShowGameUI turns it back on
			// later. If hudView is unassigned here, this line throws.
			if (introScript != null) {
			
				// We hide the HUD
				hudView.gameObject.SetActive (false);
			}

            // We hide all timers
            DisplayTimers(false);

        }

        /// Start
        public void Start()
        {
            // Runs after every Awake, so the HUD begins hidden until ShowGameUI is called.
            HideGameGUI();
        }

        /// Display
        public void DisplayTimers(bool show)
        {
            if (timersView != null)
            {
                timersView.SetActive(show);
            }
        }

        public void DisplayPerformances(bool show)
        {
            if (performancesView != null)
            {
                performancesView.SetActive(show);
            }
        }

        /// <summary>
        /// Plays the starter animation if possible
        /// </summary>
        public void StartIntro()
        {
            if (starterView == null)
            {
                Logger.LogWarning("GameUI: Missing `GameUIStartWidget`.", "#ff5000ff");
                return;
            }

            starterView.Play();
        }

        /// General UI
        /// <summary>
        /// Shows the pause panel
        /// </summary>
        public void SetPause()
        {
            if (pausePanel == null) {
				return;
			}

            // The HUD is hidden before the pause panel appears so the two never show together.
            // This throws if pausePanel has no PausePanel component.
            HideGameGUI();
            pausePanel.SetActive(true);
            pausePanel.GetComponent<PausePanel>().Show();
        }

        /// <summary>
        /// When the pause UI leaves
        /// </summary>
        public void DismissPause()
        {
            if (pausePanel == null) {
				return;
			}

            // Hide panel
            pausePanel.GetComponent<PausePanel>().Hide();

            /// Show game UI
            ShowGameUI(0.25f);
        }

        /// <summary>
        /// Hides the game UI elements
        /// </summary>
        public void HideGameGUI()
        {

            // Game GUI
            if (hudView != null && hudView.gameObject.activeInHierarchy)
            {
                hudView.Hide();
            }
        }

        /// <summary>
        /// Displays the game UI elements
        /// </summary>
        public void ShowGameUI(float delay = 0f)
        {
			// A global switch: while DoNotDisplay is true, every request to show the HUD is
			// ignored, including the one after unpausing.
			if (DoNotDisplay) {
				return;
			}

            // Game GUI
            if (hudView != null)
            {

                // The HUD object is activated before Show, because Awake may have left it inactive
                // for an intro.
                hudView.gameObject.SetActive(true);
                hudView.Show(delay);

                // The show sound is muted in cinema mode, since the HUD elements are about to be
                // hidden again.
                if (!GameSettings.CinemaMode) {
                    SoundsBank.PlayOneShot(SoundsList.UIShowHUD, hudView.transform);
                }

                // Cinema mode
                SetCinemaMode();
            }
        }
		
        /// <summary>
        /// Hides the game UI score
        /// </summary>
		public void HideScore() {
			
			if (hudView != null) {
				hudView.IgnoreScore = true;
			}
		}

        /// <summary>
        /// Cinema mode
        /// </summary>
        public void SetCinemaMode()
        {
            // Turning on
            
            // The states are captured only on the first call with cinema on (later calls, e.g. from
            // ShowGameUI after a pause, would save the hidden states), and dropped when it turns off.
            bool capture = cinemaPreviousStates.Count == 0;
            if (GameSettings.CinemaMode) {
                Logger.Log("GAME - Cinema mode ON", "default");
            } else {
                Logger.Log("GAME - Cinema mode OFF", "default");
            }

            // Parsing objects
            foreach (GameObject o in hideInCinema) {

                // Every entry, null ones included, saves a state, so the saved states stay in line
                // with their list positions.
                if (capture && GameSettings.CinemaMode) {
                    cinemaPreviousStates.Add(o != null && o.activeInHierarchy);
                }

                if (o != null) {
                    if (GameSettings.CinemaMode) {
                        o.SetActive(false);
                    } else {
                        // The saved state is looked up by list position. If the same object
                        // appears twice, IndexOf returns its first position both times, the state
                        // it had before it was hidden.
                        int index = hideInCinema.IndexOf(o);
                        // Guards against turning cinema mode off without a matching turn-on, for
                        // example on the first ShowGameUI with the mode already off.
                        if (index < cinemaPreviousStates.Count) {
                            o.SetActive(cinemaPreviousStates[index]);
                        }
                    }
                }
            }

            if (!GameSettings.CinemaMode) {
                cinemaPreviousStates.Clear();
            }
        }

        /// <summary>
        /// Reset score 
        /// </summary>
        public void ResetScore()
        {
			if (scoreView != null)
            {
				scoreView.Reset ();
			}
		}

        /// Effects
        /// <summary>
        /// Shows the timer and updates the value
        /// </summary>
        public void SetTimerValue(float time)
        {
            if (timersView != null && timerLabel != null)
            {
                // Setting the timer also makes the timer container visible if it was hidden.
                if (!timersView.activeInHierarchy)
                {
                    timersView.SetActive(true);
                }
				// Formats as mm:ss. For example, 125.7 seconds gives 02:05. Minutes are not
				// capped, so 6000 seconds shows as 100:00.
				var minutes = Mathf.Floor (time / 60);
				var seconds = Mathf.Floor (time % 60);
				timerLabel.text = minutes.ToString ("00") + ":" + seconds.ToString ("00");
            }
            else
            {
                Logger.LogError("Missing GameUI Timer view and/or label...", "red");
            }
        }

        /// Bonus picker
		public BonusWidget ShowBonusPickerUI(BonusScript bonusScript) {
            return null;
		}

		public void HideBonusPickerUI ()
		{
		}

        #region Victory

        /// <summary>
        /// Shows victory view
        /// </summary>
        public void ShowVictory()
        {
            if (victoryWidget != null)
            {
                victoryWidget.gameObject.SetActive(true);
                victoryWidget.Show();
            }
        }

        /// <summary>
        /// Hides victory view
        /// </summary>
        public void HideVictory()
        {
            if (victoryWidget != null)
            {
                // The object is deactivated only once the hide animation reports that it has
                // finished.
                victoryWidget.Hide(() =>
                {
                    victoryWidget.gameObject.SetActive(false);
                });
            }
        }

        #endregion
        
        /// Player can pause
        public bool BlockPlayerPause {
            get;
            set;
        }
    }

}
