/*
 * Translates InControl device input into NGUI menu navigation. Start installs CustomInput as
 * UICamera's custom input hook. CustomInput turns D-pad changes, left-stick pushes and arrow-key
 * presses into "OnKey" messages, and Enter into "OnClick", all sent to the selected object. Update
 * counts down per-axis stick cooldowns with real time, so a held stick repeats at a fixed rate.
 * Whether the keyboard binding uses arrow keys is cached, and it is re-read only after
 * ReloadBindingState raises a flag that the next keyboard-driven CustomInput call consumes.
 */
using InControl;
using System;
using System.Linq;
using UnityEngine;
using UInput = UnityEngine.Input;

namespace Fenrirex.Steredenn
{
	public class InControlNGUI : MonoBehaviour
	{
		/// <summary>
		/// Static, so it applies to every instance; while true, CustomInput returns before sending
		/// anything.
		/// </summary>
		public static bool BlockAllInputs = false;

		/// <summary>
		/// Seconds left before the left stick may emit another step, x for horizontal and y for
		/// vertical. A value at or below zero means ready.
		/// </summary>
		private Vector2 sticksCooldown;
		private float lastRealtime;

		/// <summary>
		/// When true and the device is the keyboard, the D-pad and stick block is skipped and only
		/// physical arrow-key presses navigate.
		/// </summary>
		private bool hasArrowsInkeyboardMapping = false;
		/// <summary>
		/// Raised by ReloadBindingState and cleared only in CustomInput on a frame where the
		/// keyboard is the input device.
		/// </summary>
		private bool keyMappingNeedsReloading = false;

		void Start()
		{
			SetCustomInput();
			lastRealtime = Time.realtimeSinceStartup;
			// Marks the cached arrow check stale, so the first keyboard frame computes it.
			ReloadBindingState();
		}

		void Update()
		{
			// Unscaled real time keeps cooldowns running even when Time.timeScale is zero.
			float dt = Time.realtimeSinceStartup - lastRealtime;

			// The value is decremented only while positive, so it can end slightly negative, which
			// the <= 0 checks treat as ready. A 0.2 s cooldown at 16 ms frames lasts about 13
			// frames.
			if (sticksCooldown.x > 0)
			{
				sticksCooldown.x -= dt;
			}
			if (sticksCooldown.y > 0)
			{
				sticksCooldown.y -= dt;
			}

			lastRealtime = Time.realtimeSinceStartup;
		}


		public void SetCustomInput()
		{
            // With touch enabled, no hook is installed and the component disables itself, which
            // also stops Update.
            if (!GameSettings.EnableTouch)
            {
                UICamera.onCustomInput = CustomInput;
            }
            else
            {
                this.enabled = false;
            }
		}

		public void CustomInput()
		{
			if (BlockAllInputs)
			{
				return;
			}
			if (UICamera.selectedObject == null)
			{
				return;
			}

			// Don't use custom input if selected object is main menu (don't ask why)
			if (UICamera.selectedObject.name == "UI")
			{
				return;
			}
			// Player 1's assigned device takes priority; otherwise InControl's current active
			// device is used.
			InputDevice inputDevice = PlayerManagerScript.Player1Device != null ? PlayerManagerScript.Player1Device : InputManager.ActiveDevice;
            // Don't use custom input with touch
            if (inputDevice.Name.Contains("Touch"))
			{
				return;
			}

			// Block UICamera keyboard navigation
			UICamera.current.cancelKey1 = KeyCode.None;

			// Submit the selected button if "Enter" is pressed;
			if (UIController.EnterWasPressed())
			{
				// DontRequireReceiver lets objects without an OnClick handler ignore the message
				// without an error.
				UICamera.selectedObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}

			// This is also true for a device named "None".
			bool keyboard = inputDevice.IsKeyboard();

			if (keyboard && keyMappingNeedsReloading)
			{
				keyMappingNeedsReloading = false;
				// This is evaluated only on keyboard frames, so a reload requested while a gamepad
				// is active stays pending until the keyboard is used.
				hasArrowsInkeyboardMapping = inputDevice.HasArrowsInKeyboardMapping();
			}

			bool up = false;
			bool down = false;
			bool left = false;
			bool right = false;

			// If keyboard is not currently used to control NGUI interface,
			// submit keydown events from other devices and physical keyboard
            if (!keyboard || keyboard && !hasArrowsInkeyboardMapping)
            {
                // D-PAD
                if (inputDevice.DPad.HasChanged && inputDevice.DPad.Y > 0.15f)
                {
                    up = true;
                }
                else if (inputDevice.DPad.HasChanged && inputDevice.DPad.Y < -0.15f)
                {
                    down = true;
                }
                if (inputDevice.DPad.HasChanged && inputDevice.DPad.X > 0.15f)
                {
                    right = true;
                }
                else if (inputDevice.DPad.HasChanged && inputDevice.DPad.X < -0.15f)
                {
                    left = true;
                }
                // STICK
                // Workaround to get joystick support (because it doesn't seem to work with this version of NGUI)
                float deadzone = 0.1f;
                float threshold = 0.5f;
                float cd = 0.2f;//cooldown
                if ((float)inputDevice.LeftStickX > threshold && sticksCooldown.x <= 0)
                {
                    right = true;
                    sticksCooldown.x = cd;
                } else if ((float)inputDevice.LeftStickX < -threshold && sticksCooldown.x <= 0)
                {
                    left = true;
                    sticksCooldown.x = cd;
                } else if (Mathf.Abs((float)inputDevice.LeftStickX) < deadzone)
                {
                    sticksCooldown.x = 0;
                }

                if ((float)inputDevice.LeftStickY > threshold && sticksCooldown.y <= 0)
                {
                    up = true;
                    sticksCooldown.y = cd;
                } else if ((float)inputDevice.LeftStickY < -threshold && sticksCooldown.y <= 0)
                {
                    down = true;
                    sticksCooldown.y = cd;
                } else if (Mathf.Abs((float)inputDevice.LeftStickY) < deadzone)
                {
                    sticksCooldown.y = 0;
                }
            }

            if (keyboard)
			{
                // Keyboard
                up |= UInput.GetKeyDown(KeyCode.UpArrow);
				down |= UInput.GetKeyDown(KeyCode.DownArrow);
				left |= UInput.GetKeyDown(KeyCode.LeftArrow);
				right |= UInput.GetKeyDown(KeyCode.RightArrow);
			}
			
			// Each set direction switches NGUI to the Controller scheme and sends its own "OnKey",
			// in the order up, down, right, left. One call can send several.
			if (up)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject.SendMessage("OnKey", KeyCode.UpArrow, SendMessageOptions.DontRequireReceiver);
			}
			if (down)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject.SendMessage("OnKey", KeyCode.DownArrow, SendMessageOptions.DontRequireReceiver);
			}
			if (right)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject.SendMessage("OnKey", KeyCode.RightArrow, SendMessageOptions.DontRequireReceiver);
			}
			if (left)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				UICamera.selectedObject.SendMessage("OnKey", KeyCode.LeftArrow, SendMessageOptions.DontRequireReceiver);
			}
		}
	        
		/// <summary>
		/// Only flags the state; the binding is re-read lazily in CustomInput.
		/// </summary>
		public void ReloadBindingState()
		{
			keyMappingNeedsReloading = true;
		}

	}
}
