/*
 * Extension methods on InControl devices. They classify a device by its name and inspect the saved
 * "Keyboard" binding. Both binding checks return false unless the device counts as a keyboard,
 * GameSaveHandler is ready and a "Keyboard" binding exists.
 */
using System;
using System.Collections.Generic;
using InControl;
using UInput = UnityEngine.Input;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public static class InputDeviceEx
	{
		/// <summary>
		/// Keys that ShootIsUsableInMenus refuses as a shoot binding, together with the arrows.
		/// </summary>
		private static List<KeyCode> reservedKeys = new List<KeyCode>() {
			KeyCode.LeftControl,
			KeyCode.RightControl,
			KeyCode.LeftAlt,
			KeyCode.RightAlt,
			KeyCode.Tab,
			KeyCode.Return,
			KeyCode.KeypadEnter,
			KeyCode.Escape
		};

		private static List<KeyCode> arrows = new List<KeyCode>() {
			KeyCode.UpArrow,
			KeyCode.DownArrow,
			KeyCode.RightArrow,
			KeyCode.LeftArrow
		};


		public static bool IsKeyboard(this InputDevice d)
		{
			// The name "None" also counts as a keyboard.
			return d.Name == "Keyboard" || d.Name == "None";
		}

		public static bool IsXbox(this InputDevice d)
		{
			return d.Name.ToLower().Contains("xbox");
		}

		public static bool IsPlaystation(this InputDevice d)
		{
			// "PS" is matched case-sensitively against the original name. The other two checks
			// compare lowercased text.
			return d.Name.ToLower().Contains("playstation") || d.Name.Contains("PS") || d.Name.ToLower().Contains("sony");
		}

		public static bool HasArrowsInKeyboardMapping(this InputDevice d)
		{
			if (d.IsKeyboard() && GameSaveHandler.IsReady)
			{
				BindingForDevice kb = GameSaveHandler.Bindings.GetBinding("Keyboard");
				if (kb != null)
				{
					// True if any of the seven bound actions uses an arrow key; for example, up
					// bound to UpArrow gives true.
					return
						arrows.Contains(kb.up) ||
                        arrows.Contains(kb.down) ||
                        arrows.Contains(kb.left) ||
                        arrows.Contains(kb.right) ||
                        arrows.Contains(kb.shoot) ||
                        arrows.Contains(kb.swap) ||
                        arrows.Contains(kb.pick); 
				}
			}
			return false;
		}

		public static bool ShootIsUsableInMenus(this InputDevice d)
		{
			if (d.IsKeyboard() && GameSaveHandler.IsReady)
			{
				BindingForDevice kb = GameSaveHandler.Bindings.GetBinding("Keyboard");
				if (kb != null)
				{
					// Example: shoot on Return gives false (reserved), shoot on UpArrow gives
					// false (arrow), and shoot on a letter key gives true.
					return !arrows.Contains(kb.shoot) && !reservedKeys.Contains(kb.shoot);
				}
			}
			return false;
		}
	}
}
