// Stand-in for NGUI: UIButtonColor and UIButton (a button state; the button runs onClick on the OnClick message).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    public State state { get; set; }

    public void SetState(State state, bool instant)
    {
        this.state = state;
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private bool mIsEnabled = true;

    /// <summary>A disabled button shows the Disabled state and ignores clicks.</summary>
    public bool isEnabled
    {
        get { return mIsEnabled; }
        set
        {
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    protected void OnClick()
    {
        if (mIsEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
