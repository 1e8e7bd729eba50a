/*
 * Lets the player rebind the keyboard shoot, swap and pick keys. Start reads the keyboard binding
 * from the scene's InputManagerScript, shows the cursor and current labels, and wires each reset
 * button to arm a one-shot recorder in OnKeyRecord. OnGUI passes the next pressed key to that
 * recorder. The recorder updates the label and the binding field, then UpdateKeyboardProfile
 * applies the binding and stores it in the save.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class BindingsPanels : PopoverPanel
	{
		[Header("Labels")]
		public UILabel deviceLabel;
		public UILabel shootLabel;
		public UILabel swapLabel;
		public UILabel pickLabel;

		[Header("Buttons")]
		public UIButton shootResetButton;
		public UIButton swapResetButton;
		public UIButton pickResetButton;

		private InputManagerScript inputManagerScript;
		/// <summary>
		/// Only one recording runs at a time: while set, all three reset buttons ignore clicks, and
		/// the clicked one stays disabled until a key arrives.
		/// </summary>
		private bool isRecording;
		private Action<KeyCode> OnKeyRecord;
		private BindingForDevice binding;

		private void Start()
		{
			inputManagerScript = FindObjectOfType<InputManagerScript>();

			binding = inputManagerScript.KeyboardBinding;

			// The cursor is unlocked and shown so the reset buttons can be clicked with the mouse.
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			// Keeps deviceLabel naming the active device; the handler is removed in OnDestroy
			// because the event is static.
			InControl.InputManager.OnActiveDeviceChanged += ActiveDeviceChanged;
			deviceLabel.text = InControl.InputManager.ActiveDevice.Name;
			shootLabel.text = binding.shoot.ToString();
			swapLabel.text = binding.swap.ToString();
			pickLabel.text = binding.pick.ToString();

			shootResetButton.onClick.Add(new EventDelegate(() =>
			{
				if (!isRecording)
				{
					isRecording = true;
					shootResetButton.isEnabled = false;
					OnKeyRecord = k =>
					{
						shootLabel.text = k.ToString();
						isRecording = false;
						OnKeyRecord = null;
						shootResetButton.isEnabled = true;
						binding.shoot = k;
						UpdateKeyboardProfile();
					};
				}
			}));

			swapResetButton.onClick.Add(new EventDelegate(() =>
			{
				if (!isRecording)
				{
					isRecording = true;
					swapResetButton.isEnabled = false;
					OnKeyRecord = k =>
					{
						swapLabel.text = k.ToString();
						isRecording = false;
						OnKeyRecord = null;
						swapResetButton.isEnabled = true;
						binding.swap = k;
						UpdateKeyboardProfile();
					};
				}
			}));
			
			pickResetButton.onClick.Add(new EventDelegate(() =>
			{
				if (!isRecording)
				{
					isRecording = true;
					pickResetButton.isEnabled = false;
					OnKeyRecord = k =>
					{
						pickLabel.text = k.ToString();
						isRecording = false;
						OnKeyRecord = null;
						pickResetButton.isEnabled = true;
						binding.pick = k;
						UpdateKeyboardProfile();
					};
				}
			}));
		}

		/// <summary>
		/// Applies the edited binding to live input first, then records it in the save bindings and
		/// saves the game.
		/// </summary>
		private void UpdateKeyboardProfile()
		{
			inputManagerScript.UpdateKeyboardBinding(binding);
			GameSaveHandler.Bindings.SetBinding(binding);
			GameSaveHandler.SaveGame();
		}

		private void OnDestroy()
		{
			InControl.InputManager.OnActiveDeviceChanged -= ActiveDeviceChanged;
		}

		private void ActiveDeviceChanged(InControl.InputDevice device)
		{
			deviceLabel.text = InControl.InputManager.ActiveDevice.Name;
		}

		/// <summary>
		/// Reads the key in OnGUI because Event.current holds the pressed key code only during GUI
		/// events; events without a key code (layout) are skipped.
		/// </summary>
		private void OnGUI()
		{
			if (isRecording && Input.anyKeyDown && OnKeyRecord != null && Event.current.keyCode != KeyCode.None)
			{
				OnKeyRecord(Event.current.keyCode);
			}
		}
	}
}
