/*
 * Wraps a ScoreTableWidget with a friends-only filter and a load mode, reloading the table
 * whenever either changes and passing page and row moves through to it.
 */
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
	public class ScoreWidget : MonoBehaviour
	{
		public ScoreTableWidget lines;
		public Action OnLinesLoading;
		public Action OnLinesLoadingComplete;

		private bool mustDisplayFriendsOnly;
		private ScoreLoadMode scoreLoadMode;

		private void Start ()
		{
			// Subscribed in Start, which runs once, so re-enabling doesn't add these relays of the
			// table's loading events again.
			lines.OnLoading += () => EventEx.Raise(OnLinesLoading);
			lines.OnLoadingComplete += () => EventEx.Raise(OnLinesLoadingComplete);
		}

		public void OnEnable ()
		{
			// Every enable returns to the player-centred mode but keeps the friends filter from
			// before.
			scoreLoadMode = ScoreLoadMode.FromPlayer;
			UpdateContent ();
		}
		
		/// <summary>
		/// True in TopScores mode, where pages open at the top of the board.
		/// </summary>
		public bool IsFocusOnFirst ()
		{
			return scoreLoadMode == ScoreLoadMode.TopScores;
		}
		
		public bool IsFriendsOnly ()
		{
			return mustDisplayFriendsOnly;
		}
		
		public void ToggleFriendsOnly ()
		{
			mustDisplayFriendsOnly = !mustDisplayFriendsOnly;
			UpdateContent ();
		}
		
		public ScoreLoadMode GetLoadMode ()
		{
			return scoreLoadMode;
		}
		
		public void SwapLoadMode ()
		{
			if (scoreLoadMode == ScoreLoadMode.TopScores) {
				scoreLoadMode = ScoreLoadMode.FromPlayer;
			} else {
				scoreLoadMode = ScoreLoadMode.TopScores;
			}
			UpdateContent ();
		}
		
		public void ShowPreviousResult ()
		{
			lines.PreviousResult();
		}
		
		public void ShowNextResult ()
		{
			lines.NextResult();
		}
		
		public void ShowPreviousPage ()
		{
			lines.PreviousPage();
		}
		
		public void ShowNextPage ()
		{
			lines.NextPage();
		}

		public bool HasPrevious { get { return lines.HasPreviousPage; } }
		public bool HasNext { get { return lines.HasNextPage; } }

		public void ShowDetails ()
		{
			lines.ShowResultProfile();
		}

		public void UpdateContent ()
		{
			lines.LoadScores (mustDisplayFriendsOnly, scoreLoadMode);
		}


	}
}
