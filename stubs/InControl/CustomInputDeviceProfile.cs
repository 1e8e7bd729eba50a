// Stand-in for InControl: CustomInputDeviceProfile, InputControlMapping and KeyCode sources (profiles map keys to controls).
using UnityEngine;

namespace InControl
{
    /// <summary>Base of the game's keyboard profiles: a name and the mappings a UnityInputDevice reads.</summary>
    public abstract class CustomInputDeviceProfile
    {
        public string Name { get; protected set; }

        public string Meta { get; protected set; }

        public string[] SupportedPlatforms { get; protected set; }

        public float Sensitivity { get; protected set; } = 1f;

        public float LowerDeadZone { get; protected set; }

        public float UpperDeadZone { get; protected set; } = 1f;

        public InputControlMapping[] ButtonMappings { get; protected set; }

        public InputControlMapping[] AnalogMappings { get; protected set; }

        /// <summary>A source that reads 1 while any of the keys is held.</summary>
        protected static InputControlSource KeyCodeButton(params KeyCode[] keyCodes)
        {
            return new UnityKeyCodeSource(keyCodes);
        }
    }

    /// <summary>One mapping: the source value drives the target control.</summary>
    public class InputControlMapping
    {
        public string Handle { get; set; }

        public InputControlType Target { get; set; }

        public InputControlSource Source { get; set; }
    }

    /// <summary>Where a mapped control's raw value comes from.</summary>
    public interface InputControlSource
    {
        float GetValue();
    }

    /// <summary>Keys read through the engine's Input.GetKey.</summary>
    public class UnityKeyCodeSource : InputControlSource
    {
        readonly KeyCode[] keyCodes;

        public UnityKeyCodeSource(params KeyCode[] keyCodes)
        {
            this.keyCodes = keyCodes;
        }

        public float GetValue()
        {
            foreach (KeyCode key in keyCodes)
            {
                if (Input.GetKey(key))
                {
                    return 1f;
                }
            }
            return 0f;
        }
    }
}
