using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no active MonoBehaviour of its own, on a host object that
/// survives scene loads. The host is created on first use.
/// </summary>
public class Loom : MonoBehaviour
{
    private static Loom current;

    public static Loom Current
    {
        get
        {
            if (current == null)
            {
                var host = new GameObject("Loom");
                DontDestroyOnLoad(host);
                current = host.AddComponent<Loom>();
            }
            return current;
        }
    }

    public static Coroutine RunCoroutine(IEnumerator routine)
    {
        return Current.StartCoroutine(routine);
    }
}
