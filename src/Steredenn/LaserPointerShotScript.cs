/*
 * Makes a laser-pointer shot deal 1 damage to objects tagged "Player" and damagesToEnemies to
 * anything else. It does this by setting the inherited damage field before the base calculation
 * runs.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class LaserPointerShotScript : ShotScript
    {
        public float damagesToEnemies = 15f;
        private float damagesToPlayer = 1f;

        public override float GetDamages(GameObject damagedGameObject)
        {
            if (damagedGameObject.tag == "Player")
            {
                damage = damagesToPlayer;
            }
            else
            {
                damage = damagesToEnemies;
            }

            return base.GetDamages(damagedGameObject);
        }

        
    }
}
