using UnityEngine;

namespace Fenrirex.Steredenn
{
    [RequireComponent(typeof(UILabel))]
	public class BestScoreWidget : MonoBehaviour
	{
        private UILabel bestScoreLabel;

		private void OnEnable ()
		{
            if (bestScoreLabel == null)
                bestScoreLabel = GetComponent<UILabel>();
            if (bestScoreLabel != null) {
                // The label is filled asynchronously when the service answers. An entry of 42
                // points shows as 000000042; a player with no score on the board gets null, shown
                // as 000000000.
                GameServices.LeaderboardService.GetBestScoreForCurrentUser((s) => {
                    bestScoreLabel.text = (s != null ? s.points : 0).ToString("000000000");
                }); 
            }
		}
	}
}
