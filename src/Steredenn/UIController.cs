/*
 * Reads one-frame menu presses for player one, falling back to InControl's active device when no
 * player one device is set. The device is resolved again on every call. On a keyboard, Enter, Back
 * and the third to fifth actions come from Unity key checks instead of the device's bindings, so
 * the same menu code serves pads and keys.
 */
using InControl;
using UnityEngine;

namespace Fenrirex.Steredenn {
    public static class UIController {

        /// <summary>
        /// Input.anyKeyDown is true only on the frame a key or mouse button goes down.
        /// </summary>
        public static bool AnyWasPressed() {
            return Action1WasPressed() || Action2WasPressed() || Action3WasPressed()
                   || Action4WasPressed() || StartWasPressed()
                   || Input.anyKeyDown;
        }

        public static bool SubmitOrBackWasPressed() {
            return SubmitWasPressed() || BackWasPressed();
        }

        public static bool SubmitWasPressed() {
            return EnterWasPressed() || StartWasPressed();
        }


        /// <summary>
        /// On a keyboard, Return, keypad Enter and Space count, plus Action1 when InputDeviceEx
        /// allows shooting in menus; combining with |= checks every source. Other devices use
        /// Action1 alone.
        /// </summary>
        public static bool EnterWasPressed() {
            if(InputDeviceEx.IsKeyboard(Device())) {
                bool wasPressed = false;
                if(InputDeviceEx.ShootIsUsableInMenus(Device())) {
                    wasPressed |= Action1WasPressed();
                }
                wasPressed |= Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Space);
                return wasPressed;
            }
            return Action1WasPressed();
        }

        /// <summary>
        /// Escape on a keyboard, Action2 on any other device.
        /// </summary>
        public static bool BackWasPressed() {
            if(InputDeviceEx.IsKeyboard(Device())) {
                return Input.GetKeyDown(KeyCode.Escape);
            }
            return Action2WasPressed();
        }

        /// <summary>
        /// Action1 and Action2 always read the device bindings, whether or not it is a keyboard.
        /// </summary>
        public static bool Action1WasPressed() {
            return Device().Action1.WasPressed;
        }

        public static bool Action2WasPressed() {
            return Device().Action2.WasPressed;
        }

        /// <summary>
        /// On a keyboard, Action3 uses either Control key, Action4 either Alt key and Action5 Tab;
        /// on pads, Action5 accepts either bumper.
        /// </summary>
        public static bool Action3WasPressed() {
            if(InputDeviceEx.IsKeyboard(Device())) {
                return Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl);
            }
            return Device().Action3.WasPressed;
        }

        public static bool Action4WasPressed() {
            if(InputDeviceEx.IsKeyboard(Device())) {
                return Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt);
            }
            return Device().Action4.WasPressed;
        }

        public static bool Action5WasPressed() {
            if(InputDeviceEx.IsKeyboard(Device())) {
                return Input.GetKeyDown(KeyCode.Tab);
            }
            return Device().RightBumper.WasPressed || Device().LeftBumper.WasPressed;
        }

        public static bool StartWasPressed() {
            return Device().MenuWasPressed;
        }

        public static InputDevice Device() {
            return PlayerManagerScript.Player1Device ?? InputManager.ActiveDevice;
        }
    }
}
