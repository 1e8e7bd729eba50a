// Stand-in for NGUI: UICamera (the UI input camera: selection, control scheme and the custom input hook).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller
    }

    public delegate void OnCustomInput();

    /// <summary>Called each frame by the first enabled UI camera.</summary>
    public static OnCustomInput onCustomInput;
    public static GameObject selectedObject;
    public static ControlScheme currentScheme = ControlScheme.Mouse;

    /// <summary>The camera handling input; set while onCustomInput runs.</summary>
    public static UICamera current;

    public bool useMouse = true;
    public bool useTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;
    public KeyCode cancelKey1;

    private static readonly List<UICamera> list = new List<UICamera>();

    /// <summary>The Camera of the first enabled UI camera.</summary>
    public static Camera mainCamera
    {
        get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; }
    }

    protected void OnEnable()
    {
        list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }

    protected void Update()
    {
        // Cameras dropped without OnDisable (Engine.Reset) no longer count.
        list.RemoveAll(c => c == null);
        if (list.Count == 0 || list[0] != this)
        {
            return;
        }
        current = this;
        if (onCustomInput != null)
        {
            onCustomInput();
        }
        current = null;
    }
}
