/*
 * Converts Unity frame timing into a multiplier relative to a 60 fps frame. Difficulty comes from
 * the GameDifficulty delegate.
 */
using UnityEngine;

namespace BulletMLLib
{
	public static class GameManager
	{
		public static FloatDelegate GameDifficulty;

		public static float TimeAdapter ()
		{
			// Frame time over one sixtieth of a second, so a 0.0333 s frame gives 2.0 and a 60 fps
			// frame gives 1.0.
			return Time.deltaTime / 0.016666668f;
		}

		public static float FrameAdapter ()
		{
			float framePerSecond = 60f;

			// With vsync on, the monitor refresh rate sets the pace, and a reported 0 falls back
			// to 60. Otherwise a positive target frame rate is used. At 120 Hz this returns 0.5.
			if (QualitySettings.vSyncCount > 0)
			{
				framePerSecond = Screen.currentResolution.refreshRate;

				if (framePerSecond == 0)
					framePerSecond = 60f;
			}
			else if (Application.targetFrameRate > 0)
			{
				framePerSecond = Application.targetFrameRate;
			}

			return 60f / framePerSecond;
		}
	}
}
