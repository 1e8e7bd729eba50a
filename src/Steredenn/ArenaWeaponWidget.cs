/*
 * Drives one slot of the arena weapon picker. Change fills the labels and background from a
 * weapon, dimming and masking it while locked. ActivateAsFirst and ActivateAsSecond mark the slot
 * as the primary or secondary pick, and Select and Deselect toggle a separate selector highlight.
 * Deactivate restores the background from currentWeapon, so Change has to have run first. The
 * selected texture is set only by Activate and is replaced by either Change or Deactivate.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
    [RequireComponent(typeof(UIWidget))]
    public class ArenaWeaponWidget : MonoBehaviour {

        public UILabel nameLabel;
        public UILabel categoryLabel;
        public UILabel selectionLabel;
        public UISprite backgroundSprite;
        public ButtonPadWidget button;
        public SelectorWidget selector;

        public static readonly string NORMAL_TEXTURE = "Button_Basic_Normal";
        public static readonly string SELECTED_TEXTURE = "DarkPanelTexture";
        public static readonly string DISABLED_TEXTURE = "Button_Basic_Disabled";

        public ArenaWeaponsPanel.Weapon currentWeapon;

        /// <summary>
        /// Starts in the locked look with the pad button and pick label hidden; Change and Activate
        /// fill them in later.
        /// </summary>
        public void Awake() {
            backgroundSprite.spriteName = DISABLED_TEXTURE;
            button.gameObject.SetActive(false);
            selectionLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The button stays hidden outside activation, so it is shown before its own Trigger runs.
        /// </summary>
        public void Trigger() {
            button.gameObject.SetActive(true);
            button.Trigger();
        }

        private void Activate(DynamicButton.ActionButton action, string key) {
            backgroundSprite.spriteName = SELECTED_TEXTURE;

            DynamicButton dynamicButton = button.GetComponent<DynamicButton>();
            // The action is set before ApplySprite so the sprite drawn matches the new binding:
            // Action3 for primary, Action4 for secondary.
            dynamicButton.action = action;
            dynamicButton.ApplySprite();

            button.gameObject.SetActive(true);
            selectionLabel.text = I18n.GetString(key).ToUpper();
            selectionLabel.gameObject.SetActive(true);
        }

        public void ActivateAsFirst() {
            Activate(DynamicButton.ActionButton.Action3, "Arena_Weapons_Primary");
        }

        public void ActivateAsSecond() {
            Activate(DynamicButton.ActionButton.Action4, "Arena_Weapons_Secondary");
        }

        public void Deactivate() {
            backgroundSprite.spriteName = currentWeapon.IsUnlocked ? NORMAL_TEXTURE : DISABLED_TEXTURE;
            button.gameObject.SetActive(false);
            selectionLabel.gameObject.SetActive(false);
        }

        public void Select() {
            selector.gameObject.SetActive(true);
            selector.Trigger();
        }

        public void Deselect() {
            selector.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets the background to normal or disabled, so calling it while activated drops the
        /// selected texture; the selection label and button are left as they are.
        /// </summary>
        public void Change(ArenaWeaponsPanel.Weapon weapon) {
            currentWeapon = weapon;

            nameLabel.alpha = weapon.IsUnlocked ? 1f : .25f;
            categoryLabel.alpha = weapon.IsUnlocked ? 1f : .25f;

            nameLabel.text = GetName(weapon.Name, weapon.IsUnlocked);
            backgroundSprite.spriteName = weapon.IsUnlocked ? NORMAL_TEXTURE : DISABLED_TEXTURE;

            // The class name is upper-cased and wrapped as [hex]NAME[-] color markup in the
            // class's own color.
            string category = weapon.Class.ToString().ToUpper();
            category = UITextTransformer.WrapInColor(category, weapon.Class.GetHexColor());
            categoryLabel.text = "CATEGORY: " + category;
        }

        /// <summary>
        /// A locked name becomes one question mark per character, so a five-letter name shows as
        /// ?????.
        /// </summary>
        private string GetName(string name, bool unlocked) {
            return unlocked ? name.ToUpper() : UITextTransformer.ToUnknown(name);
        }
    }
}
