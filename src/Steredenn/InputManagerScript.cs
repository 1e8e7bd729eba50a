/*
 * Configures InControl from command-line arguments when the component is enabled: it sets the
 * raw-input flag, keyboard-only mode and XInput on the InControlManager. Start registers device
 * logging once per process, builds a keyboard device from the saved binding, attaches it, and sets
 * touch controls. The keyboard binding is reapplied when a save finishes loading or when
 * UpdateKeyboardBinding is called. A static list of claimed finger ids lets touch controls avoid
 * taking the same finger. It is cleared on enable and on level load.
 */
using InControl;
using System;
using UInput = UnityEngine.Input;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Touch = InControl.Touch;

namespace Fenrirex.Steredenn
{
	[RequireComponent(typeof(InControlManager))]
    [RequireComponent(typeof(TouchManager))]
	public class InputManagerScript : MonoBehaviour
	{
		/// <summary>
		/// Set from the arguments in OnEnable; this component only writes it.
		/// </summary>
		public static bool RawInputRequested = false;
		/// <summary>
		/// Recomputed by UpdateDeviceInfos when Start runs and each time the active device changes.
		/// </summary>
		public static bool ActiveDeviceIsKeyboard = false;
		public InControlManager incontrolManager;
		public TouchManager touchManager;
		public bool forceTouchEnabled = false;

		/// <summary>
		/// Static, so the event handlers below are added once per process even if the component is
		/// recreated.
		/// </summary>
		static bool initialized = false;
		public static readonly string RAW_INPUT = "rawinput";
		public static readonly string KEYBOARD_ONLY = "keyboardonly";
		public static readonly string NO_XINPUT = "noxinput";
		public static readonly string FORCE_XBOX360 = "force-xbox360";
		public static readonly string FORCE_XBOXONE = "force-xboxone";
		public static readonly string FORCE_PS3 = "force-ps3";
		public static readonly string FORCE_PS4 = "force-ps4";

		/// <summary>
		/// Static and created in Awake, so RegisterTouch, FreeTouch and IsTouchAvailable need an
		/// instance to have awoken first.
		/// </summary>
		static List<int> touchFingerId;
		PlayerKeyboardProfile keyboardProfile;
		UnityInputDevice keyboardDevice;

		void OnEnable()
		{
			bool found = false;
			string[] args = Environment.GetCommandLineArgs();
			foreach (string arg in args)
			{
				// Case-insensitive substring match, so any argument containing "rawinput" counts.
				if (arg.ToLower().Contains(RAW_INPUT))
				{
					found = true;
					break;
				}
			}

			RawInputRequested = found;

			foreach (string arg in args)
			{
				if (arg.ToLower().Contains(KEYBOARD_ONLY))
				{
					// Only ever set to true here; it is never reset.
					InputManager.KeyboardOnly = true;
				}
			}

			bool noxinput = false;
			foreach (string arg in args)
			{
				if (arg.ToLower().Contains(NO_XINPUT))
				{
					noxinput = true;
					break;
				}
			}

			if (!noxinput)
			{
				List<string> errors = new List<string>();
				// If the platform check fails, each reported error is logged and XInput is
				// disabled, as if "noxinput" had been passed.
				if (!XInputDeviceManager.CheckPlatformSupport(errors))
				{
					foreach (string e in errors)
					{
						Logger.LogError("XINPUT - " + e, "red");
					}
					noxinput = true;
				}
			}

			if (noxinput)
			{
				Logger.Log("XINPUT - Disabled ");
				incontrolManager.enableXInput = false;
			}
			else
			{
				Logger.Log("XINPUT - OK ");
				incontrolManager.enableXInput = true;
			}

			// Drops finger claims left from before this enable.
			if (touchFingerId != null)
			{
				touchFingerId.Clear();
			}
		}

		void Awake()
		{
			touchFingerId = new List<int>();
		}


