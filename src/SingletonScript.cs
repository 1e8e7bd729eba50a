/*
 * Keeps the first instance alive across scene loads, and destroys the whole GameObject of any
 * later copy in Awake.
 */
using UnityEngine;

namespace Fenrirex
{
    public class SingletonScript : MonoBehaviour
    {
        static SingletonScript instance;

        void Awake() {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(instance.gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
