/*
 * Switches a button between a locked and an unlocked look. Locked limits the main label to one
 * line, dims it to 0.35 alpha, shows the unlock label and disables every UIButton on the object;
 * unlocked undoes each of these.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	[RequireComponent(typeof(UIButton))]
	public class ButtonUnlockWidget : MonoBehaviour {
		public UILabel mainLabel;
		public UILabel unlockLabel;

		public void Unlock(bool isUnlocked) {
			if (isUnlocked) {
				this.SetUnlocked();
			} else {
				this.SetLocked();
			}
		}

		public void SetUnlocked() {
			// A maxLineCount of 0 removes the one-line limit that SetLocked applies.
			this.mainLabel.maxLineCount = 0;
			this.unlockLabel.gameObject.SetActive(false);
			this.EnableButtons(true);
			this.mainLabel.alpha = 1f;
			this.unlockLabel.alpha = 0.5f;
		}

		public void SetLocked() {
			this.mainLabel.maxLineCount = 1;
			this.unlockLabel.gameObject.SetActive(true);
			this.EnableButtons(false);
			this.mainLabel.alpha = 0.35f;
			this.unlockLabel.alpha = 0.5f;
		}

		private void EnableButtons(bool isEnabled) {
			// GetComponents, not GetComponent, so every UIButton on this object is toggled.
			foreach (UIButton button in this.GetComponents<UIButton>()) {
				button.isEnabled = isEnabled;
			}
		}
	}
}
