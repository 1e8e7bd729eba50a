/*
 * Picks one skin at random, weighted by probability, and applies its sprite and animations to the
 * object's SpriteRenderer and SimpleAnimator. Awake does this once; Randomize is public, so it can
 * be called again to re-roll the skin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    [System.Serializable]
    public class Skin
    {
        public Sprite mainSprite;
        public SimpleAnimation defaultAnimation;
        public SimpleAnimation[] animations;
        /// <summary>
        /// Passed with its skin as the weight for RandomEx.RandomProbability.
        /// </summary>
        public float probability = 1.0f;
    }

    /// <summary>
    /// Use a different skin when created
    /// MonoBehaviour is named SkinScript instead of SkinMgr because there was probably a stupid shell "completion" bug
    /// </summary>
    public class SkinScript : MonoBehaviour
    {
        [Header("Skins")]
        /// <summary>
        /// All skins that we can use
        /// </summary>
        [Tooltip("Change apparence/animations but keep the same properties")]
        public Skin[] skins;

        /// <summary>
        /// Runs in Awake, so the skin is set before any Start method.
        /// </summary>
        void Awake()
        {
            this.Randomize();
        }

        public void Randomize()
        {
            // An empty array leaves the sprite and animator as they are.
            if (skins.Length > 0)
            {
                var spriteRenderer = GetComponent<SpriteRenderer>();
                var animator = GetComponent<SimpleAnimator>();

                var probabilities = new List<KeyValuePair<float, Skin>>();
                foreach (var skin in skins)
                {
                    probabilities.Add(new KeyValuePair<float, Skin>(skin.probability, skin));
                }
                var skinToUse = RandomEx.RandomProbability<Skin>(probabilities);
                // A null pick changes nothing.
                if (skinToUse != null)
                {
                    if (spriteRenderer != null)
                    {
                        spriteRenderer.sprite = skinToUse.mainSprite;
                    }
                    if (animator != null)
                    {
                        animator.defaultAnimation = skinToUse.defaultAnimation;
                        animator.clips = skinToUse.animations;
                        // Called after the clips are replaced, so the animator restarts with the
                        // new skin's set.
                        animator.Reset();
                    }
                }
            }
        }
    }
}
