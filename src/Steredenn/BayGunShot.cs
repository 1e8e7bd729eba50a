/*
 * Builds one shot's blast out of seven overlapping circles: three centred rings with falling
 * damage, then two pairs offset above and below the shot. The outer pairs go off after a delay,
 * and the nearer pair fires sooner. Every circle goes through StartExplosion, which collects the
 * colliders in the circle and passes them to the inherited ExecuteExplosion.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class BayGunShot : ExplodableShotScript
    {
        #region Radiuses

        const float INNER_RADIUS_SMALL = 0.7f;
        const float INNER_RADIUS_MEDIUM = 1.05f;
        const float INNER_RADIUS_BIG = 1.4f;

        const float OUTER_RADIUS_NEAR = 1.25f;
        const float OUTER_RADIUS_FAR = 1.05f;

        const float OUTER_RADIUS_NEAR_DISTANCE = 1.5f;
        const float OUTER_RADIUS_FAR_DISTANCE = 2.8f;

        #endregion

        /// <summary>
        /// Moves the centre along world y by distance, so a negative distance puts the circle below
        /// the shot. It scales damage by 1 + DamagesBonusPercent; with a bonus of 0.2, the
        /// 80-damage ring deals 96.
        /// </summary>
        private void StartExplosion(float radius, float damage, float distance, bool shouldDelay, float delay)
        {
            var position = transform.position;
            position.y += distance;
            var allColliders = Physics2D.OverlapCircleAll(position, radius);

            var damagesMultiplier = 1f + this.DamagesBonusPercent;

            ExecuteExplosion(allColliders,
                damage * damagesMultiplier,
                shouldDelay,
                delay
                );
        }

        protected override void ExecuteExplosions()
        {
            var upgradesMultiplier = 1f;
            // The upgrade widens every radius by 30%, so 0.7 becomes 0.91. Damage values and the
            // vertical offsets stay unchanged.
            if (UpgradesListScript.HasUpgrade(UpgradeType.WeaponHeavyBonus))
            {
                upgradesMultiplier += 0.3f;
            }

            // A collider near the centre lies inside all three inner circles, so it is passed to
            // ExecuteExplosion three times.
            StartExplosion(upgradesMultiplier * INNER_RADIUS_SMALL, 80, 0, false, 0);
            StartExplosion(upgradesMultiplier * INNER_RADIUS_MEDIUM, 65, 0, false, 0);
            StartExplosion(upgradesMultiplier * INNER_RADIUS_BIG, 45, 0, false, 0);

            // The pairs sit at ±1.5 and ±2.8 and go off 0.05 s and 0.1 s later.
            StartExplosion(upgradesMultiplier * OUTER_RADIUS_NEAR, 25, OUTER_RADIUS_NEAR_DISTANCE, true, 0.05f);
            StartExplosion(upgradesMultiplier * OUTER_RADIUS_NEAR, 25, -OUTER_RADIUS_NEAR_DISTANCE, true, 0.05f);

            StartExplosion(upgradesMultiplier * OUTER_RADIUS_FAR, 10, OUTER_RADIUS_FAR_DISTANCE, true, 0.1f);
            StartExplosion(upgradesMultiplier * OUTER_RADIUS_FAR, 10, -OUTER_RADIUS_FAR_DISTANCE, true, 0.1f);
        }
    }
}
