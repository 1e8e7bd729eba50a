/*
 * A flame shot whose damage grows with BurnDuration: any nonzero base damage gets BurnDuration ×
 * flameDamagesMultiplier added, so 2 s at 0.5 adds 1.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{	
    public class FlameShot : ShotScript
    {
        [Header("Flames")]
        public float flameDamagesMultiplier = 0.5f;

        public float BurnDuration { get; set; }

        public override float GetDamages(GameObject gameObject)
        {
            float dmgs = base.GetDamages(gameObject);

            if (dmgs != 0)
            {
                dmgs += this.BurnDuration * flameDamagesMultiplier;
            }

            return dmgs;
        }
    }
}
