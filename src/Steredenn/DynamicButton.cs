/*
 * Shows the on-screen prompt for one input action, choosing its background, icon and text to match
 * the current device. Awake finds a background sprite and clones spriteModel and labelModel as its
 * anchored children. Start draws the prompt and subscribes to device changes so it is redrawn
 * whenever the active device switches, and OnDestroy removes that subscription. ApplySprite blanks
 * the text and icon, then takes the keyboard branch, the IsPlaystation branch or the fallback
 * gamepad branch. Every sprite name comes from switch tables keyed by action or KeyCode, with
 * "_Small" appended when useSmallVariant is set.
 */
using UnityEngine;
using InControl;

namespace Fenrirex.Steredenn
{
	public class DynamicButton : MonoBehaviour
	{
		/// <summary>
		/// Logical actions a prompt can stand for. Each lookup table below maps them to sprite
		/// names.
		/// </summary>
		public enum ActionButton {
			Submit, Back, Action1, Action2, Action3, Action4, Action5, Up, Down, Left, Right, AnyDirection
		}

		[Header ("Models")]
		public UILabel labelModel;
		public UISprite spriteModel;
		
		[Header ("Action")]
		public ActionButton action;
		
		/// <summary>
		/// Selects the "_Small" sprite names, a tighter label inset and a 24-point font.
		/// </summary>
		public bool useSmallVariant;
		/// <summary>
		/// On keyboard, show the key actually bound in the saved keyboard bindings instead of the
		/// fixed default icon. On gamepads, honour the saved X/Y swap.
		/// </summary>
		public bool useGameMapping;

		private UILabel label;
		private UISprite sprite;
		/// <summary>
		/// The widget that the cloned icon and label are anchored to and drawn above.
		/// </summary>
		private UISprite background;

		private void Awake () {
			background = GetComponentInChildren<UISprite> ();
			
			if(background == null)
				background = GetComponent<UISprite>();

			// With no background found, neither the icon nor the label is created, and SetIcon and
			// SetText then do nothing because of their null checks.
			if (background != null) {
				GameObject spriteObject = Instantiate<GameObject> (spriteModel.gameObject);
				spriteObject.transform.parent = background.transform;
				spriteObject.transform.localScale = Vector3.one;
				spriteObject.transform.localPosition = Vector3.zero;
				sprite = spriteObject.GetComponent<UISprite> ();
				// All-zero anchor offsets make the icon fill the background exactly.
				sprite.SetAnchor (background.gameObject, 0, 0, 0, 0);
				// Depth +1 puts the icon over the background, and the label at +2 goes over both.
				sprite.depth = background.depth + 1;
				
				GameObject labelObject = Instantiate<GameObject> (labelModel.gameObject);
				labelObject.transform.parent = background.transform;
				labelObject.transform.localScale = Vector3.one;
				labelObject.transform.localPosition = Vector3.zero;
				label = labelObject.GetComponent<UILabel> ();
				// Insets the label 5 units from each edge of the background. The small variant
				// overrides this with a 2-unit inset.
				label.SetAnchor (background.gameObject, 5, 5, -5, -5);
				label.depth = background.depth + 2;
				
				if (useSmallVariant) {
					label.SetAnchor (background.gameObject, 2, 2, -2, -2);
					label.fontSize = 24;
				}
			}
		}

		private void Start ()
		{
			ApplySprite ();
			// Subscribes after the first draw. The handler ignores the device argument and
			// re-reads the device through GetDevice.
			InputManager.OnActiveDeviceChanged += ActiveDeviceChanged;
		}
		
		private void OnDestroy()
		{
			// Removes the handler from the static event so it no longer references this destroyed
			// button.
			InputManager.OnActiveDeviceChanged -= ActiveDeviceChanged;
		}

		private void ActiveDeviceChanged(InputDevice d)
		{
			ApplySprite();
		}
		
		public void ApplySprite ()
		{
			var device = GetDevice();
			
			// Reset defaults
			SetText(string.Empty);
			SetIcon(string.Empty);
			
			if (device.IsKeyboard ()) {
				SetKeyboard ();
			} else if (device.IsPlaystation ()) {
				SetPlayStation ();
			} else {
				SetXbox ();
			}
		}

		private void SetKeyboard ()
		{
			SetBackground (GetKeyboardBackground (action, useSmallVariant));

			// AnyDirection has no single bound key, so it always falls back to the fixed action
			// icon.
			if (useGameMapping && action != ActionButton.AnyDirection) {
				var keyCode = GetKeyboardMapping();
				
				// The lookup here uses the full-size name only to test whether an icon exists. For
				// example, Space has "Icon_Space" and gets an icon, while an unlisted key such as
				// A has none and is shown as the text "A". Action2 and Action5 map to
				// KeyCode.None, which has no icon and so is shown as text.
				if(GetKeyboardIcon(keyCode) == string.Empty) {
					SetText(keyCode.ToString());
				} else {
					SetIcon(GetKeyboardIcon(keyCode, useSmallVariant));
				}
			} else {
				SetIcon (GetKeyboardIcon (action, useSmallVariant));
			}
		}

