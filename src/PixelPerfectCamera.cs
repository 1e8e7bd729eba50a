using UnityEngine;

namespace Fenrirex {
	/// <summary>
	/// Place this script on the main camera to set the orthographic size to the right value.
	/// 
	/// 1 = 1 Unity Unit (= 1 meter)
	/// 100 px = 1 Unit
	/// Screen.height = Unity Units
	/// Orthographic size = Screen.height / 100 / 2
	/// 
	/// This is only working if Unity Editor is in a 1 to 1 game view.
	/// </summary>
	public class PixelPerfectCamera : MonoBehaviour {
		
		void Start () {
			Logger.Log("Screen resolution: " + Screen.width + "x" + Screen.height, "default");
			// For example, a screen 1080 pixels tall gives a size of 5.4: 10.8 units of view
			// height at 100 pixels per unit.
			Camera.main.orthographicSize = (Screen.height / 100f) / 2;
		}
	}
}
