// Stand-in for NGUI: UIRect (base of widgets and panels; holds the four anchors).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a target, a relative point on it (0..1) and an offset in pixels.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        private AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public bool isAnchoredHorizontally
    {
        get { return leftAnchor.target != null || rightAnchor.target != null; }
    }

    public bool isAnchoredVertically
    {
        get { return bottomAnchor.target != null || topAnchor.target != null; }
    }

    /// <summary>Anchors all four sides to the object, offset by the given pixels.</summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        SetSide(leftAnchor, t, 0f, left);
        SetSide(bottomAnchor, t, 0f, bottom);
        SetSide(rightAnchor, t, 1f, right);
        SetSide(topAnchor, t, 1f, top);
    }

    private static void SetSide(AnchorPoint anchor, Transform target, float relative, int absolute)
    {
        anchor.target = target;
        anchor.relative = relative;
        anchor.absolute = absolute;
    }
}
