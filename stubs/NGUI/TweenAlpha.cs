// Stand-in for NGUI: TweenAlpha (tweens the alpha of the widget on its object).
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIWidget widget;

    private UIWidget Widget
    {
        get
        {
            if (widget == null)
            {
                // Only a UIWidget is tweened here; NGUI's TweenAlpha also fades panels and
                // renderers.
                widget = GetComponent<UIWidget>();
            }
            return widget;
        }
    }

    public override void SetStartToCurrentValue()
    {
        if (Widget != null)
        {
            from = Widget.alpha;
        }
    }

    protected override void OnUpdate(float blend)
    {
        if (Widget != null)
        {
            Widget.alpha = from + (to - from) * blend;
        }
    }
}
