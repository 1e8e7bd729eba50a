/*
 * Drives InControl gamepad vibration that fades linearly to zero. Vibrate records the device and
 * starting strength, and Update lowers the strength each frame on unscaled time. A change of
 * active device, or destroying the component, stops the last device's motors.
 */
using InControl;
using Fenrirex.Steredenn;
using UnityEngine;

namespace Fenrirex
{
    public class Rumbler : MonoBehaviour
    {
        Vector2 force;
        Vector2 maxForce;
        float duration;
        float maxDuration;
        InputDevice lastDevice;

        void Awake()
        {
            InputManager.OnActiveDeviceChanged += ActiveDeviceChanged;
        }

        void ActiveDeviceChanged(InputDevice obj)
        {
            if (lastDevice != null)
            {
                SetVibration(lastDevice, 0, 0);
                lastDevice = null;
            }
        }

        void OnDestroy()
        {
            InputManager.OnActiveDeviceChanged -= ActiveDeviceChanged;
            if (lastDevice != null)
            {
                SetVibration(lastDevice, 0, 0);
                lastDevice = null;
            }
        }

        void Update()
        {
            if (lastDevice == null)
                return;

            if (duration > 0)
            {
                duration -= Time.unscaledDeltaTime;
                // Vibrate(0.8, 0.4, 1) gives (0.6, 0.3) after 0.25 s. Lerp clamps t, so the frame
                // where duration drops below zero sends zero.
                force = Vector2.Lerp(maxForce, Vector2.zero, (1f - duration / maxDuration));
                SetVibration(lastDevice, force.x, force.y);
            }
        }

        public void Vibrate(InputDevice device, float leftMotor, float rightMotor, float newDuration)
        {
            lastDevice = device;
            force = new Vector2(leftMotor, rightMotor);
            // A shorter request can't end a running one early, but it restarts the fade from the
            // new strengths.
            duration = Mathf.Max(duration, newDuration);
            maxDuration = duration;
            maxForce = force;
        }

        void SetVibration(InputDevice device, float leftMotor, float rightMotor)
        {
            if (!GameSaveHandler.Settings.allowRumble)
                return;

            // Reaches the device only when saved settings allow rumble and XInput is enabled.
            if (InputManager.EnableXInput == true)
                device.Vibrate(leftMotor, rightMotor);
        }
    }
}
