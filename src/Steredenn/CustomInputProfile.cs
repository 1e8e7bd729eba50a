/*
 * Turns a BindingForDevice, which is a set of key codes, into InControl mappings so a keyboard can
 * drive the same virtual controls as a gamepad. UpdateFromBinding rebuilds both mapping arrays on
 * each call and then records the binding it used, so Binding matches the mappings that are in
 * place.
 */
using UnityEngine;
using InControl;

namespace Fenrirex.Steredenn
{
	public class CustomInputProfile : CustomInputDeviceProfile
	{
		public CustomInputProfile()
		{

		}

		public virtual void UpdateFromBinding(BindingForDevice binding)
		{
			// A null binding is logged and ignored, which leaves the previous mappings and Binding
			// untouched.
			if(binding == null)
			{
				Logger.LogError("INPUT - Invalid custom binding!", "red");
				return;
			}
			
			ButtonMappings = new[]{
				new InputControlMapping {
					Handle = "Shoot",
					Target = InputControlType.Action1,
					Source = KeyCodeButton( binding.shoot )
				},
				new InputControlMapping {
					Handle = "Back",
					Target = InputControlType.Action2,
					Source = KeyCodeButton( binding.back )
				},
				new InputControlMapping {
					Handle = "Switch weapons",
					Target = InputControlType.Action3,
					Source = KeyCodeButton( binding.swap )
				},
				new InputControlMapping {
					Handle = "Pick weapon",
					Target = InputControlType.Action4,
					Source = KeyCodeButton( binding.pick )
				},
				new InputControlMapping {
					Handle = "Pause",
					Target = InputControlType.Start,
					Source = KeyCodeButton( binding.start )
				},
			};

			// Each movement key drives one half of the left stick, so opposite keys such as left
			// and right feed the two directions of the same axis.
			AnalogMappings = new[] {
				new InputControlMapping {
					Handle = "Move Left",
					Target = InputControlType.LeftStickLeft,
					Source = KeyCodeButton( binding.left )
				},
				new InputControlMapping {
					Handle = "Move Right",
					Target = InputControlType.LeftStickRight,
					Source = KeyCodeButton( binding.right )
				},
				new InputControlMapping {
					Handle = "Move Up",
					Target = InputControlType.LeftStickUp,
					Source = KeyCodeButton( binding.up )
				},
				new InputControlMapping {
					Handle = "Move Down",
					Target = InputControlType.LeftStickDown,
					Source = KeyCodeButton( binding.down )
				}
			};

			Binding = binding;
		}

		public BindingForDevice Binding { get; protected set; }
	}

}
