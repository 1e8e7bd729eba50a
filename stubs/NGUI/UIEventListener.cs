// Stand-in for NGUI: UIEventListener (calls onClick when its object gets the OnClick message).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    /// <summary>The object's listener, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    protected void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
