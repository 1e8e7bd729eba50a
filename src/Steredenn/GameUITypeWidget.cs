/*
 * Shows a banner naming the current wave type. Change sets a localised upper-case label and a
 * colour: Boss and Labyrinth have their own, and every other type counts as a destroy wave. Show
 * then reveals the block and hides it again after DURATION (3.5 s). Hide cancels a pending
 * auto-hide, and Replay hides the banner and shows it again after DELAY. Nothing is shown while
 * GameUI.DoNotDisplay is set.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class GameUITypeWidget : MonoBehaviour {
		public const float DELAY = 0.75f;
		public const float DURATION = 3.5f;

		private static readonly Color COLOR_DESTROY = new Color(0.929f, 0.576f, 0.003f);
		private static readonly Color COLOR_DODGE = new Color(0.003f, 0.631f, 0.929f);
		private static readonly Color COLOR_BOSS = new Color(1, 0.341f, 0.341f);
		
		[Header("Type")]
		public GameUIBlockWidget block;
		public UILabel typeLabel;
		public UILabel infoLabel;
		
		public void Change(ScoreWaveType type) {
			this.typeLabel.text = this.GetWaveType(type);
			this.typeLabel.color = this.GetColorType(type);
			this.Show();
		}

		public void Show() {
			if (GameUI.DoNotDisplay) {
				return;
			}
			if (this.block == null) {
				return;
			}
			if (!this.gameObject.activeInHierarchy) {
				return;
			}
			
			// Stopping coroutines first cancels the previous auto-hide timer, so each Show gets
			// its full 3.5 s.
			this.StopAllCoroutines();
			this.block.Show();
			this.StartCoroutine(Timer.Start(GameUITypeWidget.DURATION, this.block.Hide));
		}

		public void Hide() {
			if (this.block == null) {
				return;
			}
			if (!this.gameObject.activeInHierarchy) {
				return;
			}
			
			// This also cancels a Show still pending from Replay.
			this.StopAllCoroutines();
			this.block.Hide();
		}

		public void Replay() {
			this.Hide();
			// When the timer fires, Show checks DoNotDisplay and whether the object is active
			// again.
			this.StartCoroutine(Timer.Start(GameUITypeWidget.DELAY, this.Show));
		}

		private Color GetColorType(ScoreWaveType type) {
			Color color;
			switch (type) {
				case ScoreWaveType.Boss     : { color = COLOR_BOSS; break; }
				case ScoreWaveType.Labyrinth: { color = COLOR_DODGE; break; }
				// Any type other than Boss and Labyrinth uses the destroy colour and label.
				default                     : { color = COLOR_DESTROY; break; }
			}
			return color;
		}
		
		private string GetWaveType(ScoreWaveType type) {
			string label;
			switch (type) {
				case ScoreWaveType.Boss     : { label = I18n.GetString("HUD_Wave_Boss"); break; }
				case ScoreWaveType.Labyrinth: { label = I18n.GetString("HUD_Wave_Dodge"); break; }
				default                     : { label = I18n.GetString("HUD_Wave_Destroy"); break; }
			}
			return label.ToUpper();
		}
	}
}
