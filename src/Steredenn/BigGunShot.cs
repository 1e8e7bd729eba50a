/*
 * Makes a shot slow whatever it damages, by reusing or adding a StopMovingScript on the target.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class BigGunShot : ExplodableShotScript
    {
        [HeaderAttribute("Enemy speed reduction")]
        public float speedReductionFactor = 0.25f;
        public float speedReductionDuration = 0.1f;

        public override float GetDamages(GameObject g)
        {
	        var damages = base.GetDamages(g);
		    // Only a nonzero hit slows the target. Calling Reset restarts the slow on each hit, so
		    // it does not stack.
		    if (damages != 0f)
		    {
		        var script = g.AddOrGetComponent<StopMovingScript>();
		        script.SetValues(this.speedReductionFactor, this.speedReductionDuration);
		        script.Reset();
		    }
	 
		    return damages;
        }
    }
}
