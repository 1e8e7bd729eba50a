// Stand-in for the legacy FMOD Studio Unity integration: FMOD_StudioSystem, the shared Studio system that makes event instances.
using System.Collections.Generic;
using UnityEngine;

public class FMOD_StudioSystem
{
    static FMOD_StudioSystem shared;

    readonly FMOD.Studio.System system = new FMOD.Studio.System();

    /// <summary>Made on first use, like the integration's self-creating singleton.</summary>
    public static FMOD_StudioSystem instance
    {
        get
        {
            if (shared == null)
            {
                shared = new FMOD_StudioSystem();
            }
            return shared;
        }
    }

    /// <summary>A fresh system at the next use (Engine.Reset).</summary>
    internal static void Reset()
    {
        shared = null;
    }

    /// <summary>Every one-shot played, by event path and position, oldest first (what the host can hear).</summary>
    public List<KeyValuePair<string, Vector3>> OneShots { get; } = new List<KeyValuePair<string, Vector3>>();

    public FMOD.Studio.System System
    {
        get { return system; }
    }

    /// <summary>A new, not yet started instance of the asset's event; null when the asset names no path.</summary>
    public FMOD.Studio.EventInstance GetEvent(FMODAsset asset)
    {
        if (asset == null || string.IsNullOrEmpty(asset.path))
        {
            return null;
        }
        return new FMOD.Studio.EventInstance();
    }

    /// <summary>Starts a fire-and-forget instance at the position with the volume, then releases it.</summary>
    public void PlayOneShot(string path, Vector3 position, float volume)
    {
        var instance = new FMOD.Studio.EventInstance();
        instance.setVolume(volume);
        instance.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(position));
        instance.start();
        instance.release();
        OneShots.Add(new KeyValuePair<string, Vector3>(path, position));
    }
}
