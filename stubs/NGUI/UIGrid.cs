// Stand-in for NGUI: UIGrid and UITable (lay out their active children in a row).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    /// <summary>Places the active children one cell apart along x, in child order.</summary>
    public void Reposition()
    {
        int n = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                child.localPosition = new Vector3(cellWidth * n++, 0f, child.localPosition.z);
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    /// <summary>Places the active children side by side along x, each as wide as its widget.</summary>
    public void Reposition()
    {
        float x = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                child.localPosition = new Vector3(x, 0f, child.localPosition.z);
                UIWidget widget = child.GetComponent<UIWidget>();
                x += widget != null ? widget.width : 0f;
            }
        }
    }
}
