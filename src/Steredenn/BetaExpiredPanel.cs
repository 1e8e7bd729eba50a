/*
 * Quits the application when the active InControl device's Action1 button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;

namespace Fenrirex.Steredenn
{
	public class BetaExpiredPanel : MonoBehaviour
	{
		public void Update()
		{
			if (InputManager.ActiveDevice.Action1.WasPressed)
			{
				Application.Quit();
			}
		}
	}
}
