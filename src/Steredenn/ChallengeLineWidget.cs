/*
 * Shows one challenge as a list line. The line has a completed or not-completed status sprite, a
 * text summary of starting weapons, starting HP and required win conditions, and the condition
 * icons drawn by ChallengeTagsWidget. Selecting a line activates and triggers its SelectorWidget;
 * Awake deselects, so each line starts unselected.
 */
using System.Text;
using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(UIWidget))]
	public class ChallengeLineWidget : MonoBehaviour {
		[Header("Selector")]
		public SelectorWidget     selector;
		[Header("Status")]
		public UISprite           statusOnSprite;
		public UISprite           statusOffSprite;
		[Header("Labels")]
		public UILabel            contentLabel;
		[Header("Tags")]
		public ChallengeTagsWidget tags;

		public void Awake() {
			this.Deselect();
		}

		public void Display(Challenge challenge, ChallengeResult result) {
			// The two sprites are exact opposites. A null result counts as not completed, so only
			// the off sprite shows.
			this.statusOnSprite.gameObject.SetActive(result != null && result.completed);
			this.statusOffSprite.gameObject.SetActive(result == null || !result.completed);
			this.contentLabel.text = this.ConvertData(challenge);

			this.tags.Display(challenge);
		}
		
		public void Select() {
			this.selector.gameObject.SetActive(true);
			this.selector.Trigger();
		}

		public void Deselect() {
			this.selector.gameObject.SetActive(false);
		}
		
		public string ConvertData(Challenge challenge) {
			StringBuilder line = new StringBuilder();
			// A weapon set to None adds nothing. Each weapon that is present is followed by " - ",
			// so the HP value always ends the first line.
			line.Append(challenge.startWeapon1 == WeaponEnum.None ? string.Empty : challenge.startWeapon1.ToString().ToUpper() + " - ");
			line.Append(challenge.startWeapon2 == WeaponEnum.None ? string.Empty : challenge.startWeapon2.ToString().ToUpper() + " - ");
			// For example, with only the first weapon set and 3 HP, the first line is that
			// weapon's name in capitals, then " - ", then "3HP" and a newline.
			line.Append(challenge.startHp + "HP\n");
			foreach (ChallengeEndCondition condition in challenge.winConditions) {
				// Optional conditions are left out of the text, just as ChallengeTagsWidget leaves
				// them out of the icons.
				if (condition.optional) {
					continue;
				}
				// Each condition is wrapped in literal square brackets, with the [F2A400] and [-]
				// colour tags around the inner text. For example, a Score condition with
				// GreaterOrEqual and 5000 shows as [SCORE >= 5000].
				line.Append("[");
				line.Append("[F2A400]");
				line.Append(this.ConvertChallengeType(condition.type).ToUpper());
				line.Append(" ");
				line.Append(this.ConvertChallengeOperator(condition.op).ToUpper());
				line.Append(" ");
				line.Append(condition.value);
				line.Append("[-]");
				line.Append("] ");
			}
			// Trim removes the space after the last condition. When there is no required
			// condition, it removes the trailing newline instead.
			return line.ToString().Trim();
		}
		
		public string ConvertChallengeType(ChallengeEndConditionType type) {
			switch (type) {
				case ChallengeEndConditionType.RemainingHP  : return "HP";
				case ChallengeEndConditionType.Time         : return "Time";
				case ChallengeEndConditionType.Score        : return "Score";
				case ChallengeEndConditionType.EnemiesKilled: return "Destroy";
				case ChallengeEndConditionType.EnemiesMissed: return "Miss";
				case ChallengeEndConditionType.Shots        : return "Shot";
			}
			// A type that is not listed returns an empty string, leaving only the operator and the
			// value inside the brackets.
			return string.Empty;
		}
		
		public string ConvertChallengeOperator(ChallengeEndConditionOperator op) {
			switch (op) {
				case ChallengeEndConditionOperator.Equal          : return "=";
				case ChallengeEndConditionOperator.Different      : return "!=";
				case ChallengeEndConditionOperator.Less           : return "<";
				case ChallengeEndConditionOperator.LessOrEqual    : return "<=";
				case ChallengeEndConditionOperator.Greater        : return ">";
				case ChallengeEndConditionOperator.GreaterOrEqual : return ">=";
			}
			return string.Empty;
		}
	}
}
