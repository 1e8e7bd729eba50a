/*
 * Lists the player's current upgrades under one label per category. Show resets every label to a
 * faded placeholder, then appends each upgrade's upper-cased name to the label chosen by its
 * upgrade class and, for weapons, its weapon class. It then fades the container in, and Hide only
 * fades it out.
 */
using UnityEngine;
using System;

namespace Fenrirex.Steredenn
{
	public class UpgradesHUDWidget : MonoBehaviour
	{
		[Header ("Upgrades")]
		public GameObject upgradesContainer;
		public TweenAlpha upgradesAlpha;

		[Header ("Upgrades label")]
		public UILabel bulletLabel;
		public UILabel energyLabel;
		public UILabel heavyLabel;
		public UILabel botLabel;
		public UILabel contactLabel;
		public UILabel shieldLabel;
        public UILabel offenseLabel;
        public UILabel defenseLabel;
        public UILabel techLabel;
        public UILabel scoreLabel;

		[NonSerialized] private static readonly Color NONE_COLOR = new Color (1f, 1f, 1f, 0.4f);
		[NonSerialized] private static readonly Color NORMAL_COLOR = Color.white;
		/// <summary>
		/// Static and filled in Start from the translation, so it is empty until some instance's
		/// Start has run; SetLabel compares against it to spot untouched labels.
		/// </summary>
		private static string NONE_STRING = string.Empty;

		public void Start ()
		{
			NONE_STRING = I18n.GetString ("Upgrade_None").ToUpper();
		}
		
		public void Show ()
		{
			// Reset information
			Reset ();

			// Add upgrades
			foreach (var u in UpgradesListScript.instance.upgrades) {
				AddUpgrade (u);
			}

			// The fade starts after every label is filled, so the container appears complete.
			upgradesAlpha.PlayForward ();
		}

		public void Hide ()
		{
			upgradesAlpha.PlayReverse ();
		}

		private void AddUpgrade (Upgrade u)
		{
			SetLabel(FindUpgradeLabel(u), u.displayName);
		}

		private void SetLabel (UILabel label, string text)
		{
			if (label == null) {
				return;
			}
			// An upgrade without a display name is listed as [N/A].
			if (string.IsNullOrEmpty(text)) {
				text = "[N/A]";
			}
			text = text.ToUpper();
			// The placeholder is replaced by the first name; later names stack one per line, so
			// two energy upgrades A and B read A, then B on the next line.
			if (label.text == NONE_STRING) {
				label.text = text;
			} else {
				label.text = label.text + "\n" + text;
			}
			label.color = NORMAL_COLOR;
		}

		#region HUD

		/// <summary>
		/// Runs before upgrades are added, so names from an earlier Show don't pile up.
		/// </summary>
		private void Reset () {
			// Default - all labels to none
			bulletLabel.text = NONE_STRING;
			bulletLabel.color = NONE_COLOR;
			energyLabel.text = NONE_STRING;
			energyLabel.color = NONE_COLOR;
			heavyLabel.text = NONE_STRING;
			heavyLabel.color = NONE_COLOR;
			botLabel.text = NONE_STRING;
			botLabel.color = NONE_COLOR;
			contactLabel.text = NONE_STRING;
			contactLabel.color = NONE_COLOR;
			shieldLabel.text = NONE_STRING;
			shieldLabel.color = NONE_COLOR;
            offenseLabel.text = NONE_STRING;
            offenseLabel.color = NONE_COLOR;
            defenseLabel.text = NONE_STRING;
            defenseLabel.color = NONE_COLOR;
            techLabel.text = NONE_STRING;
            techLabel.color = NONE_COLOR;
            scoreLabel.text = NONE_STRING;
            scoreLabel.color = NONE_COLOR;
		}
        
        private UILabel FindUpgradeLabel(Upgrade u)
        {
            switch (u.upgradeClass) {
                case UpgradeClass.Weapon: return FindWeaponLabel(u.weaponClass);
                case UpgradeClass.Offense: return offenseLabel;
                case UpgradeClass.Defense: return defenseLabel;
                case UpgradeClass.Tech: return techLabel;
                case UpgradeClass.Score: return scoreLabel;
                // Any other upgrade class goes to the offense label.
                default: return offenseLabel;
            }
        }

        private UILabel FindWeaponLabel(WeaponClass weapon) {
            if (weapon == WeaponClass.Bullets) {
                return bulletLabel;
            } 
            else if (weapon == WeaponClass.Energy) {
                return energyLabel;
            } 
            else if (weapon == WeaponClass.Heavy) {
                return heavyLabel;
            } 
            else if (weapon == WeaponClass.Bots) {
                return botLabel;
            } 
            else if (weapon == WeaponClass.Contact) {
                return contactLabel;
            } 
            else if (weapon == WeaponClass.Shield) {
                return shieldLabel;
            } else {
                // Weapon classes not listed above, None included, share the bullet label.
                return bulletLabel;
            }
        }

		#endregion HUD

	}
}
