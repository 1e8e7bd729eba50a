/*
 * Extension that maps each upgrade class to its fixed display color.
 */
using UnityEngine;

public static class UpgradeClassEx
{
	public static readonly Color COLOR_OFFENSE = new Color(1f,0.341f,0.341f);
	public static readonly Color COLOR_DEFENSE = new Color(0.941f,0.788f,0.152f);
	public static readonly Color COLOR_TECH    = new Color(0.176f,0.439f,0.905f);
	public static readonly Color COLOR_SCORE   = new Color(0.592f,0.788f,0.184f);

	public static Color GetColor(this UpgradeClass u)
	{
		switch(u)
		{
			case UpgradeClass.Offense:
				return COLOR_OFFENSE;
			case UpgradeClass.Defense:
				return COLOR_DEFENSE;
			case UpgradeClass.Tech:
				return COLOR_TECH;
			case UpgradeClass.Score:
				return COLOR_SCORE;
		}

		// Any value other than the four listed classes gets black.
		return Color.black;
	}
}
