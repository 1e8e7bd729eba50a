using UnityEngine;

namespace Fenrirex.Steredenn {
	public class GameUIEventWidget : MonoBehaviour {
		[Header("Event")]
		public UIWidget view;
		public GameUIBlockWidget block;
		public UILabel typeLabel;
		public UILabel bonusLabel;

		private bool initialized;

		/// <summary>
		/// Change may already have run before Awake; in that case it is not reset to empty.
		/// </summary>
		public void Awake() {
			// Prefab settings permit the parent to listen the load of this script.
			// This issue can produce a serie of changes due to HUD features.
			if (!this.initialized) {
				this.Change(string.Empty, 0);
			}
		}
		
		/// <summary>
		/// An empty or null type hides the event view. With DoNotDisplay, a filled type activates
		/// the view but sets no text, and the widget does not count as initialized.
		/// </summary>
		public void Change(string type, float bonus) {
			bool isTypeFilled = !string.IsNullOrEmpty(type);
			this.view.gameObject.SetActive(isTypeFilled);

			if (isTypeFilled) {
				if (GameUI.DoNotDisplay) {
					return;
				}
				this.block     .Show();
				this.typeLabel .text = type.ToUpper();
				this.bonusLabel.text = this.ConvertBonus(bonus);
			}
			
			this.initialized = true;
		}

		/// <summary>
		/// The bonus is a multiplier, so for example 1.25 gives "+25%", and 1.05 gives "+05%"
		/// because of the two-digit format.
		/// </summary>
		private string ConvertBonus(float value) {
			return "+" + ((value - 1) * 100).ToString("00") + "%";
		}		
	}
}
