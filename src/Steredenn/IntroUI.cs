using UnityEngine;
using Fenrirex;
using InControl;

namespace Fenrirex.Steredenn
{
	/// <summary>
	/// Start screen controller. It shows the credits first, and any input skips them to the menu,
	/// or to the tutorial if the tutorial has not been done.
	/// </summary>
	public class IntroUI : MonoBehaviour
	{
		/// Credits
		public IntroPanel credits;
		
		/// Start
		public StartPanel menu;

		/// <summary>
		/// True only while the credits are waiting for the skip input. It is cleared after the
		/// first skip so repeated input does nothing.
		/// </summary>
		private bool areCreditsFirstResponder;

		void Start()
		{
			MusicPlayer.PlayMenuMusic();

			// Do we restore sub view
			if (StartPanel.ShouldRestoreSubView()) {

				// Menu is active
				menu.gameObject.SetActive (true);

			} else {

				// We show credits
				credits.gameObject.SetActive(true);
				credits.Show();

				// Then the menu after
				menu.gameObject.SetActive(false);

				/// Any input skips the credits
				areCreditsFirstResponder = true;
				// The next input assigns player 1 and also acts as the skip. The flag stops the
				// callback from running the skip a second time.
				PlayerManagerScript.AssignNextInputToPlayer (1, true, false, (d) => {

					// If this player can do that
					if (areCreditsFirstResponder)
					{
						/// We play the sound
						SoundsBank.PlayOneShot(SoundsList.UIButtonClick, transform);

						// Vibrate the device
						var rumbler = FindObjectOfType<Rumbler>();
						if (rumbler != null)
						{
							// Vibrates the device that is active at the moment of the skip, not
							// necessarily the device that was assigned.
							rumbler.Vibrate(InputManager.ActiveDevice, 0.5f, 0.5f, 1f);
						}
						
						// Close credits
						HideCredits();
						
						areCreditsFirstResponder = false;
					}

				});

			}
		}
		
		public bool IsCreditsActive
		{
			get
			{
				return credits.gameObject.activeInHierarchy;
			}
		}

		public bool IsMenuActive
		{
			get
			{
				return menu.gameObject.activeInHierarchy;
			}
		}
		
		private void HideCredits()
		{
			// If credits are ON
			if (IsCreditsActive)
			{
				// The menu appears only after the credits' hide animation has finished.
				credits.Hide(() =>
				{
					credits.gameObject.SetActive(false);
					ShowMenu();
				});
			}
			else
			{
				ShowMenu();
			}
		}

		private void ShowMenu()
		{
			// If tutorial has not been done
			if (!GameSaveHandler.Save.game.tutorialDone)
			{
				// A player who has not done the tutorial never sees the menu: the screen fades to
				// black, the music stops, and the Tutorial scene loads.
				ScreenFader.Fade(FadeMode.FadeOut, 1f, Color.black, false, () => {
					MusicPlayer.Stop();
					UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
				});
			}
			else
			{
				menu.gameObject.SetActive(true);
				menu.Show();
			}
		}
	}
}