		private void SetPlayStation ()
		{
			SetBackground (GetPlayStationSprite (action, useSmallVariant));
		}
		
		private void SetXbox ()
		{
			SetBackground (GetXboxSprite (action, useSmallVariant));
		}

		private void SetBackground (string name)
		{
			// A null name is ignored, so the previous sprite stays.
			if (null != background && name != null) {
				background.spriteName = name;
			}
		}
		
		private void SetIcon (string name)
		{
			if (null != sprite) {
				// A null or empty name hides the icon object rather than showing a blank sprite.
				if(string.IsNullOrEmpty(name))
				{
					sprite.gameObject.SetActive(false);
				}
				else
				{
					sprite.gameObject.SetActive(true);
					sprite.spriteName = name;
				}
			}
		}
		
		private void SetText (string data)
		{
			if (null != label && data != null) {
				// Key names are shown upper-cased.
				label.text = data.ToUpper();
			}
		}

		private KeyCode GetKeyboardMapping ()
		{
			// Reads the "Keyboard" entry of the saved bindings, so it needs
			// GameSaveHandler.Bindings to be loaded.
			var bindings = GameSaveHandler.Bindings.GetBinding ("Keyboard");
			
			switch (action) {
				case ActionButton.Up: return bindings.up;
				case ActionButton.Down: return bindings.down;
				case ActionButton.Left: return bindings.left;
				case ActionButton.Right: return bindings.right;
				case ActionButton.Action1: return bindings.shoot;
				case ActionButton.Action3: return bindings.swap;
				case ActionButton.Action4: return bindings.pick;
				case ActionButton.Submit: return bindings.start;
				case ActionButton.Back: return bindings.back;
				default: return KeyCode.None;
			}
		}

		private string GetSmallXboxSprite (ActionButton action) {
			return GetXboxSprite (action) + "_Small";
		}
		
		/// <summary>
		/// These two-argument overloads pick the plain or "_Small" name. The small form is the
		/// plain name with the suffix appended, for example "Pad_A" becomes "Pad_A_Small".
		/// </summary>
		private string GetXboxSprite (ActionButton action, bool useSmall) {
			return useSmall ? GetSmallXboxSprite (action) : GetXboxSprite (action);
		}
		
		private string GetXboxSprite (ActionButton action)
		{
			switch (action) {
				case ActionButton.Submit: return "Pad_A";
				case ActionButton.Back: return "Pad_B";
				case ActionButton.Action1: return "Pad_A";
				case ActionButton.Action2: return "Pad_B";
				// Action3 and Action4 swap their face buttons when the saved gamepad X/Y inversion
				// applies.
				case ActionButton.Action3: return ShouldInvertXY() ? "Pad_Y" : "Pad_X";
				case ActionButton.Action4: return ShouldInvertXY() ? "Pad_X" : "Pad_Y";
				case ActionButton.Action5: return "Pad_RB";
				case ActionButton.Up: return "Pad_Top";
				case ActionButton.Down: return "Pad_Bottom";
				case ActionButton.Left: return "Pad_Left";
				case ActionButton.Right: return "Pad_Right";
				case ActionButton.AnyDirection: return "Pad_Stick";
				default: return string.Empty;
			}
		}

		private string GetSmallPlayStationSprite (ActionButton action) {
			return GetPlayStationSprite (action) + "_Small";
		}
		
		private string GetPlayStationSprite (ActionButton action, bool useSmall) {
			return useSmall ? GetSmallPlayStationSprite (action) : GetPlayStationSprite (action);
		}
		
		private string GetPlayStationSprite (ActionButton action)
		{
			switch (action) {
				case ActionButton.Submit: return "Dual_Cross";
				case ActionButton.Back: return "Dual_Circle";
				case ActionButton.Action1: return "Dual_Cross";
				case ActionButton.Action2: return "Dual_Circle";
				// Same swap rule as the gamepad table above.
				case ActionButton.Action3:	return ShouldInvertXY() ? "Dual_Triangle" : "Dual_Square";
				case ActionButton.Action4:	return ShouldInvertXY() ? "Dual_Square" : "Dual_Triangle";
				case ActionButton.Action5: return "Dual_R1";
				case ActionButton.Up: return "Dual_Top";
				case ActionButton.Down: return "Dual_Bottom";
				case ActionButton.Left: return "Dual_Left";
				case ActionButton.Right: return "Dual_Right";
				case ActionButton.AnyDirection: return "Dual_Stick";
				default: return string.Empty;
			}
		}

