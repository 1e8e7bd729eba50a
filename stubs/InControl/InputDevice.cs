// Stand-in for InControl: InputDevice (a set of controls updated once per frame) and UnityInputDevice (profile-driven keyboard device).
using System;

namespace InControl
{
    /// <summary>A device: one InputControl per InputControlType plus the DPad pair.</summary>
    public class InputDevice
    {
        static readonly int ControlCount = Enum.GetValues(typeof(InputControlType)).Length;

        /// <summary>The device InputManager.ActiveDevice returns while no device has had input.</summary>
        internal static readonly InputDevice Null = new InputDevice("None");

        readonly InputControl[] controls = new InputControl[ControlCount];
        readonly TwoAxisInputControl dPad = new TwoAxisInputControl();

        /// <summary>Frame of the last change of any control; -1 before any input.</summary>
        internal long LastChangeFrame = -1;

        public InputDevice(string name)
        {
            Name = name;
            for (int i = 0; i < ControlCount; i++)
            {
                controls[i] = new InputControl();
            }
        }

        public string Name { get; protected set; }

        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl LeftStickX { get { return GetControl(InputControlType.LeftStickX); } }
        public InputControl LeftStickY { get { return GetControl(InputControlType.LeftStickY); } }

        /// <summary>
        /// Reading DPad updates input first, as GetControl does for the other controls; in
        /// InControl the properties only return controls, which InputManager updates once per
        /// frame.
        /// </summary>
        public TwoAxisInputControl DPad
        {
            get
            {
                InputManager.Update();
                return dPad;
            }
        }

        public bool MenuWasPressed
        {
            get { return GetControl(InputControlType.Start).WasPressed; }
        }

        InputControl GetControl(InputControlType type)
        {
            // Controls read before this frame's InControlManager.Update still see this frame.
            InputManager.Update();
            return controls[(int)type];
        }

        /// <summary>No motors on the devices of this stand-in (keyboard only).</summary>
        public virtual void Vibrate(float leftMotor, float rightMotor)
        {
        }

        /// <summary>Fills the raw value of each control for this frame; nothing for a plain device.</summary>
        protected virtual void ReadValues(float[] values)
        {
        }

        internal void UpdateControls(long frame)
        {
            var values = new float[ControlCount];
            ReadValues(values);
            values[(int)InputControlType.LeftStickX] = Axis(values, InputControlType.LeftStickX, InputControlType.LeftStickRight, InputControlType.LeftStickLeft);
            values[(int)InputControlType.LeftStickY] = Axis(values, InputControlType.LeftStickY, InputControlType.LeftStickUp, InputControlType.LeftStickDown);

            bool changed = false;
            for (int i = 0; i < ControlCount; i++)
            {
                changed |= controls[i].UpdateWithValue(values[i]);
            }
            dPad.UpdateWithAxes(
                values[(int)InputControlType.DPadRight] - values[(int)InputControlType.DPadLeft],
                values[(int)InputControlType.DPadUp] - values[(int)InputControlType.DPadDown]);
            if (changed)
            {
                LastChangeFrame = frame;
            }
        }

        static float Axis(float[] values, InputControlType axis, InputControlType positive, InputControlType negative)
        {
            float v = values[(int)axis] + values[(int)positive] - values[(int)negative];
            return Math.Clamp(v, -1f, 1f);
        }
    }

    /// <summary>A device whose controls come from a profile's mappings (KeyCode sources read from UnityEngine.Input).</summary>
    public class UnityInputDevice : InputDevice
    {
        public UnityInputDevice(CustomInputDeviceProfile profile)
            : base(profile.Name)
        {
            Initialize(profile);
        }

        public CustomInputDeviceProfile Profile { get; private set; }

        public void Initialize(CustomInputDeviceProfile profile)
        {
            Profile = profile;
            Name = profile.Name;
        }

        protected override void ReadValues(float[] values)
        {
            Read(Profile.ButtonMappings, values);
            Read(Profile.AnalogMappings, values);
        }

        static void Read(InputControlMapping[] mappings, float[] values)
        {
            if (mappings == null)
            {
                return;
            }
            foreach (InputControlMapping mapping in mappings)
            {
                float v = mapping.Source != null ? mapping.Source.GetValue() : 0f;
                int target = (int)mapping.Target;
                if (Math.Abs(v) > Math.Abs(values[target]))
                {
                    values[target] = v;
                }
            }
        }
    }
}
