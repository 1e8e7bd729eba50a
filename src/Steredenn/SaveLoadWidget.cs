/*
 * Shows a translated, upper-cased saving or loading message through static calls that reach the
 * last-awakened instance. Showing grows the panel with the scale tween and then fades it in.
 * Hiding waits, fades out, shrinks and finally deactivates the panel.
 */
using UnityEngine;
using System.Collections;

namespace Fenrirex.Steredenn
{
	public class SaveLoadWidget : MonoBehaviour
	{
		public GameObject rootPanel;
		public UILabel label;

		public TweenScale scaleTween;
		public TweenAlpha alphaTween;

		/// <summary>
		/// Set by Awake; until one has run, the static calls do nothing.
		/// </summary>
		private static SaveLoadWidget instance;

		public enum State {
			SAVING = 0,
			LOADING = 1
		}

		private void Awake ()
		{
			instance = this;
			rootPanel.SetActive (false);
		}

		private void ShowPanel (string key)
		{
			rootPanel.SetActive (true);
			label.text = I18n.GetString (key).ToUpper ();
			StartCoroutine (OnAnimateStart ());
		}

		private void HidePanel ()
		{
			StartCoroutine (OnAnimateEnd ());
		}

		private IEnumerator OnAnimateStart ()
		{
			scaleTween.PlayForward();

			// The alpha fade only starts once the scale tween's duration has passed.
			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(scaleTween.duration));

			alphaTween.enabled = true;
			alphaTween.PlayForward();

			yield return null;
		}

		private IEnumerator OnAnimateEnd ()
		{
			// The message stays fully shown for 1.5 seconds before the reverse steps begin, and
			// each step is waited out for its tween's duration.
			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(1.5f));

			alphaTween.PlayReverse();

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(alphaTween.duration));

			scaleTween.PlayReverse();

			yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(scaleTween.duration));

			rootPanel.SetActive (false);

			yield return null;
		}


		public static void Show (State state) {
			if (state == State.LOADING) {
				ShowLoading();
			} else {
				ShowSaving();
			}
		}

		public static void ShowSaving ()
		{
			if (instance != null) {
				instance.ShowPanel("Data_Saving");
			}
		}

		private static void ShowLoading() {
			if (instance != null) {
				instance.ShowPanel("Data_Loading");
			}
		}

		public static void Hide ()
		{
			if (instance != null) {
				instance.HidePanel();
			}
		}
	}
}
