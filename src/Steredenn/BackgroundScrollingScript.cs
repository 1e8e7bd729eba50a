/*
 * Scrolls a background and, when looping, recycles its child sprites. A part that has moved past
 * the trailing screen edge and is no longer visible to the main camera is moved behind the last
 * one, so a few sprites form an endless strip. InitializeLooping orders the parts and measures the
 * strip once; UpdateMe then moves at most one part per frame. GetMovement can add the player's
 * logical scrolling and stop an axis at maxScrolling.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Fenrirex.Steredenn
{
    public class BackgroundScrollingScript : ScrollingScript
    {
        /// <summary>
        /// When set, an axis stops moving once its next position, multiplied by direction, would
        /// exceed maxScrolling on that axis.
        /// </summary>
        public bool limitScrolling = false;
        public Vector2 maxScrolling = Vector2.zero;
        /// <summary>
        /// Turns part recycling on; StartMe calls InitializeLooping only if this is already set.
        /// </summary>
        public bool isLooping = false;

        public bool relativeToLogicalScrolling = false;

        /// <summary>
        /// Start offset written by the loader for each new background.
        /// </summary>
        public Vector2 zeroPosition;

        /// <summary>
        /// Added to every recycled part's new position: the first part's local position, clamped to
        /// non-negative and zeroed on axes without movement.
        /// </summary>
        Vector2 gap = Vector2.zero;

        /// <summary>
        /// World point of the viewport's top-right corner. UpdateMe treats it as the screen's
        /// half-size, with its negative as the opposite edge.
        /// </summary>
        Vector2 screenWorldSize;
        List<SpriteRenderer> backgroundParts;
        /// <summary>
        /// Distance between the first and last part centres on each axis.
        /// </summary>
        Vector2 repeatableSize;

        /// <summary>
        /// Resets the accumulated scroll and starts at the configured speed.
        /// </summary>
        protected override void AwakeMe()
        {
            ScrollValue = Vector3.zero;
            currentSpeed = speed;
        }

        protected override void StartMe()
        {
            screenWorldSize = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f));

            if (isLooping)
            {
                InitializeLooping();
            }
        }
        /// <summary>
        /// Only direct children with a SpriteRenderer count as parts.
        /// </summary>
        public void InitializeLooping()
        {
            backgroundParts = new List<SpriteRenderer>();
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                var spriteRenderer = child.GetComponent<SpriteRenderer>();

                if (spriteRenderer != null)
                {
                    backgroundParts.Add(spriteRenderer);
                }
            }

            if (backgroundParts.Count == 0)
            {
                Logger.LogError("Nothing to scroll!", "red");
                return;
            }

            // create gap - fixed (bug)
            if (direction.x != 0)
            {
                // Puts the next part to leave first: moving left (x = -1) the key is x, so the
                // leftmost part leads. When both axes are non-zero, the y sort replaces the x
                // order.
                backgroundParts = backgroundParts.OrderBy(t => t.transform.position.x * (-1 * direction.x)).ToList();
            }
            if (direction.y != 0)
            {
                backgroundParts = backgroundParts.OrderBy(t => t.transform.position.y * (-1 * direction.y)).ToList();
            }

            // Example: three parts 20 wide at x 0, 20, 40 give repeatableSize.x = 40, so a
            // recycled part jumps 40 + 20 = 60 and lands right after the last.
            SpriteRenderer first = backgroundParts.First();
            SpriteRenderer last = backgroundParts.Last();

            gap = first.transform.localPosition;
            if (gap.x < 0f)
            {
                gap.x = 0f;
            }
            if (gap.y < 0f)
            {
                gap.y = 0f;
            }

            if (direction.x == 0)
            {
                gap.x = 0f;
            }
            if (direction.y == 0)
            {
                gap.y = 0f;
            }
                
            // define the repeatable size
            repeatableSize = new Vector2(Mathf.Abs(last.transform.position.x - first.transform.position.x), Mathf.Abs(last.transform.position.y - first.transform.position.y));
        }

        protected override Vector3 GetMovement()
        {
            var value = base.GetMovement();

            // Adds this frame's logical scroll from the player when present.
            if(relativeToLogicalScrolling)
            {
                value += PlayerScript.Scrolling != null ? PlayerScript.Scrolling.ScrollFrameValue : Vector3.zero;
            }

            if (limitScrolling)
            {

                // Example: with direction.x = -1 and maxScrolling.x = 5, x movement is dropped
                // once the next x would be below -5.
                var worldPos = (Vector2)(value + transform.position);
                if (worldPos.x * direction.x > maxScrolling.x)
                {
                    value.x = 0f;
                }

                if (worldPos.y * direction.y > maxScrolling.y)
                {
                    value.y = 0f;
                }
            }

            return value;
        }

        protected override void UpdateMe()
        {
            if (isLooping)
            {
                // Screen edges are taken at the sprite's depth from the camera.
                float distance = (transform.position - Camera.main.transform.position).z;

                float leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, distance)).x;
                float rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, distance)).x;
                float bottomBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, distance)).y;
                float topBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, distance)).y;

                Vector3 limitLocation = Vector3.zero;

                // limitLocation is the edge the parts move toward; an axis without direction stays
                // at 0.
                if (direction.x < 0f)
                {
                    limitLocation.x = leftBorder;
                }
                else if (direction.x > 0f)
                {
                    limitLocation.x = rightBorder;
                }

                if (direction.y < 0f)
                {
                    limitLocation.y = bottomBorder;
                }
                else if (direction.y > 0f)
                {
                    limitLocation.y = topBorder;
                }

                var firstPart = backgroundParts.FirstOrDefault();

                if (firstPart != null)
                {
                    var limits = false;
                    if (direction.x != 0)
                    {
                        if (direction.x < 0f && firstPart.transform.position.x < limitLocation.x ||
                            direction.x > 0f && firstPart.transform.position.x > limitLocation.x)
                        {
                            limits = true;
                        }
                    }
                    if (direction.y != 0)
                    {
                        if (direction.y < 0f && firstPart.transform.position.y < limitLocation.y ||
                            direction.y > 0f && firstPart.transform.position.y > limitLocation.y)
                        {
                            limits = true;
                        }
                    }
                    if (limits)
                    {
                        // Only the first part is checked, so at most one part moves per frame, and
                        // only once it is past the edge and IsVisibleFrom(Camera.main) is false.
                        if (!firstPart.IsVisibleFrom(Camera.main))
                        {
                            // Jumps by strip length plus its own size against the direction, plus
                            // gap. Continuing the example while moving left, a part at -25 goes to
                            // -25 + 60 = 35, 20 beyond the last part at 15.
                            Vector3 newLocation = gap + new Vector2(
                                firstPart.transform.position.x + (repeatableSize.x + firstPart.bounds.size.x)
                                                * -1 * direction.x,
                                firstPart.transform.position.y + (repeatableSize.y + firstPart.bounds.size.y)
                                                * -1 * direction.y);

                            // Correction pour les objets trop jeunes
                            if (direction.x < 0f)
                            {
                                // Keeps the part at least half its size beyond the opposite edge;
                                // with screenWorldSize.x = 9 and width 20, x is at least 19.
                                newLocation = new Vector3(Mathf.Max(newLocation.x, screenWorldSize.x + firstPart.bounds.size.x / 2f), newLocation.y);
                            }
                            else if (direction.x > 0f)
                            {
                                newLocation = new Vector3(Mathf.Min(newLocation.x, -screenWorldSize.x - firstPart.bounds.size.x / 2f), newLocation.y);
                            }

                            if (direction.y < 0f)
                            {
                                newLocation = new Vector3(newLocation.x, Mathf.Max(newLocation.y, screenWorldSize.y + firstPart.bounds.size.y / 2f));
                            }
                            else if (direction.y > 0f)
                            {
                                newLocation = new Vector3(newLocation.x, Mathf.Min(newLocation.y, -screenWorldSize.y - firstPart.bounds.size.y / 2f));
                            }
        
                            firstPart.transform.position = newLocation;

                            // Moving the part to the end keeps the list ordered by which part
                            // leaves next.
                            backgroundParts.Remove(firstPart);
                            backgroundParts.Add(firstPart);
                        }
                    }
                }
            }
        }
    }
}
