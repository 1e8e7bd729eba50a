/*
 * Paged list of all challenges, each shown with its saved result, from which the player launches
 * one. Start pairs every challenge with its result from the save and hands paging and selection to
 * a MultiDirectionTable sized by the number of line widgets. The table's page and item events
 * redraw the visible lines and move the highlight. OnNext hides the panel and launches the
 * selected challenge once hiding completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn
{
	public class ChallengePanel : SlidingPopoverPanel
	{
		private class ChallengeFacade
		{
			public Challenge Data { get; set; }
			public ChallengeResult Result { get; set; }
		}

		[Header("Buttons")]
		public ButtonPadWidget previousButton;
		public ButtonPadWidget nextButton;

		[Header("Labels")]
		public UILabel completedLabel;
		public UILabel pageLabel;

		[Header("Challenges")]
		public List<ChallengeLineWidget> challengeLineWidgets;

		private MultiDirectionTable table;
		private List<ChallengeFacade> challenges = new List<ChallengeFacade>();

		public override void Awake()
		{
			base.Awake();

			RegisterButton(previousButton);
			RegisterButton(nextButton);
		}

		public void Start()
		{
			previousButton.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(false);

			CreateChallengesList();

			// Handlers are attached before RaiseAll so its events reach OnPageChanged and
			// OnItemChanged.
			table = new MultiDirectionTable(challengeLineWidgets.Count, challenges.Count);
			table.OnPageChanged += OnPageChanged;
			table.OnItemChanged += OnItemChanged;
			table.RaiseAll();

			SetCompletedLabel();
		}

		private void ChangeSelection(int i)
		{
			foreach (var widget in challengeLineWidgets)
			{
				widget.Deselect();
			}

			challengeLineWidgets[i].Select();
		}

		private void CreateChallengesList()
		{
			var allChallenges = GetAllChallenges();
			foreach (var c in allChallenges)
			{
				var result = GetChallengeResult(c);
				challenges.Add(new ChallengeFacade
				{
					Data = c,
					Result = result
				});
			}
		}

		private ChallengeResult GetChallengeResult(Challenge c)
		{
			var unlockedChallenges = GetAllUnlockedChallenges();
			foreach (var u in unlockedChallenges)
			{
				// A challenge's result is matched by title; null means it was never played.
				if (c.title == u.challengeId)
				{ return u; }
			}

			return null;
		}

		private List<Challenge> GetAllChallenges()
		{
			return ChallengeBanks.GetChallenges();
		}

		private List<ChallengeResult> GetAllUnlockedChallenges()
		{
			return GameSaveHandler.Save.challenges;
		}

		private void OnPageChanged(int page)
		{
			// Previous shows past the first page and next before the last: with 3 pages, page 0
			// shows only next and page 2 only previous.
			ForcePlayButton(previousButton, page > 0);
			ForcePlayButton(nextButton, page < table.GetNumberOfPages() - 1);

			HideChallengeWidgets();
			// The callback index i is the position within the page and picks the widget; widgets
			// without an item stay hidden from the loop above.
			table.ApplyOnItems(challenges, (c, i) =>
			{
				challengeLineWidgets[i].gameObject.SetActive(true);
				challengeLineWidgets[i].Display(c.Data, c.Result);
			});
			SetPageLabel();
		}

		private void OnItemChanged(int item)
		{
			ChangeSelection(item);
		}

		private void HideChallengeWidgets()
		{
			foreach (var w in challengeLineWidgets)
			{
				w.gameObject.SetActive(false);
			}
		}

		protected override void OnTop()
		{
			table.ChangeItem(UIVerticalDirection.Top);
		}

		protected override void OnBottom()
		{
			table.ChangeItem(UIVerticalDirection.Bottom);
		}

		protected override void OnLeft()
		{
			table.ChangePage(UIHorizontalDirection.Left);
			previousButton.Trigger();
		}

		protected override void OnRight()
		{
			table.ChangePage(UIHorizontalDirection.Right);
			nextButton.Trigger();
		}

		protected override void OnNext()
		{
			// The table's current item is relative to the page, so the absolute index is needed to
			// read challenges.
			var i = table.GetAbsoluteIndexOfCurrentItem();
			var c = challenges[i].Data;
			Hide(() => Challenge.LaunchChallenge(c));
		}

		public void SetPageLabel()
		{
			pageLabel.text = (table.CurrentPage + 1) + "/" + table.GetNumberOfPages();
		}

		private void SetCompletedLabel()
		{
			// Counts results marked completed; a challenge never played has a null result and is
			// not counted, so 3 completed out of 12 gives 3/12 after the label.
			var n = 0;
			foreach (var c in challenges)
			{
				if (c.Result != null && c.Result.completed)
				{ n++; }
			}

			completedLabel.text = I18n.GetString("Challenges_Panel_Completed").ToUpper() + " " + n + "/" + challenges.Count;
		}
	}
}
