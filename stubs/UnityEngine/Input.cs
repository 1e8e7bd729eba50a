// Stand-in for the Unity engine: Input (keys and mouse set by the host), Event (OnGUI's Event.current), Cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly List<KeyCode> pressed = new List<KeyCode>();
        private static List<KeyCode> down = new List<KeyCode>();
        private static readonly KeyCode[] mouseKeys =
        {
            KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2, KeyCode.Mouse3, KeyCode.Mouse4, KeyCode.Mouse5, KeyCode.Mouse6
        };

        public static Vector3 mousePosition { get; internal set; }

        public static bool anyKey => held.Count > 0 || down.Count > 0;

        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key) || down.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>Mouse buttons are the keys Mouse0..Mouse6 (Engine.PressKey(KeyCode.Mouse0)).</summary>
        public static bool GetMouseButton(int button)
        {
            return GetKey(mouseKeys[button]);
        }

        internal static void Press(KeyCode key)
        {
            if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        internal static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        internal static void NextFrame()
        {
            down = new List<KeyCode>(pressed);
            pressed.Clear();
        }

        /// <summary>The event OnGUI sees this frame: the first key pressed this frame (or none), with the held modifiers.</summary>
        internal static Event GuiEvent()
        {
            // OnGUI gets this one event per frame, carrying only the first key pressed this frame;
            // Unity calls OnGUI once per event, so each key press, and each layout and repaint
            // pass, arrives as its own Event.current.
            return new Event
            {
                keyCode = down.Count > 0 ? down[0] : KeyCode.None,
                shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift),
                control = GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl),
                alt = GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt),
                command = GetKey(KeyCode.LeftCommand) || GetKey(KeyCode.RightCommand),
                mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y)
            };
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Set only while OnGUI runs (Engine.Frame).</summary>
    public class Event
    {
        public static Event current { get; internal set; }

        public KeyCode keyCode { get; internal set; }

        public bool shift { get; internal set; }

        public bool control { get; internal set; }

        public bool alt { get; internal set; }

        public bool command { get; internal set; }

        /// <summary>GUI coordinates: from the top left.</summary>
        public Vector2 mousePosition { get; internal set; }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }
}
