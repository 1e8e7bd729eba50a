/*
 * Base class for anything a player can pick up. It tracks picked and destroyed flags for
 * subclasses, lazily caches the Collider2D, and on destruction asks the subclass to hide its
 * content unless the game is quitting.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public abstract class PickableScript : MonoBehaviour
    {
        protected bool picked;
        protected bool destroyed;

        Collider2D col2d = null;
        public Collider2D Collider2D
        {
            get
            {
                if (col2d == null)
                {
                    // Looked up again on each access until a collider is found.
                    col2d = GetComponent<Collider2D>();
                }
                return col2d;
            }
        }

        protected virtual void OnDestroy()
        {
            // Set before HideContent runs so that subclass overrides can tell they are being
            // called during destruction.
            destroyed = true;
            if (!SteredennGameScript.IsQuitting)
            {
                HideContent();
            }
        }

        public abstract void Picked(PlayerScript player);
        public abstract void DisplayContent();
        public abstract void HideContent();
        public abstract bool Enabled { get; }
    }
}
