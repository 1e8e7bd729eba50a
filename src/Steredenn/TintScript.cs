using UnityEngine;

namespace Fenrirex.Steredenn
{
    [System.Serializable]
    public class Tint
    {
        public string id;
        public Material material;
    }

    /// <summary>
    /// Simple script that applies a filter (2dtoolkit). When Unity finally support shader, all will be better :)
    /// </summary>
    public class TintScript : MonoBehaviour
    {
        /// <summary>
        /// The different tints.
        /// </summary>
        [Header("Tints")]
        public Tint[] tints;

        /// <summary>
        /// Sets the tint id and apply the material to the sprite renderer (for sprites) or UI2DSprite (for ui)
        /// </summary>
        public void SetTint(string id)
        {
            // A null or empty id does nothing and keeps the current material.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // Search for the tint
            Material mat = null;
            // The first match wins, so duplicate ids after it are ignored.
            foreach (var t in this.tints)
            {
                if (t.id == id)
                {
                    mat = t.material;
                    break;
                }
            }

            // An unknown id is logged and leaves both renderers unchanged.
            if (mat == null)
            {
                Logger.LogError("Unknow tint " + id + " " + this, "red");
                return;
            }

            // Apply
            this.ApplyOnSprite(mat);
            // Applied to both kinds of renderer, so one object can tint either a SpriteRenderer or
            // a UI2DSprite.
            this.ApplyOnUISprite(mat);
        }

        private void ApplyOnSprite(Material mat)
        {
            var sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                sprite.material = mat;
            }
        }

        private void ApplyOnUISprite(Material mat)
        {
            var uisprite = GetComponent<UI2DSprite>();
            if (uisprite != null)
            {
                uisprite.material = mat;
            }
        }
    }
}