		void Start()
		{
			if (!initialized)
			{
				initialized = true;
				InputManager.OnDeviceAttached += (device) => { Logger.Log("INPUT - " + device.Name + " attached"); };
				InputManager.OnDeviceDetached += (device) => { Logger.Log("INPUT - " + device.Name + " detached"); };
				// This handler refreshes the static ActiveDeviceIsKeyboard through the instance
				// that registered it.
				InputManager.OnActiveDeviceChanged += (device) =>
				{
					Logger.Log("INPUT - Active device: " + device.Name);
					UpdateDeviceInfos();
				};
			}

			// Stays null if the save is not ready yet. GameSaveLoadComplete applies the real
			// binding once loading finishes.
			BindingForDevice keyboardBinding = null;
			if (GameSaveHandler.IsReady)
			{
				keyboardBinding = GameSaveHandler.Bindings.GetBinding("Keyboard");
			}

			// Paired with the removal in OnDestroy.
			GameSaveHandler.OnLoadComplete += GameSaveLoadComplete;

			keyboardProfile = new PlayerKeyboardProfile(keyboardBinding);
			keyboardDevice = new UnityInputDevice(keyboardProfile);
			// A new keyboard device is built and attached on each Start.
			InputManager.AttachDevice(keyboardDevice);

			UpdateDeviceInfos();

            if (touchManager != null)
            {
                bool touch = GameSettings.EnableTouch;
                Logger.Log("TOUCH - " + (touch ? "ENABLED" : "DISABLED"));
                touchManager.enabled = true;
                touchManager.controlsEnabled = !touch;
				// This assignment replaces the previous one, so the result is touch ||
				// forceTouchEnabled. For example, touch off with forceTouchEnabled on gives
				// enabled controls.
				touchManager.controlsEnabled = touch || forceTouchEnabled;
            }
		}

		void GameSaveLoadComplete()
		{
			BindingForDevice keyboardBinding = GameSaveHandler.Bindings.GetBinding("Keyboard");
			if (keyboardBinding != null)
			{
				UpdateKeyboardBinding(keyboardBinding);
			}
		}

		void UpdateDeviceInfos()
		{
			InputDevice device = InputManager.ActiveDevice;
			ActiveDeviceIsKeyboard = false;
			if (device is UnityInputDevice)
			{
				// Only a UnityInputDevice with a PlayerKeyboardProfile counts as the keyboard.
				// Other UnityInputDevices give false.
				ActiveDeviceIsKeyboard = ((UnityInputDevice)device).Profile is PlayerKeyboardProfile;
			}
		}

		public BindingForDevice KeyboardBinding
		{
			get
			{
				// keyboardProfile is created in Start, so this property is usable only after
				// Start.
				return keyboardProfile.Binding;
			}
		}

		void OnDestroy()
		{
			GameSaveHandler.OnLoadComplete -= GameSaveLoadComplete;
		}

		void OnLevelWasLoaded(int level)
		{
			touchFingerId.Clear();
		}

		public void UpdateKeyboardBinding(BindingForDevice binding)
		{
			// LockUpdate is held true while the profile and device are rebuilt, then released.
			PlayerManagerScript.LockUpdate = true;
			Logger.Log("INPUT - Update keyboard binding! ");
			keyboardProfile.UpdateFromBinding(binding);
			keyboardDevice.Initialize(keyboardProfile);
			PlayerManagerScript.LockUpdate = false;
		}

		public static void RegisterTouch(Touch t)
		{
			if (t != null) {
				// Duplicate ids are kept; FreeTouch removes one occurrence.
				touchFingerId.Add(t.fingerId);
			}
		}
		public static void FreeTouch(Touch t)
		{
			if (t != null) {
				touchFingerId.Remove(t.fingerId);
			}
		}
		/// <summary>
		/// Returns false if any control has claimed this finger id. touch must be non-null.
		/// </summary>
		public static bool IsTouchAvailable(Touch touch)
		{
			foreach (int fingerId in touchFingerId) {
				if (fingerId == touch.fingerId) {
					return false;
				}
			}
			return true;
		}
	}

}
