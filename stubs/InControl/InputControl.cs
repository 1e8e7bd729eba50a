// Stand-in for InControl: InputControlType, InputControl and TwoAxisInputControl (per-frame control state).
namespace InControl
{
    /// <summary>The controls a device exposes; profiles map sources onto them.</summary>
    public enum InputControlType
    {
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        LeftStickX,
        LeftStickY,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        Action1,
        Action2,
        Action3,
        Action4,
        Start
    }

    /// <summary>One control: keeps this frame's and last frame's value.</summary>
    public class InputControl
    {
        float thisValue;
        float lastValue;

        public float Value
        {
            get { return thisValue; }
        }

        public bool IsPressed
        {
            get { return thisValue != 0f; }
        }

        public bool State
        {
            get { return IsPressed; }
        }

        public bool WasPressed
        {
            get { return thisValue != 0f && lastValue == 0f; }
        }

        public bool WasReleased
        {
            get { return thisValue == 0f && lastValue != 0f; }
        }

        /// <summary>Moves to a new frame with the given value; true when the value changed.</summary>
        internal bool UpdateWithValue(float value)
        {
            lastValue = thisValue;
            thisValue = value;
            return thisValue != lastValue;
        }

        public static implicit operator float(InputControl control)
        {
            return control.Value;
        }
    }

    /// <summary>A pair of axes (e.g. the DPad), with HasChanged for the last frame.</summary>
    public class TwoAxisInputControl
    {
        public float X { get; private set; }

        public float Y { get; private set; }

        public bool HasChanged { get; private set; }

        internal void UpdateWithAxes(float x, float y)
        {
            HasChanged = x != X || y != Y;
            X = x;
            Y = y;
        }
    }
}
