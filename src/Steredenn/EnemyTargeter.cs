using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Picks targets for the player's homing shots and modules.
    /// </summary>
    public class EnemyTargeter : MonoBehaviour
    {
        /// <summary>
        /// A valid target for the seeker, or null: the nearest enemy that can take damage inside
        /// the logical scrolling area.
        /// </summary>
        public HealthScript AcquireTarget(GameObject seeker)
        {
            HealthScript target = null;
            float nearest = float.MaxValue;

            foreach (HealthScript health in FindObjectsOfType<HealthScript>())
            {
                if (health.tag != "Enemy" || !health.IsValidTarget)
                {
                    continue;
                }

                float distance = Vector3.Distance(health.transform.position, seeker.transform.position);
                if (distance < nearest)
                {
                    nearest = distance;
                    target = health;
                }
            }

            return target;
        }
    }
}
