// Stand-in for NGUI: TweenScale (tweens the local scale of its transform).
using UnityEngine;

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public override void SetStartToCurrentValue()
    {
        from = transform.localScale;
    }

    protected override void OnUpdate(float blend)
    {
        transform.localScale = from * (1f - blend) + to * blend;
    }
}
