// Stand-in for NGUI: UITweener (base of the tweens: plays from `from` to `to` over `duration` after `delay`).
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Forward = 1
    }
}

public abstract class UITweener : MonoBehaviour
{
    /// <summary>Maps progress 0..1 to the blend factor; null means linear.</summary>
    public AnimationCurve animationCurve;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float factor;
    private float sign = 1f;
    private float waited;

    public AnimationOrTween.Direction direction
    {
        get { return sign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    /// <summary>Advances the progress by this frame's time, applies it, and finishes at the end.</summary>
    protected void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (waited < delay)
        {
            waited += dt;
            if (waited < delay)
            {
                return;
            }
            dt = waited - delay;
        }

        factor = duration > 0f ? factor + sign * dt / duration : (sign > 0f ? 1f : 0f);
        bool finished = sign > 0f ? factor >= 1f : factor <= 0f;
        factor = Mathf.Clamp01(factor);
        Sample();

        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    /// <summary>The delay is waited again after the tween stops or is reset.</summary>
    protected void OnDisable()
    {
        waited = 0f;
    }

    public void PlayForward()
    {
        sign = 1f;
        enabled = true;
    }

    public void PlayReverse()
    {
        sign = -1f;
        enabled = true;
    }

    /// <summary>Moves back to the start of the current direction and applies it.</summary>
    public void ResetToBeginning()
    {
        waited = 0f;
        factor = sign < 0f ? 1f : 0f;
        Sample();
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        onFinished.Add(new EventDelegate(del));
    }

    public abstract void SetStartToCurrentValue();

    private void Sample()
    {
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor);
    }

    /// <summary>Applies the blend between from (0) and to (1).</summary>
    protected abstract void OnUpdate(float blend);
}
