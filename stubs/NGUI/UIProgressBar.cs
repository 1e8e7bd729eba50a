// Stand-in for NGUI: UIProgressBar and UISlider (a 0..1 value that runs onChange when it changes).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public UIWidget backgroundWidget;

    private float mValue = 1f;

    /// <summary>Clamped to 0..1.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != mValue)
            {
                mValue = v;
                EventDelegate.Execute(onChange);
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}
