// Stand-in for NGUI: UIToggle (a checked state that runs onChange when it changes).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mValue;

    public bool value
    {
        get { return mValue; }
        set
        {
            if (value != mValue)
            {
                mValue = value;
                EventDelegate.Execute(onChange);
            }
        }
    }
}
