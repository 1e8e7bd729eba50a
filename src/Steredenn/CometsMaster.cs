/*
 * Picks one random spawn point on the scrolling trigger's top, bottom or right edge, plus a rain
 * direction, then copies both to every CometLauncherScript among its children.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public sealed class CometsMaster : MonoBehaviour {
	    void Start() {
            Vector2 spawnSource = Vector2.zero;
            // The result of GameRandom.Range(0, 2) chooses between a point on the top or bottom
            // edge (x from 1.5 to xMax) and a point on the right edge.
            if (GameRandom.Range(0, 2) < 1) {
                spawnSource.x = GameRandom.Range(1.5f, PlayerScript.Scrolling.Trigger.xMax);
                if (GameRandom.Range(0, 2) < 1) {
                    spawnSource.y = PlayerScript.Scrolling.Trigger.yMin;
                } else {
                    spawnSource.y = PlayerScript.Scrolling.Trigger.yMax;
                }
            } else {
                spawnSource.y = GameRandom.Range(PlayerScript.Scrolling.Trigger.yMin, PlayerScript.Scrolling.Trigger.yMax);
                spawnSource.x = PlayerScript.Scrolling.Trigger.xMax;
            }
            Vector2 rainDirection = new Vector2(-1,0);
            PlayerScript player = PlayerManagerScript.Player1;
            if (player != null) {
                // Rain aims from the spawn point toward the origin. For example, a spawn at (4,0)
                // gives (-1,0). With no player, it stays pointing left.
                rainDirection = -spawnSource;
                rainDirection.Normalize();
            }
            CometLauncherScript[] launchers = GetComponentsInChildren<CometLauncherScript>();
            foreach (CometLauncherScript launcher in launchers) {
            	launcher.spawnSource = spawnSource;
				launcher.rainDirection = rainDirection;
			}
	    }
    }   
}
