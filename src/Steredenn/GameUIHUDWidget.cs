/*
 * Staggers the appearance of the HUD blocks. Show waits an optional delay, then reveals health and
 * global score, then cooldown and wave score 0.15 s later, then the two weapon blocks at 0.1 s and
 * 0.05 s intervals. Hide drops every block at once. Both stop any running sequence first, so a
 * later call cuts an earlier one short. IgnoreScore keeps both score blocks hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class GameUIHUDWidget : MonoBehaviour {

		[Header("Blocks")]
		public GameUIBlockWidget healthBlock;
		public GameUIBlockWidget cooldownBlock;
		public GameUIBlockWidget firstWeaponBlock;
		public GameUIBlockWidget secondWeaponBlock;
		public GameUIBlockWidget globalScoreBlock;
		public GameUIBlockWidget waveScoreBlock;

		public bool IgnoreScore { get; set; }
		
		public void Show(float delay = 0f) {
			// StartCoroutine fails on an inactive object, so Show does nothing in that case. Hide
			// has no such check.
			if (this.gameObject.activeInHierarchy) {
				this.StopAllCoroutines();
				this.StartCoroutine(this.AnimateForward(delay));
			}
		}

		public void Hide() {
			this.StopAllCoroutines();
			this.StartCoroutine(this.AnimateReverse());
		}

		private IEnumerator AnimateForward(float delay) {
			// The score blocks are hidden before the delay, so blocks left shown by an earlier
			// Show go away at once.
			if (this.IgnoreScore) {
				this.Display(this.waveScoreBlock, false);
				this.Display(this.globalScoreBlock, false);
			}
			
			yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(delay));
			this.Display(this.healthBlock, true);
			
			if (!this.IgnoreScore) {
				this.Display(this.globalScoreBlock, true);
			}
			
			yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.15f));
			this.Display(this.cooldownBlock, true);
			if (!this.IgnoreScore) {
				this.Display(this.waveScoreBlock, true);
			}

			yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.1f));
			this.Display(this.firstWeaponBlock, true);

			yield return this.StartCoroutine(CoroutineUtils.WaitForRealSeconds(0.05f));
			this.Display(this.secondWeaponBlock, true);
			yield return null;
		}

		private IEnumerator AnimateReverse() {
			this.Display(this.waveScoreBlock, false);
			this.Display(this.globalScoreBlock, false);
			this.Display(this.secondWeaponBlock, false);
			this.Display(this.firstWeaponBlock, false);
			this.Display(this.cooldownBlock, false);
			this.Display(this.healthBlock, false);
			yield return null;
		}

		private void Display(GameUIBlockWidget block, bool show) {
			// Null or inactive blocks are skipped, so any block field may be left unassigned.
			if (block != null && block.gameObject.activeInHierarchy) {
				if (show) {
					block.Show();
				} else {
					block.Hide();
				}
			}
		}
	}
}
