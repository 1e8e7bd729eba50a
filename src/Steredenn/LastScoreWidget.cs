/*
 * Puts the points of the latest score into the attached label each time the object is enabled, or
 * ??? when there is none.
 */
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
    [RequireComponent(typeof(UILabel))]
    public class LastScoreWidget : MonoBehaviour
    {
        private UILabel bestScoreLabel;

        private void OnEnable ()
        {
            LeaderboardEntry lastScore = null;
            // A LevelGenerator in the scene takes precedence as the source; only without one is
            // the leaderboard service's last score used.
            LevelGenerator level = UnityEngine.Object.FindObjectOfType<LevelGenerator>();
            if (level != null)
                lastScore = level.LastScore;
            else
                lastScore = GameServices.LeaderboardService.LastScore;

            // Set the score
            if (bestScoreLabel == null)
                bestScoreLabel = GetComponent<UILabel>();
            if (bestScoreLabel != null) {
				if (lastScore != null)
                    bestScoreLabel.text = lastScore.points.ToString();
                else
                    bestScoreLabel.text = "???";
            }
        }
    }
}
