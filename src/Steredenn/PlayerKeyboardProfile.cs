/*
 * Keyboard device profile that fills its mappings either from a supplied binding or from the
 * stored default for the name Keyboard. After every rebuild it asks any InControlNGUI in the scene
 * to reload its binding state.
 */
using System;
using UnityEngine;
using InControl;

namespace Fenrirex.Steredenn
{
	public class PlayerKeyboardProfile : CustomInputProfile
	{
		public const string PROFILE_NAME = "Keyboard";
		
		public PlayerKeyboardProfile(BindingForDevice binding = null)
		{
			Name				= PROFILE_NAME;
			Meta				= "A keyboard profile.";
			SupportedPlatforms	= new[] { "Windows", "Mac", "Linux" };
			Sensitivity 		= 1.0f;
			LowerDeadZone 		= 0.0f;
			UpperDeadZone 		= 1.0f;
			
			if(binding == null)
			{
				UpdateFromBinding( InputBindings.DefaultProfile(PROFILE_NAME) );
			}
			else
			{
				UpdateFromBinding( binding );
			}
		}

		public override void UpdateFromBinding(BindingForDevice binding)
		{
			// The base call runs first so that the UI reload sees the new mappings.
			base.UpdateFromBinding(binding);

			var controller = UnityEngine.Object.FindObjectOfType<InControlNGUI>();
			if(controller != null)
			{
				controller.ReloadBindingState();
			}
		}
	}

}
