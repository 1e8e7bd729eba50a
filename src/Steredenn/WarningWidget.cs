/*
 * Runs a full-screen warning: black bands slide in, three title lines type out, then everything
 * hides, all on real-time timers. ShowBlackBars activates the widget and records
 * isWarningDisplayed and playSound. Display then shows the title band and types the text. After
 * PAUSE_TIME plus the caller's delay, Dismiss hides the titles, and HIDE_TITLES_DURATION later
 * onComplete runs. HideBlackBars slides the bands out and deactivates the widget after
 * HIDE_BANDS_DURATION. Titles dismissed while the bands are up leave the widget active, so the
 * bands stay visible until HideBlackBars is called.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class WarningWidget : MonoBehaviour
	{
		#region FIELDS

		/// <summary>
		/// All durations are in seconds of real time, so they keep running while game time is
		/// scaled or paused.
		/// </summary>
		const float PAUSE_TIME = 0.5f;
		const float SHOW_BANDS_DURATION = 1f;
		const float SHOW_TITLES_DURATION = 1f;
		const float HIDE_BANDS_DURATION = 1f;
		const float HIDE_TITLES_DURATION = 1f;

		public UISprite topBand;
		public UISprite bottomBand;
		public UISprite titleBand;

		public UILabel h1;
		public UILabel h2;
		public UILabel h3;

		/// <summary>
		/// Found in Awake among the children, and re-laid out after the visible lines change.
		/// </summary>
		UITable titleLayout;
		/// <summary>
		/// Stays null when titleBand is not assigned.
		/// </summary>
		TweenScale scaleTitleBand;

		/// <summary>
		/// Set only by Toggle. Dismiss reads it to decide whether hiding the titles also
		/// deactivates the widget.
		/// </summary>
		bool isWarningDisplayed;
		/// <summary>
		/// Set only by ShowBlackBars. Display reuses whatever the last ShowBlackBars call chose,
		/// and it starts false.
		/// </summary>
		bool playSound;

		#endregion

		#region UNITY

		public void Awake ()
		{
			titleLayout = GetComponentInChildren<UITable> ();

			if (titleBand != null)
				scaleTitleBand = titleBand.GetComponent<TweenScale> ();
		}

		#endregion

		/// <summary>
		/// Leaves the widget and every title label inactive. PrepareTitles reactivates only the
		/// labels that get text.
		/// </summary>
		public void Initialize ()
		{
			gameObject.SetActive ( false );

			h1.gameObject.SetActive ( false );
			h2.gameObject.SetActive ( false );
			h3.gameObject.SetActive ( false );
		}

		public void ShowBlackBars (bool disableShake, bool sound = true)
		{
			Toggle ( true );
			playSound = sound;

			if (playSound)
			{
				SoundsBank.PlayOneShot ( SoundsList.UIWarningShowBands, transform );
				SoundsBank.PlayOneShot ( SoundsList.UIPanelShow, transform );
			}

			ToggleBottomBand ( true );
			ToggleTopBand ( true );

			// Shake stays disabled until HideBlackBars re-enables it.
			if (disableShake)
				CameraShaker.Disable ();
		}

		/// <summary>
		/// Deactivation waits for the band timer, because coroutines stop when their GameObject
		/// goes inactive. Toggle(false) also clears isWarningDisplayed.
		/// </summary>
		public void HideBlackBars ()
		{
			ToggleBottomBand ( false );
			ToggleTopBand ( false );

			StartCoroutine ( Timer.StartRealtime ( HIDE_BANDS_DURATION, () =>
			{
				Toggle ( false );
				CameraShaker.Enable ();
			} ) );
		}

		/// <summary>
		/// Example: with a delay of 2, the titles start hiding 2.5 s after the call and onComplete
		/// runs at 3.5 s.
		/// </summary>
		public void Display (string title, string subtitle, string description, float delay, Action onComplete)
		{
			// Activated first: a widget that GameUI hid before it woke finds its title table in Awake.
			gameObject.SetActive ( true );

			PrepareTitles ( title, subtitle, description );

			ShowTitlesBackground ();
			ShowTitles ( title, subtitle, description );

			StartCoroutine ( Timer.StartRealtime ( PAUSE_TIME, () => Dismiss ( delay, onComplete ) ) );
		}

		void Dismiss (float delay, Action onComplete)
		{
			StartCoroutine ( Timer.StartRealtime ( delay, () =>
			{
				HideTitlesBackground ();
				HideTitles ();

				if (playSound)
				{
					SoundsBank.PlayOneShot ( SoundsList.UIWarningHideBands, transform );
					SoundsBank.PlayOneShot ( SoundsList.UIPanelHide, transform );
				}

				// The flag is read when the timer fires, so a later HideBlackBars or ShowBlackBars
				// affects this outcome.
				Hide ( onComplete, !isWarningDisplayed );
			} ) );
		}

		void Hide (Action completed, bool disableAfter)
		{
			StartCoroutine ( Timer.StartRealtime ( HIDE_TITLES_DURATION, () =>
			{
				// Completion runs whether or not the widget was deactivated.
				if (disableAfter)
					gameObject.SetActive ( false );

				if (completed != null)
					completed ();
			} ) );
		}

		void ShowTitlesBackground ()
		{
			scaleTitleBand.PlayForward ();

			SoundsBank.PlayOneShot ( SoundsList.UIWarningShowText, transform );
		}

		void HideTitlesBackground ()
		{
			scaleTitleBand.PlayReverse ();

			SoundsBank.PlayOneShot ( SoundsList.UIWarningHideText, transform );
		}

		#region TITLES

		/// <summary>
		/// Each label is emptied and shown only if its text is non-empty. This lets the table
		/// reposition around the lines that will appear before any typing starts.
		/// </summary>
		void PrepareTitles (string textH1, string textH2, string textH3)
		{
			if (h1 != null)
			{
				h1.text = string.Empty;
				h1.gameObject.SetActive ( IsNotEmpty ( textH1 ) );

				UpdateFont ( h1, textH1 );
			}

			if (h2 != null)
			{
				h2.text = string.Empty;
				h2.gameObject.SetActive ( IsNotEmpty ( textH2 ) );

				UpdateFont ( h2, textH2 );
			}

			if (h3 != null)
			{
				h3.text = string.Empty;
				h3.gameObject.SetActive ( IsNotEmpty ( textH3 ) );

				UpdateFont ( h3, textH3 );
			}

			titleLayout.Reposition ();
		}

		/// <summary>
		/// The first two lines are upper-cased and the third keeps its case. The last argument to
		/// CalculateTime is the upper limit passed to TextAnimator for the typing time.
		/// </summary>
		void ShowTitles (string textH1, string textH2, string textH3)
		{
			if (h1 != null && IsNotEmpty ( textH1 ))
			{
				textH1 = textH1.ToUpper ();

				TextAnimator.ShowTextCharByCharRealtimeWithSound ( this, h1, textH1, CalculateTime ( textH1, 0.25f ), SoundsList.UIIntroStartText );
			}

			if (h2 != null && IsNotEmpty ( textH2 ))
			{
				textH2 = textH2.ToUpper ();

				TextAnimator.ShowTextCharByCharRealtimeWithSound ( this, h2, textH2, CalculateTime ( textH2, 0.50f ), SoundsList.UIIntroStartText );
			}

			if (h3 != null && IsNotEmpty ( textH3 ))
			{
				TextAnimator.ShowTextCharByCharRealtimeWithSound ( this, h3, textH3, CalculateTime ( textH3, 0.50f ), SoundsList.UIIntroStartText );
			}
		}

		void HideTitles ()
		{
			// Uses the text currently in each label, so an empty label gets the interval for empty
			// text.
			TextAnimator.HideTextCharByCharRealtime ( this, h1, CalculateTime ( h1.text, 0.5f ) );
			TextAnimator.HideTextCharByCharRealtime ( this, h2, CalculateTime ( h2.text, 0.5f ) );
			TextAnimator.HideTextCharByCharRealtime ( this, h3, CalculateTime ( h3.text, 0.5f ) );
		}

		bool IsNotEmpty (string title)
		{
			return !String.IsNullOrEmpty ( title );
		}

		void UpdateFont (UILabel label, string text)
		{
			// Empty text leaves the label's font unchanged.
			if (string.IsNullOrEmpty ( text ))
				return;

			var txt = label.GetComponent<UILocalizedText> ();

			if (txt != null)
				txt.UpdateFont ( text );
		}

		#endregion

		void Toggle (bool show)
		{
			gameObject.SetActive ( show );

			isWarningDisplayed = show;
		}

		void ToggleBottomBand (bool show)
		{
			// On show, the bottom band's top anchor runs from 0 to 1, and on hide it runs back.
			var anchor = bottomBand.topAnchor;

			if (show)
				AnimateBand ( 0, 1, anchor );
			else
				AnimateBand ( 1, 0, anchor );
		}

		void ToggleTopBand (bool show)
		{
			// The top band's bottom anchor runs the mirror path, 1 to 0 on show.
			var anchor = topBand.bottomAnchor;

			if (show)
				AnimateBand ( 1, 0, anchor );
			else
				AnimateBand ( 0, 1, anchor );
		}

		void AnimateBand (float from, float to, UIRect.AnchorPoint anchor)
		{
			// Writes each interpolated step into the anchor's relative value over
			// SHOW_BANDS_DURATION of real time. The completion callback does nothing.
			StartCoroutine ( Interpolators.LinearRealtime ( from, to, SHOW_BANDS_DURATION, step => anchor.relative = step, () => { } ) );
		}

		float CalculateTime (string text, float maxTime)
		{
			return TextAnimator.CalculateIntervalForTime ( text, maxTime );
		}
	}
}
