/*
 * Announces an upgrade. Its name, prefixed with the coloured weapon class when there is one,
 * appears in an upper-cased label sized to the text, while two side gradients scale open and the
 * text fades in. Hide plays the same tweens back. A separate holo sprite can be shown, tinted and
 * hidden on its own.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	[RequireComponent(typeof(UIWidget))]
	public class UpgradeWidget : MonoBehaviour
	{
		public UIWidget textView;
		public UILabel upgradeLabel;
		public UISprite pickButton;

		public UI2DSprite holoSprite;
		public TweenScale holoScale;

		public UI2DSprite leftGradient;
		public UI2DSprite rightGradient;

		private TweenScale leftScale;
		private TweenScale rightScale;
		private TweenAlpha alpha;

		/// <summary>
		/// Only the x axis is set, so the gradients open sideways over 0.3 seconds.
		/// </summary>
		private static TweenScale CreateTweenScale (GameObject go)
		{
			TweenScale scale = go.AddComponent<TweenScale>();
			scale.from.x = 0;
			scale.to.x = 1;
			scale.duration = 0.3f;
			return scale;
		}

		private static TweenAlpha CreateTweenAlpha (GameObject go)
		{
			TweenAlpha alpha = go.AddComponent<TweenAlpha>();
			alpha.from = 0;
			alpha.to = 1;
			alpha.duration = 0.45f;
			// The delay lets the gradients start opening before the text appears.
			alpha.delay = 0.1f;
			return alpha;
		}
		
		public void Awake ()
		{
			alpha = CreateTweenAlpha(upgradeLabel.gameObject);
			leftScale = CreateTweenScale(leftGradient.gameObject);
			rightScale = CreateTweenScale(rightGradient.gameObject);
			HideHolo ();
		}

		public void Show (Upgrade upgrade)
		{
			string text = upgrade.displayName;
			WeaponClass currentWeaponClass = upgrade.weaponClass;
			if (currentWeaponClass != WeaponClass.None) {
				text = UITextTransformer.WrapInColor(currentWeaponClass.GetName(), currentWeaponClass.GetHexColor()) + " " + text;
			}
			
			upgradeLabel.text = text.ToUpper();
			// Read after the text is set, so the widget fits the new label plus 50 units.
			GetComponent<UIWidget> ().width = upgradeLabel.width + 50;
			
			leftScale.PlayForward();
			rightScale.PlayForward();
			alpha.PlayForward();
		}

		public void Hide ()
		{
			leftScale.PlayReverse();
			rightScale.PlayReverse();
			alpha.PlayReverse();
		}

		public void ShowHolo ()
		{
			holoSprite.gameObject.SetActive (true);
			holoScale.ResetToBeginning();
			holoScale.PlayForward();
		}
		
		public void HideHolo ()
		{
			if (holoSprite != null) {
				holoSprite.gameObject.SetActive (false);
			}
		}

		public void SetTint(Upgrade upgrade)
		{
			Color color = upgrade.upgradeClass.GetColor();
			// Black from the upgrade class falls back to the weapon class colour.
			if (color == Color.black) {
				color = upgrade.weaponClass.GetColor();
			}
			holoSprite.color = color;
		}

	}
}
