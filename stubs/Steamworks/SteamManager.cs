// Stand-in for the Steamworks.NET SteamManager helper: says whether Steam is up and pumps SteamAPI.RunCallbacks each frame.
using System;
using Steamworks;
using UnityEngine;

/// <summary>
/// Nothing in the game creates this component: the first read of Initialized while Steam is up
/// creates it on a kept object "SteamManager", whose Update delivers the queued Steam answers.
/// </summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    /// <summary>True unless the environment variable STEAM_OFFLINE is set (read on every call).</summary>
    public static bool Initialized
    {
        get
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STEAM_OFFLINE")))
            {
                return false;
            }
            if (instance == null)
            {
                var go = new GameObject("SteamManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SteamManager>();
            }
            return true;
        }
    }

    void Update()
    {
        SteamAPI.RunCallbacks();
    }
}
