/*
 * Places one arm of a spinning enemy on a circle of radius 0.6 around its parent. Its index sets
 * the starting angle in quarter turns. The arm faces the parent centre and moves its muzzle effect
 * to match. "rotate_N" events advance the angle by N degrees and place the arm again.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class SpiralerPartScript : ShipPartScript
    {
        [HeaderAttribute("Spiraler")]
        public SpiralerScript parent;
        public int i;
        public float radiusFromParent = 0.6f;
        private float theta;
        private float baseMuzzleDistance = 0.18f;
        private TriggerEffect muzzle;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            this.muzzle = this.GetTriggerEffects("attack")[0];

            // i = 2 gives theta = π, which puts the arm at (-0.6, 0) from the parent.
            this.theta = i * Mathf.PI / 2; // pi/2 = 90°, 360/4 = 90°

            SetPosition();
        }

        public void SetPosition()
        {
            float x = radiusFromParent * Mathf.Cos(theta);
            float y = radiusFromParent * Mathf.Sin(theta);
            // This reads parent, so parent must already be assigned when AwakeMe runs.
            this.transform.position = this.parent.transform.position + new Vector3(x, y);

            Vector2 rotation = new Vector2(x, y);
            rotation.Normalize();
            float angle = Mathf.Atan2(rotation.y, rotation.x);
            float degrees = angle * 180 / Mathf.PI;
            // Atan2 gives back theta, and adding 180 turns the arm to face the parent. At theta 0
            // it is rotated 180°.
            degrees += 180;
            this.transform.rotation = Quaternion.Euler(0, 0, degrees);

            float muzDist = this.baseMuzzleDistance * Mathf.Cos(theta);
            float muzDist2 = this.baseMuzzleDistance * Mathf.Sin(theta);
            // Adds 0.18 along the same radial direction. For a direct child with an unrotated,
            // unscaled parent, the position and localPosition terms cancel, leaving only that
            // offset.
            this.muzzle.relativeEffectPosition = (this.transform.position + new Vector3(muzDist, muzDist2) - this.parent.transform.position - this.transform.localPosition);
        }

        public override void Trigger(GameObject source, string eventName)
        {
            if (eventName.StartsWith("rotate_"))
            {
                // "rotate_45" adds about 0.785 rad. A suffix that is not a number makes
                // float.Parse throw.
                var d = float.Parse(eventName.Split('_')[1]);
                var rad = d * Mathf.Deg2Rad;

                theta += rad;
                SetPosition();
            }
            else
            {
                base.Trigger(source, eventName);
            }
        }
    }
}
