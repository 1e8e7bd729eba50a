// Stand-in for the legacy FMOD Studio Unity integration: FMODAsset, the asset that names one event by its path.
using UnityEngine;

public class FMODAsset : ScriptableObject
{
    /// <summary>Event path, e.g. "event:/Music/Menu".</summary>
    public string path;
}
