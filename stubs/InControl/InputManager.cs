// Stand-in for InControl: InputManager (attached devices, active device, once-per-frame update), InControlManager and XInputDeviceManager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    /// <summary>Holds the attached devices and picks the active one (the device that last had input).</summary>
    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static InputDevice activeDevice = InputDevice.Null;
        static int lastUpdateFrame = int.MinValue;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        public static readonly ReadOnlyCollection<InputDevice> Devices = devices.AsReadOnly();

        public static bool EnableXInput { get; set; }

        public static bool KeyboardOnly { get; set; }

        /// <summary>The device that last had input; a device named "None" until then.</summary>
        public static InputDevice ActiveDevice
        {
            get
            {
                Update();
                return activeDevice;
            }
        }

        public static void AttachDevice(InputDevice inputDevice)
        {
            if (devices.Contains(inputDevice))
            {
                return;
            }
            devices.Add(inputDevice);
            OnDeviceAttached?.Invoke(inputDevice);
        }

        /// <summary>Drops every device (a fresh InControlManager starts from none).</summary>
        internal static void Setup()
        {
            devices.Clear();
            activeDevice = InputDevice.Null;
            lastUpdateFrame = int.MinValue;
        }

        /// <summary>Updates every device once per engine frame; later calls in the same frame do nothing.</summary>
        internal static void Update()
        {
            int frame = Time.frameCount;
            if (frame == lastUpdateFrame)
            {
                return;
            }
            lastUpdateFrame = frame;

            InputDevice latest = activeDevice;
            foreach (InputDevice device in devices.ToArray())
            {
                device.UpdateControls(frame);
                if (device.LastChangeFrame > latest.LastChangeFrame)
                {
                    latest = device;
                }
            }
            if (latest != activeDevice)
            {
                activeDevice = latest;
                OnActiveDeviceChanged?.Invoke(latest);
            }
        }
    }

    /// <summary>The scene component that sets up InputManager and updates it each frame; its object is kept across scene loads.</summary>
    public class InControlManager : MonoBehaviour
    {
        public bool enableXInput;

        void OnEnable()
        {
            DontDestroyOnLoad(gameObject);
            InputManager.Setup();
            InputManager.EnableXInput = enableXInput;
        }

        void Update()
        {
            // Other components may set enableXInput after OnEnable (InputManagerScript does).
            InputManager.EnableXInput = enableXInput;
            InputManager.Update();
        }
    }

    /// <summary>XInput (Windows gamepads) availability check.</summary>
    public class XInputDeviceManager
    {
        public static bool CheckPlatformSupport(ICollection<string> errors)
        {
            if (OperatingSystem.IsWindows())
            {
                return true;
            }
            errors?.Add("XInput is only supported on Windows.");
            return false;
        }
    }
}
