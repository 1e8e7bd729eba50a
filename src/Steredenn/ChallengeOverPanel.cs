/*
 * End screen for a challenge or arena run, shown over an overlay. SetData locks the player's
 * controls and fills the result, time, health and, for arena runs only, the two starting weapon
 * names. The challenge type it stores later decides which menu sub-view reopens. Retry reloads the
 * current scene, while menu records that sub-view, stops the music and loads the Menu scene.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class ChallengeOverPanel : HierarchyPanel
	{
		public OverlayPanel overlayPanel;

		[Header("Buttons")]
		public UIWidget retryButton;
		public UIWidget menuButton;

		[Header("Labels")]
		public UILabel resultLabel;
		public UILabel challengeLabel;
		public UILabel firstWeaponNameLabel;
		public UILabel secondWeaponNameLabel;
		public UILabel firstWeaponInfoLabel;
		public UILabel secondWeaponInfoLabel;
		public UILabel dataLabel;

		private static readonly string COLOR_SUCCESS = "ED9301";
		private static readonly string COLOR_FAILURE = "DB3D3D";

		/// <summary>
		/// Set by SetData and read by StartMenu to choose the sub-view to restore.
		/// </summary>
		private ChallengeType type;

		public override void OnBindAndPrepare()
		{
			BindAction(retryButton, StartRetry);
			BindAction(menuButton, StartMenu);
		}

		public override void Show(Action onComplete)
		{
			StartCoroutine(AnimateForward(onComplete));
		}

		public override void Hide(Action onComplete)
		{
			StartCoroutine(AnimateReverse(onComplete));
		}

		public void SetData(Challenge c, string name, bool success, float health, float time)
		{
			LockPlayer();

			type = c.type;
			SetResult(success);
			SetInformation(health, time);
			SetWeapons(c.type == ChallengeType.Arena, c.startWeapon1, c.startWeapon2);
			challengeLabel.text = "\"" + name.ToUpper() + "\"";
		}

		private void LockPlayer()
		{
			var player = FindObjectOfType<PlayerScript>();
			if (player != null)
			{
				player.LockControls(true);
			}
		}

		private void SetResult(bool success)
		{
			if (success)
			{
				resultLabel.text = UITextTransformer.WrapInColor(I18n.GetString("ChallengeOver_Result_Success"), COLOR_SUCCESS).ToUpper();
			}
			else
			{
				resultLabel.text = UITextTransformer.WrapInColor(I18n.GetString("ChallengeOver_Result_Failure"), COLOR_FAILURE).ToUpper();
			}
		}

		private void SetInformation(float health, float time)
		{
			var data = new StringBuilder();

			data.Append(I18n.GetString("ChallengeOver_Label_Time").ToUpper());
			data.Append(" ");
			data.Append(UITextTransformer.TimeToText(time));

			data.Append("   ");

			// Health is floored and clamped at zero before printing, so 7.8 shows as 7/10 and -2.5
			// as 0/10.
			data.Append(Math.Max(0, Mathf.Floor(health)) + "/10");
			data.Append(" ");
			data.Append(I18n.GetString("ChallengeOver_Label_HP").ToUpper());

			dataLabel.text = data.ToString();
		}

		/// <summary>
		/// The four weapon labels are toggled together; names are written only when shown, so
		/// non-arena runs leave their text untouched.
		/// </summary>
		private void SetWeapons(bool show, WeaponEnum w1, WeaponEnum w2)
		{
			firstWeaponNameLabel.gameObject.SetActive(show);
			firstWeaponInfoLabel.gameObject.SetActive(show);

			secondWeaponNameLabel.gameObject.SetActive(show);
			secondWeaponInfoLabel.gameObject.SetActive(show);

			if (show)
			{
				firstWeaponNameLabel.text = GetWeaponName(w1).Trim().ToUpper();
				secondWeaponNameLabel.text = GetWeaponName(w2).Trim().ToUpper();
			}
		}

		/// <summary>
		/// Looks the type up among droppable weapons; any type not found gets the localized none
		/// label.
		/// </summary>
		private string GetWeaponName(WeaponEnum lookup)
		{
			var weapons = WeaponBank.GetDroppableWeapons();
			foreach (var weapon in weapons)
			{
				if (weapon.weapon == lookup)
				{ return weapon.GetName(); }
			}

			return I18n.GetString("ChallengeOver_Label_WeaponNone");
		}

		/// <summary>
		/// The overlay is requested when the forward animation starts and dismissed when the
		/// reverse one starts.
		/// </summary>
		protected override IEnumerator OnAnimateForwardStarted()
		{
			RequestOverlay();

			yield return null;
		}

		protected override IEnumerator OnAnimateReverseStarted()
		{
			DismissOverlay();

			yield return null;
		}

		public void StartRetry()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}

		public void StartMenu()
		{
			SetRestorableSubView(type);
			MusicPlayer.Stop();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
		}

		public override OverlayPanel GetOverlay()
		{
			return overlayPanel;
		}

		/// <summary>
		/// Null scripts are ignored; otherwise the choice is made from the script's challenge type.
		/// </summary>
		public static void SetRestorableSubView(ChallengeScript script)
		{
			if (script != null)
			{
				var type = script.challenge.type;
				SetRestorableSubView(type);
			}
		}

		/// <summary>
		/// Only Arena and Challenge map to a sub-view; any other type leaves
		/// StartPanel.SubViewToRestore unchanged.
		/// </summary>
		public static void SetRestorableSubView(ChallengeType type)
		{
			switch (type)
			{
				case ChallengeType.Arena:
					StartPanel.SubViewToRestore = StartPanel.RestorableSubView.Arena;
					break;
				case ChallengeType.Challenge:
					StartPanel.SubViewToRestore = StartPanel.RestorableSubView.Challenge;
					break;
			}
		}
	}
}
