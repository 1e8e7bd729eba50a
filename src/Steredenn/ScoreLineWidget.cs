/*
 * Fills one leaderboard row with an entry's rank, name, points and avatar, tints the current
 * player's row with a fixed highlight colour, and shows a selector when the row is selected. The
 * avatar follows the entry's OnAvatarLoaded event until the row gets another entry or is
 * destroyed.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ScoreLineWidget : MonoBehaviour
	{
		public UILabel rank;
		public UI2DSprite avatar;
		public UILabel player;
		public UILabel points;
		
		public UISprite selector;

		public LeaderboardEntry Score { get; private set; }

		private static readonly Color SELECTED_COLOR = new Color (0.929f, 0.576f, 0.003f); 

		public void Awake ()
		{
			Select (false);
		}

		public void OnDestroy ()
		{
			Clean ();
		}

		/// <summary>
		/// Unhooking the old entry stops a later avatar load from overwriting this row after it
		/// shows another score or is gone.
		/// </summary>
		private void Clean ()
		{
			if (Score != null) {
				Score.OnAvatarLoaded -= SetAvatar;
				Score = null;
			}
		}

		public void SetScore (LeaderboardEntry score, bool isCurrentUser)
		{
			Clean ();
			
			// Rank 7 shows as #007; 1234 points show with the culture's group separator, such as
			// 1,234.
			Score = score;
			
			// Position
			rank.text = "#" + score.rank.ToString ("000");
			
			// Player name
			player.text = score.name;
			
			// Nb points
			points.text = string.Format ("{0:n0}", score.points);
			
			// Avatar
			score.OnAvatarLoaded += SetAvatar;
			// Uses the avatar already loaded, if any; a null one leaves the current sprite until
			// the event delivers one.
			SetAvatar (score.Avatar);
			
			SetColor (isCurrentUser ? SELECTED_COLOR : Color.white);
		}
		
		public void Select (bool isSelected)
		{
			if (selector != null) {
				selector.gameObject.SetActive (isSelected);
			}
		}

		private void SetColor (Color color)
		{
			rank.color = color;
			player.color = color;
			points.color = color;
		}

		private void SetAvatar (Sprite a)
		{
			if (a != null && avatar != null) {
				avatar.sprite2D = a;
			}

			// The avatar is drawn with a negative vertical scale, however often this is called.
			avatar.transform.localScale = new Vector3 (avatar.transform.localScale.x, - Mathf.Abs (avatar.transform.localScale.y), avatar.transform.localScale.z);
		}
	}
}
