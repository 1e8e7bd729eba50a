/*
 * Shows which kinds of required win condition a challenge has, with one icon per condition type.
 * Display first dims all six icons to 0.25 alpha, then raises the icon for each non-optional
 * condition to full alpha.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(UIWidget))]
	public class ChallengeTagsWidget : MonoBehaviour {

		public UISprite survive;
		public UISprite clock;
		public UISprite score;
		public UISprite destruction;
		public UISprite precision;
		public UISprite munition;

		public void Display(Challenge challenge) {
			// Dimming comes first; without it, icons lit by an earlier Display call would stay
			// lit.
			this.DisableAllTags();
			foreach (ChallengeEndCondition condition in challenge.winConditions) {
				if (condition.optional) {
					continue;
				}
				// Several conditions of the same type set the same icon again, with no further
				// effect.
				this.EnableTag(condition.type);
			}
		}

		private void DisableAllTags() {
			this.survive      .alpha = 0.25f;
			this.clock        .alpha = 0.25f;
			this.score        .alpha = 0.25f;
			this.destruction  .alpha = 0.25f;
			this.precision    .alpha = 0.25f;
			this.munition     .alpha = 0.25f;
		}

		private void EnableTag(ChallengeEndConditionType condition) {
			UISprite sprite = this.GetSprite(condition);
			if (sprite != null) {
				sprite.alpha = 1f;
			}
		}

		private UISprite GetSprite(ChallengeEndConditionType condition) {
			switch (condition) {
				case ChallengeEndConditionType.RemainingHP  : return this.survive;
				case ChallengeEndConditionType.Time         : return this.clock;
				case ChallengeEndConditionType.Score        : return this.score;
				case ChallengeEndConditionType.EnemiesKilled: return this.destruction;
				case ChallengeEndConditionType.EnemiesMissed: return this.precision;
				case ChallengeEndConditionType.Shots        : return this.munition;
			}
			// A type with no icon returns null, and EnableTag ignores it.
			return null;
		}
	}
}
