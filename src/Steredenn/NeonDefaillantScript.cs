/*
 * Makes a light flicker at random. Awake caches the object's SimpleAnimator and starts an endless
 * coroutine that waits 0.5 to 3 seconds, then plays one of two cut animations.
 */
using UnityEngine;
using System.Collections;

namespace Fenrirex.Steredenn
{
    public class NeonDefaillantScript : MonoBehaviour
    {
        private SimpleAnimator animator;

        private void Awake()
        {
            animator = GetComponent<SimpleAnimator>();
            StartCoroutine(PlayCuts());
        }

        /// <summary>
        /// Play a random flick on the blinking light
        /// </summary>
        IEnumerator PlayCuts()
        {
            while (true)
            {
                // every 0.5 - 3 seconds
                yield return new WaitForSeconds(Random.Range(0.5f, 3f));

                // Integer Random.Range excludes its max and returns 0 or 1, so each cut is equally
                // likely.
                if (animator != null)
                {
                    // cut 1 or 2
                    animator.Play(Random.Range(0, 2) % 2 == 0 ? "cut1" : "cut2");
                }
            }
        }
    }
}
