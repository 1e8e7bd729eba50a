/*
 * Displays one page of leaderboard entries as rows cloned from a hidden model row, with a movable
 * selection among them. A load first asks the leaderboard service for the player's best score,
 * which gives the player's rank and, when a reset is due, the starting page. It then requests that
 * page's range and builds a row for each returned entry. Replies from superseded requests are
 * dropped, and OnLoading and OnLoadingComplete bracket each load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ScoreTableWidget : MonoBehaviour
	{
		[Header ("Line")]
		public GameObject lineModel;

		[Header ("Pager")]
		public int pageCount = 10;
		public int spaceBetweenLines = 30;

		public event Action OnLoading;
		public event Action OnLoadingComplete;

		public bool IsLoading { get; private set; }
		public bool HasPreviousPage { get; private set; }
		public bool HasNextPage { get; private set; }

		private List<GameObject> currentLines = new List<GameObject> ();
		/// <summary>
		/// Index of the selected row within the page; it isn't reset when a new page loads, so the
		/// same row position stays selected.
		/// </summary>
		private int result;
		private int page;
		/// <summary>
		/// Raised on every enable and lowered in Start and after each LoadScores call, so the first
		/// load after a re-enable returns the page to its starting point.
		/// </summary>
		private bool resetScorePage = true;
		private bool previousShowFriends;
		private ScoreLoadMode previousLoadMode;
		private int lastLoadingFrame;

		private void Awake ()
		{
			// Reset score and paging
			result = 0;
			page = 0;
			
			// Check prerequisites
			if (lineModel == null) {
				Logger.LogError (this + ": missing lineModel prefab or object.", "red");
			}
			
			// Hide models
			lineModel.gameObject.SetActive (false);
		}

		private void OnEnable ()
		{
			resetScorePage = true;
		}

		private void Start ()
		{
			resetScorePage = false;
		}

		public void Clean ()
		{
			// Destroy lines
			foreach (GameObject obj in currentLines) {
				if (obj != null) {
					UnityEngine.Object.Destroy (obj);
				}
			}
			currentLines.Clear ();
		}

		/// <summary>
		/// Clamped to 0..pageCount-1 whatever the number of rows shown; ShowResultProfile checks
		/// the row count itself.
		/// </summary>
		public void NextResult ()
		{
			result ++;
			if (result >= pageCount) {
				result = pageCount - 1;
			}
			SelectLine ();
		}

		public void PreviousResult ()
		{
			result --;
			if (result < 0) {
				result = 0;
			}
			SelectLine ();
		}

		public void NextPage ()
		{
			if (IsLoading) {
				// Wait until loading is done before skiping to the next page
				return;
			}
			
			page ++;
			// Reuses the last call's friends flag and mode; with the mode unchanged and no reset
			// pending, the new page number is kept.
			LoadScores (previousShowFriends, previousLoadMode);
		}

		public void PreviousPage ()
		{
			if (IsLoading) {
				// Wait until loading is done before skiping to the previous page
				return;
			}

			page --;
			
			if (page < 0) {
				page = 0;
			}

			LoadScores (previousShowFriends, previousLoadMode);
		}

		public void ShowResultProfile ()
		{
			if (currentLines.Count > result) {
				ScoreLineWidget score = currentLines [result].GetComponent<ScoreLineWidget> ();
				GameServices.UserService.ShowPlayerCard (score.Score.UserIdObject);
			}
		}

		public void LoadScores (bool showFriendsOnly, ScoreLoadMode mode)
		{
			Clean ();

			IsLoading = true;

			if (OnLoading != null) {
				OnLoading ();
			}

			// The page is recomputed only when the mode differs from the last call or a reset is
			// pending.
			bool resetPage = (mode != previousLoadMode) || resetScorePage;

			switch (mode) {
				case ScoreLoadMode.FromPlayer :
					GameServices.LeaderboardService.GetBestScoreForCurrentUser ((bestScore) => {
						int rank = (bestScore != null) ? bestScore.rank : -1;
						if (resetPage) {
							// Opens on the page that holds the player's rank (ranks start at 1).
							// With 10 per page, rank 57 gives page 5 and rank 10 page 0. With no
							// best score, rank -1 gives page 0.
							page = (rank - 1) / pageCount;
						}
						PrepareLoadScores (showFriendsOnly, mode, page, pageCount, rank);
					});
					break;
				case ScoreLoadMode.TopScores :
				default :
					// The best score is fetched here too so that the player's row can be
					// highlighted by rank.
					GameServices.LeaderboardService.GetBestScoreForCurrentUser ((bestScore) => {
						int rank = (bestScore != null) ? bestScore.rank : -1;
						if (resetPage) {
							page = 0;
						}
						PrepareLoadScores (showFriendsOnly, mode, page, pageCount, rank);
					});
					break;
			}

			previousLoadMode = mode;
			previousShowFriends = showFriendsOnly;
			resetScorePage = false;
		}

		private void PrepareLoadScores(bool showFriendsOnly, ScoreLoadMode mode, int page, int pageCount, int bestRank) {
			// Page 2 with 10 per page asks for 10 entries starting at index 20.
			int start = page * pageCount;
			int count = pageCount;

			Logger.Log ("HIGHSCORES - Loading " + (showFriendsOnly ? " FRIENDS " : string.Empty) + " " + mode + " from " + start + " TO + " + (start + count), "default");

			LoadScoresInternal (showFriendsOnly, start, count, bestRank);
		}

		private void LoadScoresInternal (bool friends, int start, int count, int playerRank)
		{
			IsLoading = true;
			// Each request is tagged with the frame it starts in. A reply is applied only while no
			// request from a later frame has begun, so answers for a page the user has moved past
			// are discarded.
			lastLoadingFrame = Time.frameCount;
			int localLoadingFrame = lastLoadingFrame;
			
			GameServices.LeaderboardService.Get (start, count, friends, (scores, hasPrevious, hasNext) => {
				
				if (localLoadingFrame == lastLoadingFrame) {
					IsLoading = false;
					
					int idx = 0;
					foreach (LeaderboardEntry line in scores) {
						// The player's row is found by matching ranks; playerRank is -1 when the
						// player has no best score.
						CreateLine (idx, line, line.rank == playerRank);
						idx++;
					}
					
					HasPreviousPage = hasPrevious;
					HasNextPage = hasNext;
					
					if (OnLoadingComplete != null) {
						OnLoadingComplete ();
					}
				}
				
			});
		}

		private void SelectLine ()
		{
			for (int i = 0; i < currentLines.Count; i++) {
				if (currentLines [i] == null) {
					continue;
				}
				ScoreLineWidget widget = currentLines [i].GetComponent<ScoreLineWidget> ();
				if (widget != null) {
					widget.Select (i == result);
				}
			}
		}

		private void CreateLine (int position, LeaderboardEntry line, bool isCurrentUser)
		{
			// Clones share the model's parent and scale, so they lay out in the same space as the
			// model.
			GameObject go = Instantiate(lineModel.gameObject);
			go.SetActive(true);
			
			// Line position
			go.transform.parent = lineModel.transform.parent;
			go.transform.localScale = lineModel.transform.localScale;
			// Each line is placed spaceBetweenLines units below the one before it, starting at the
			// model's position.
			go.transform.localPosition = new Vector2 (lineModel.transform.localPosition.x, lineModel.transform.localPosition.y - (position * spaceBetweenLines));
			ScoreLineWidget widget = go.GetComponent<ScoreLineWidget> ();
			
			// Score of the line
			widget.SetScore(line, isCurrentUser);

			// Selector
			widget.Select (position == result);

			currentLines.Add (go);
		}

	}
}
