using System;
using Fenrirex.Steredenn;
using UnityEngine;

/// <summary>
/// Plays sprite animations (SimpleAnimation) on the SpriteRenderer of its object. The default
/// animation loops; any other animation plays once, then the default resumes. SetDefault changes
/// which animation is the default without cutting the one playing; RestoreDefault goes back to
/// defaultAnimation. With destroyAtEnd, the object is done when its default animation ends:
/// OnDestruction is raised, and with no listener the object is destroyed.
/// </summary>
public class SimpleAnimator : MonoBehaviour
{
    #region Fields

    public SimpleAnimation defaultAnimation;
    public SimpleAnimation[] clips;

    /// <summary>
    /// Playback speed factor (1 = each animation's own frame rate).
    /// </summary>
    public float speed = 1f;

    /// <summary>
    /// Plays the default animation once and ends there (special effects).
    /// </summary>
    public bool destroyAtEnd;

    /// <summary>
    /// Raised with this object when the default animation of a destroyAtEnd animator ends.
    /// </summary>
    public event Action<GameObject> OnDestruction;

    // Playback state, not part of the object's saved data (a copy starts afresh).
    [NonSerialized] private SimpleAnimation current;
    [NonSerialized] private SimpleAnimation defaultOverride;
    [NonSerialized] private bool playingDefault;
    [NonSerialized] private bool ended;
    [NonSerialized] private int frame;
    [NonSerialized] private float frameTime;
    [NonSerialized] private Action<SimpleAnimation> onEnd;
    [NonSerialized] private SpriteRenderer spriteRenderer;

    #endregion

    #region Properties

    /// <summary>
    /// The animation shown, null before the first one starts or without any default.
    /// </summary>
    public SimpleAnimation Current
    {
        get { return current; }
    }

    /// <summary>
    /// Index of the frame shown. Setting it shows that frame (clamped to the animation) at once.
    /// </summary>
    public int Frame
    {
        get { return frame; }
        set
        {
            int count = current != null && current.frames != null ? current.frames.Length : 0;
            frame = Math.Max(0, Math.Min(value, count - 1));
            frameTime = 0f;
            ShowFrame();
        }
    }

    /// <summary>
    /// True holds the current frame: frames then only change through Frame.
    /// </summary>
    [field: NonSerialized]
    public bool DisableAutoNextFrame { get; set; }

    private SimpleAnimation DefaultClip
    {
        get { return defaultOverride ?? defaultAnimation; }
    }

    #endregion

    #region Playing

    public void Play(string name)
    {
        Play(name, false, false);
    }

    /// <summary>
    /// Plays the named animation once, then the default. With restart false, a call for the
    /// animation already playing changes nothing. A missing animation is skipped, with a warning
    /// when it is mandatory. onEnd runs with the animation when it has played to its end.
    /// </summary>
    public void Play(string name, bool restart, bool mandatory, Action<SimpleAnimation> onEnd = null)
    {
        var clip = Find(name);
        if (clip == null)
        {
            if (mandatory)
                Logger.LogWarning(gameObject.name + ": missing animation " + name, "#ff5000ff");
            return;
        }

        if (clip == current && !restart && !ended)
            return;

        StartClip(clip, false);
        this.onEnd = onEnd;
    }

    public bool Contains(string name)
    {
        return Find(name) != null;
    }

    /// <summary>
    /// Makes the named animation the default, the one looped between other animations.
    /// </summary>
    public void SetDefault(string name)
    {
        var clip = Find(name);
        if (clip == null)
        {
            Logger.LogWarning(gameObject.name + ": missing animation " + name, "#ff5000ff");
            return;
        }
        defaultOverride = clip;
        FollowDefault();
    }

    /// <summary>
    /// Makes defaultAnimation the default again.
    /// </summary>
    public void RestoreDefault()
    {
        defaultOverride = null;
        FollowDefault();
    }

    /// <summary>
    /// Starts the default animation from its first frame, dropping the one playing.
    /// </summary>
    public void Reset()
    {
        ended = false;
        StartClip(DefaultClip, true);
    }

    #endregion

    #region Frames

    private void Update()
    {
        if (ended)
            return;

        if (current == null)
        {
            // First frame: show the default's first frame.
            if (DefaultClip != null)
                StartClip(DefaultClip, true);
            return;
        }
        FollowDefault();

        if (current.frames == null || current.frames.Length == 0 || current.frameRate <= 0f)
        {
            if (!playingDefault)
                ClipEnded();
            return;
        }

        if (DisableAutoNextFrame)
            return;

        frameTime += Time.deltaTime * speed;
        float frameDuration = 1f / current.frameRate;
        while (frameTime >= frameDuration)
        {
            frameTime -= frameDuration;
            if (frame + 1 < current.frames.Length)
            {
                frame++;
                ShowFrame();
            }
            else
            {
                // Ending starts another animation (or stops), which restarts the frame time.
                ClipEnded();
                break;
            }
        }
    }

    private void ClipEnded()
    {
        if (playingDefault)
        {
            if (destroyAtEnd)
            {
                ended = true;
                if (OnDestruction != null)
                    OnDestruction(gameObject);
                else
                    Destroy(gameObject);
            }
            else
            {
                frame = 0;
                frameTime = 0f;
                ShowFrame();
            }
            return;
        }

        // The default starts before onEnd runs, so onEnd may play another animation.
        var finished = current;
        var callback = onEnd;
        StartClip(DefaultClip, true);
        if (callback != null)
            callback(finished);
    }

    /// <summary>
    /// Switches to a new default at once when the default is what is playing.
    /// </summary>
    private void FollowDefault()
    {
        if (playingDefault && current != DefaultClip && DefaultClip != null)
            StartClip(DefaultClip, true);
    }

    private void StartClip(SimpleAnimation clip, bool isDefault)
    {
        current = clip;
        playingDefault = isDefault;
        ended = false;
        onEnd = null;
        frame = 0;
        frameTime = 0f;
        ShowFrame();
    }

    private void ShowFrame()
    {
        if (current == null || current.frames == null || frame >= current.frames.Length)
            return;

        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
            spriteRenderer.sprite = current.frames[frame];
    }

    private SimpleAnimation Find(string name)
    {
        if (clips != null)
        {
            foreach (var clip in clips)
            {
                if (clip != null && clip.name == name)
                    return clip;
            }
        }
        if (defaultAnimation != null && defaultAnimation.name == name)
            return defaultAnimation;
        return null;
    }

    #endregion
}
