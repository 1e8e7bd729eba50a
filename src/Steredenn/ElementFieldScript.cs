/*
 * Scatters a rock field ahead of the camera while the object scrolls, producing a strip of `width`
 * units in chunks whenever the generation point is left of the screen's right edge. Start fills
 * the visible width at once, then UpdateMe tracks consumed width and calls GenerateOnWidth for
 * more. A spent strip either restarts when looping or is followed by short, sparser tail strips.
 * Once the object has no children left, it disappears.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class ElementFieldScript : GenericRockStuffScript
    {
        [Header("Generator data")]
        public float width = 50f;
        [Range(0,1)]
        public float density = 0.7f;
        public float chunkWidth = 2f;
        public bool loop;

        private const float yMin = -3.5f;
        private const float yMax = 3.5f;

        private Vector3 generatorPosition;
        private Vector3 loopPosition;
        private float remainingWidth;

        /// <summary>
        /// World position of the viewport's top-right corner; only x is used, as the right edge
        /// past which generation waits.
        /// </summary>
        private Vector3 screenSize;

        private const int DECREASE_STEPS = 3;
        private int countdown;

        public override void Start()
        {
            base.Start();
            screenSize = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f));

            countdown = DECREASE_STEPS;

            remainingWidth = width;
            generatorPosition = transform.position + new Vector3(1f, 0f);

            this.GenerateOnWidth(screenSize.x);
        }

        protected override void UpdateMe()
        {
            base.UpdateMe();

            // Consumed width (width - remainingWidth) plus loopPosition, the offset carried over
            // from earlier strips, gives where the next chunk starts; resetting remainingWidth to
            // width zeroes the first term, so loopPosition keeps strips contiguous.
            generatorPosition = this.transform.position + loopPosition + new Vector3(width - remainingWidth, 0f);
            if (remainingWidth > 0f) // Generating
            {
                if (generatorPosition.x < screenSize.x)
                {
                    this.GenerateOnWidth(2f * chunkWidth);
                }
            }
            else // after generation
            {
                loopPosition = generatorPosition - this.transform.position;

                if (loop)
                {
                    remainingWidth = width;
                }
                else // No loop
                {
                    // A non-looping field ends with DECREASE_STEPS strips of width 5, each 0.1
                    // less dense: starting at 0.7 they run at 0.6, 0.5 and 0.4.
                    if (countdown > 0)
                    {
                        width = 5;
                        remainingWidth = width;
                        density -= 0.1f;

                        --countdown;
                    }
                    else
                    {
                        if (this.transform.childCount == 0)
                        {
                            this.Disappear();
                        }
                    }
                }
            }
        }

        private void GenerateOnWidth(float w)
        {
            // Width is charged up front, so remainingWidth can drop below zero and UpdateMe then
            // treats the strip as finished.
            this.remainingWidth -= w;

            Vector2 seed = new Vector2(UnityEngine.Random.Range(0f, 1000f), UnityEngine.Random.Range(0f, 1000f));

            // Steps x by random 0.1–0.15 units and picks a random y per step; the random seed
            // offsets the noise sample so each call yields a different pattern.
            for (float dx = generatorPosition.x; dx < generatorPosition.x + w; dx += UnityEngine.Random.Range(0.1f, 0.15f))
            {
                float dy = UnityEngine.Random.Range(yMin, yMax);

                float perlin = Mathf.PerlinNoise(seed.x + dx, seed.y + dy);
                // Higher density lowers the threshold: density 0.7 spawns a rock wherever the
                // noise exceeds 0.3.
                if (perlin > 1f - density)
                {
                    this.CreateRock(dx, dy, RandomEx.GetVector2(-1, 0, -1, 1), UnityEngine.Random.Range(this.minSpeed, this.maxSpeed));
                }
            }
        }

    }
}
