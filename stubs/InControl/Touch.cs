// Stand-in for InControl's touch layer: Touch, TouchControl (+ button/stick controls), TouchManager, TouchUnitType, Utility. Plain state, no touch input.
using UnityEngine;

namespace InControl
{
    /// <summary>One finger on the screen.</summary>
    public class Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public enum TouchUnitType
    {
        Percent
    }

    /// <summary>Base of on-screen touch controls. No touch input exists here, so nothing drives these calls.</summary>
    public abstract class TouchControl : MonoBehaviour
    {
        public enum ButtonTarget
        {
            Action1,
            Action3,
            Action4
        }

        public enum AnalogTarget
        {
            LeftStick
        }

        public virtual void CreateControl()
        {
        }

        public virtual void DestroyControl()
        {
        }

        public virtual void ConfigureControl()
        {
        }

        public virtual void SubmitControlState(ulong updateTick, float deltaTime)
        {
        }

        public virtual void CommitControlState(ulong updateTick, float deltaTime)
        {
        }

        public virtual void TouchBegan(Touch touch)
        {
        }

        public virtual void TouchMoved(Touch touch)
        {
        }

        public virtual void TouchEnded(Touch touch)
        {
        }

        public virtual void DrawGizmos()
        {
        }

        /// <summary>Would feed the touch device; there is no touch device in this stand-in.</summary>
        protected void SubmitButtonState(ButtonTarget target, bool state, ulong updateTick, float deltaTime)
        {
        }

        /// <summary>Would feed the touch device; there is no touch device in this stand-in.</summary>
        protected void SubmitAnalogValue(AnalogTarget target, Vector2 value, float lowerDeadZone, float upperDeadZone, ulong updateTick, float deltaTime)
        {
        }
    }

    public class TouchButtonControl : TouchControl
    {
    }

    public class TouchVirtualStickControl : TouchControl
    {
    }

    /// <summary>Scene component for the touch controls, and screen-to-world conversions through the main camera.</summary>
    public class TouchManager : MonoBehaviour
    {
        public bool controlsEnabled = true;

        public static Vector3 ScreenToWorldPoint(Vector2 point)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return point;
            }
            return camera.ScreenToWorldPoint(new Vector3(point.x, point.y, -camera.transform.position.z));
        }

        /// <summary>A rect in percent of the screen, as world coordinates.</summary>
        public static Rect ConvertToWorld(Rect rect, TouchUnitType unitType)
        {
            Vector3 min = ScreenToWorldPoint(new Vector2(rect.x * Screen.width / 100f, rect.y * Screen.height / 100f));
            Vector3 max = ScreenToWorldPoint(new Vector2((rect.x + rect.width) * Screen.width / 100f, (rect.y + rect.height) * Screen.height / 100f));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }

    public static class Utility
    {
        public static void DrawRectGizmo(Rect rect, Color color)
        {
            Gizmos.color = color;
            Gizmos.DrawWireCube(rect.center, rect.size);
        }
    }
}