		private string GetSmallKeyboardIcon (KeyCode code) {
			return GetKeyboardIcon (code) + "_Small";
		}
		
		private string GetKeyboardIcon (KeyCode code, bool useSmall) {
			return useSmall ? GetSmallKeyboardIcon (code) : GetKeyboardIcon(code);
		}
		
		/// <summary>
		/// Only the keys listed here have icons. Any other key returns empty, which SetKeyboard
		/// takes as a cue to show the key name as text.
		/// </summary>
		private string GetKeyboardIcon (KeyCode code)
		{
			switch (code) {
				case KeyCode.Return: return "Icon_Return";
				case KeyCode.KeypadEnter: return "Icon_Return";
				case KeyCode.UpArrow: return "Icon_Up";
				case KeyCode.DownArrow: return "Icon_Down";
				case KeyCode.LeftArrow: return "Icon_Left";
				case KeyCode.RightArrow: return "Icon_Right";
				case KeyCode.Space: return "Icon_Space";
				case KeyCode.Backspace: return "Icon_Backspace";
				case KeyCode.Escape: return "Icon_Esc";
				case KeyCode.Tab: return "Icon_Tab";
				case KeyCode.LeftControl: return "Icon_Ctrl";
				case KeyCode.RightControl: return "Icon_Ctrl";
				case KeyCode.LeftAlt: return "Icon_Alt";
				case KeyCode.RightAlt: return "Icon_Alt";
				case KeyCode.LeftCommand: return "Icon_Cmd";
				case KeyCode.RightCommand: return "Icon_Cmd";
				default: return string.Empty;
			}
		}

		private string GetSmallKeyboardIcon (ActionButton action) {
			return GetKeyboardIcon (action) + "_Small";
		}
		
		private string GetKeyboardIcon (ActionButton action, bool useSmall) {
			return useSmall ? GetSmallKeyboardIcon (action) : GetKeyboardIcon (action);
		}
		
		private string GetKeyboardIcon (ActionButton action)
		{
			switch (action) {
				case ActionButton.Submit: return "Icon_Return";
				case ActionButton.Back: return "Icon_Esc";
				case ActionButton.Action1: return "Icon_Return";
				case ActionButton.Action2: return "Icon_Esc";
				case ActionButton.Action3: return "Icon_Ctrl";
				case ActionButton.Action4: return "Icon_Alt";
				case ActionButton.Action5: return "Icon_Tab";
				case ActionButton.Up: return "Icon_Up";
				case ActionButton.Down: return "Icon_Down";
				case ActionButton.Left: return "Icon_Left";
				case ActionButton.Right: return "Icon_Right";
				case ActionButton.AnyDirection: return "Icon_AnyDirection";
				default: return string.Empty;
			}
		}
		
		private string GetSmallKeyboardBackground (ActionButton action) {
			return GetKeyboardBackground (action) + "_Small";
		}
		
		private string GetKeyboardBackground (ActionButton action, bool useSmall) {
			return useSmall ? GetSmallKeyboardBackground (action) : GetKeyboardBackground (action);
		}
		
		private string GetKeyboardBackground (ActionButton action)
		{
			switch (action) {
				case ActionButton.Submit: return "Key_Green";
				case ActionButton.Back: return "Key_Red";
				case ActionButton.Action1: return "Key_Green";
				case ActionButton.Action2: return "Key_Red";
				case ActionButton.Action3: return "Key_Blue";
				case ActionButton.Action4: return "Key_Orange";
				// Actions without a colour of their own (Action5, the directions and AnyDirection)
				// use the neutral "Key_Empty" background.
				default: return "Key_Empty";
			}
		}
		
		/// <summary>
		/// Returns true only when useGameMapping is set, the device is not a keyboard, the save is
		/// ready and the saved setting asks for it. Every other case gives false.
		/// </summary>
		private bool ShouldInvertXY () {
			if (useGameMapping) {
				var device = GetDevice ();
				
				if (!device.IsKeyboard () && GameSaveHandler.IsReady) {
					return GameSaveHandler.Settings.gamepadInverseXY;
				}
			}
			
			return false;
		}
		
		private InputDevice GetDevice () {
			// Prefers player one's assigned device and falls back to the globally active device
			// while Player1Device is null.
			return PlayerManagerScript.Player1Device != null ? PlayerManagerScript.Player1Device : InputManager.ActiveDevice;
		}
	}
}
