/*
 * Shows the equipped weapons in two HUD slots. WeaponWidget.SetActiveSlot hands the active weapon
 * to the primary slot and a real second weapon to the secondary slot, or hides that slot. Each
 * slot copies the weapon's names and class colour once. Every frame it then scales its cooldown
 * bar to the weapon's CooldownUI, clamped to 0..1, and pulses the alpha while BlinkUI is set.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class WeaponSlotWidget : MonoBehaviour
    {
        #region FIELDS

        [Header ( "Labels" )] public UILabel weaponName;
        public UILabel categoryName;

        [Header ( "Cooldown" )] public UISprite cooldownContainer;
        public UISprite cooldown;

        /// <summary>
        /// Null until ChangeWeapon is called. Until then UpdateCooldown leaves the bar untouched.
        /// </summary>
        WeaponScript currentWeapon;

        /// <summary>
        /// Alpha moves 0.1 per frame in this direction. The direction flips only after alpha leaves
        /// 0..1, so it overshoots one step past each end.
        /// </summary>
        float blinkDirection = -1;
        float blinkAlpha = 1;

        #endregion

        #region UNITY

        public void Update ()
        {
            UpdateCooldown ();
        }

        #endregion

        void UpdateCooldown ()
        {
            if (cooldownContainer == null || cooldown == null)
                return;

            if (currentWeapon != null)
            {
                var cd = currentWeapon.CooldownUI;

                // clamp between 0 and 1

                cd = Mathf.Max ( 0, cd );
                // A CooldownUI of 1.3 draws a full bar, and -0.2 draws an empty one.
                cd = Mathf.Min ( 1, cd );

                var scale = cooldown.transform.localScale;
                scale.x = cd;

                cooldown.transform.localScale = scale;

                if (currentWeapon.BlinkUI)
                {
                    if (blinkAlpha > 1 || blinkAlpha < 0)
                    {
                        blinkDirection = -blinkDirection;
                    }

                    blinkAlpha += 0.1f * blinkDirection;

                    cooldown.alpha = blinkAlpha;
                    // The frame blinks too, but only once the bar is empty.
                    cooldownContainer.alpha = (cd <= 0) ? blinkAlpha : 1;
                }
                else
                {
                    // When blinking stops, both sprites return to full opacity.
                    if (cooldown.alpha < 1)
                        cooldown.alpha = 1;

                    if (cooldownContainer.alpha < 1)
                        cooldownContainer.alpha = 1;
                }
            }
        }

        public void ChangeWeapon (WeaponScript weapon)
        {
            // The weapon is dereferenced without a check, so it must not be null.
            currentWeapon = weapon;

            var wClass = weapon.weaponClass;

            weaponName.text = weapon.GetName ().ToUpper ();
            categoryName.text = wClass.GetName ().ToUpper ();
            categoryName.color = wClass.GetColor ();

            if (cooldownContainer != null)
                cooldownContainer.color = wClass.GetColor ();

            if (cooldown != null)
                cooldown.color = wClass.GetColor ();
        }
    }

    public class WeaponWidget : MonoBehaviour
    {
        public WeaponSlotWidget primarySlot;
        public WeaponSlotWidget secondarySlot;

        public void SetActiveSlot (WeaponScript active, WeaponScript inactive)
        {
            // Returns before ChangeWeapon, so the slots keep their previous weapons.
            if (GameUI.DoNotDisplay)
            {
                primarySlot.gameObject.SetActive ( false );
                secondarySlot.gameObject.SetActive ( false );

                return;
            }

            primarySlot.ChangeWeapon ( active );

            // A missing weapon, or one marked WeaponEnum.Empty, hides the secondary slot.
            if (inactive != null && inactive.weapon != WeaponEnum.Empty)
            {
                secondarySlot.gameObject.SetActive ( true );
                secondarySlot.ChangeWeapon ( inactive );
            }
            else
            {
                secondarySlot.gameObject.SetActive ( false );
            }
        }
    }
}
