/*
 * Binds the score HUD to the ScoreScript found in the scene. Awake subscribes to its events; each
 * handler then counts a label up from the old value to the new one, pulses a scale tween, or pops
 * a wave achievement tag that fades out about two seconds later. Wave type changes reach
 * GameUITypeWidget after its DELAY, and event changes go straight to GameUIEventWidget. Each label
 * has its own IntMutex, so only the newest count-up writes to it and overlapping changes don't
 * make the number jump back and forth.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public class GameUIScoreWidget : MonoBehaviour {
		
		[Header("Score")]
		public UIWidget scoreView;
		public UILabel scoreLabel;
		
		[Header("Wave score")]
		public UIWidget waveView;
		public UILabel waveScoreLabel;
		public UILabel waveMultiplierLabel;
		public UISprite firstTagSprite;
		public UISprite secondTagSprite;
		
		[Header("Wave score scales")]
		public TweenScale waveScoreScale;
		public TweenScale firstTagScale;
		public TweenScale secondTagScale;

		[Header("Widgets")]
		public GameUIEventWidget eventWidget;
		public GameUITypeWidget typeWidget;
		
		private IntMutex mutexGlobalScore = new IntMutex();
		private IntMutex mutexWaveScore = new IntMutex();
		private IntMutex mutexWaveMultiplier = new IntMutex();

		public void Awake() {
			// With no ScoreScript in the scene, FindObjectOfType returns null and the
			// subscriptions below throw.
			ScoreScript score = FindObjectOfType<ScoreScript>();
			score.OnEventChanged         += this.OnEventChanged;
			score.OnWaveScoreChanged     += this.OnWaveScoreChanged;
			score.OnWaveTypeChanged      += this.OnWaveTypeChanged;
			score.OnScoreChanged         += this.OnScoreChanged;
			score.OnComboChanged         += this.OnComboChanged;
			score.OnHealthAchieved       += this.OnHealthAchieved;
			score.OnDestroyAchieved      += this.OnDestroyAchieved;
			score.OnDodgeAchieved        += this.OnDodgeAchieved;
			score.OnBossAchieved         += this.OnBossAchieved;
			this.Reset();
		}

		public void Start() {
			this.typeWidget.Hide();
		}

		public void Reset() {
			this.scoreLabel.text = "0";
			// The wave score starts empty rather than "0", and both tags stay hidden until an
			// achievement shows them.
			this.waveScoreLabel.text = string.Empty;
			this.waveMultiplierLabel.text = "x1";
			this.firstTagSprite.gameObject.SetActive(false);
			this.secondTagSprite.gameObject.SetActive(false);
		}

		private void OnScoreChanged(ScoreScript score) {
			if (!this.gameObject.activeInHierarchy) {
				return;
			}

			// The multiplier is also updated here, as well as in OnComboChanged. Both share one
			// mutex, so whichever call starts last owns the label.
			this.IncrementScoreWithAnimation(this.waveMultiplierLabel, this.mutexWaveMultiplier, score.PreviousCombo, score.Combo, 0.5f, "x");

			// Enabling and resetting before PlayForward restarts the pulse from its start, even if
			// an earlier pulse is still running.
			this.waveScoreScale.enabled = true;
			this.waveScoreScale.ResetToBeginning();
			this.waveScoreScale.PlayForward();
			
			// The wave score text is erased character by character over about 0.25 s while the
			// total counts up.
			TextAnimator.HideTextCharByCharRealtime(this, this.waveScoreLabel, TextAnimator.CalculateIntervalForTime(this.waveScoreLabel.text, 0.25f));

			this.IncrementScoreWithAnimation(this.scoreLabel, this.mutexGlobalScore, score.PreviousTotal, score.Total);
		}

		private void OnWaveScoreChanged(long newScore, long oldScore) {
			this.IncrementScoreWithAnimation(this.waveScoreLabel, this.mutexWaveScore, oldScore, newScore, 0.25f);
		}

		private void OnComboChanged(ScoreScript score) {
			this.IncrementScoreWithAnimation(this.waveMultiplierLabel, this.mutexWaveMultiplier, score.PreviousCombo, score.Combo, 0.5f, "x");
		}

		private void OnWaveTypeChanged(ScoreWaveType type) {
			if (!this.gameObject.activeInHierarchy) {
				return;
			}
			
			// The type banner changes GameUITypeWidget.DELAY (0.75 s) after the event.
			this.StartCoroutine(Timer.Start(GameUITypeWidget.DELAY, () => {
				this.typeWidget.Change(type);
			}));
		}

		private void OnEventChanged(float bonus, string eventName) {
			this.eventWidget.Change(eventName, bonus);
		}

		private void OnHealthAchieved() {
			this.AnimateTag(this.firstTagSprite, this.firstTagScale);
		}

		private void OnDestroyAchieved() {
			this.AnimateSecondTag("Wave_Destroy");
		}

		private void OnDodgeAchieved() {
			this.AnimateSecondTag("Wave_Dodge");
		}

		private void OnBossAchieved() {
			this.AnimateSecondTag("Wave_Boss");
		}

		private void AnimateSecondTag(string tagName) {
			this.secondTagSprite.spriteName = tagName;
			this.AnimateTag(this.secondTagSprite, this.secondTagScale);
		}
		
		private void AnimateTag(UISprite tag, TweenScale scale) {
			if (!this.gameObject.activeInHierarchy) {
				return;
			}
			
			tag.gameObject.SetActive(true);
			// Alpha is set back to 1 because an earlier fade may have left it at 0.
			tag.alpha = 1;
			scale.enabled = true;
			scale.ResetToBeginning();
			scale.PlayForward();
			
			// The fade routine is built now but only started by the timer: after 2 s plus the
			// scale tween's delay, alpha goes from 1 to 0 over 0.25 s, and then the tag is
			// deactivated.
			var alphaRoutine = Interpolators.LinearRealtime(1, 0, 0.25f,
				step => tag.alpha = step,
				() => tag.gameObject.SetActive(false)
			);
			
			this.StartCoroutine(Timer.StartRealtime(2f + scale.delay, () => this.StartCoroutine(alphaRoutine)));
		}

		private void IncrementScoreWithAnimation(UILabel label, IntMutex mutex, long before, long after, float duration = 0.5f, string prefix = "") {
			if (!this.gameObject.activeInHierarchy || label == null) {
				return;
			}
			// Each call stamps the mutex with the current frame number, and the step callback
			// writes only while the stamp still matches. For example, a count from 0 to 500
			// started at frame 100 stops writing once a change at frame 110 stamps 110. Two calls
			// in the same frame share a stamp, and both keep writing.
			var currentFrame = Time.frameCount;
			mutex.Value = currentFrame;
			this.StartCoroutine(Interpolators.Linear(before, after, duration, step => {
				if (mutex.Value == currentFrame) {
					// The interpolated value is cut to a whole number before display, so 249.7
					// shows as 249.
					label.text = prefix + (long) step;
				}
			}));
		}
		
		/// <summary>
		/// Holds the frame stamp by reference, so the step lambdas and later calls read the same
		/// value; it does no locking.
		/// </summary>
		private class IntMutex {
			public int Value { get; set; }
		}
	}
}
