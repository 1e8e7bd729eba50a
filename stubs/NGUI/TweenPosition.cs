// Stand-in for NGUI: TweenPosition (tweens the local position of its transform).
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public override void SetStartToCurrentValue()
    {
        from = transform.localPosition;
    }

    protected override void OnUpdate(float blend)
    {
        transform.localPosition = from * (1f - blend) + to * blend;
    }
}
