/*
 * A lasso fragment that shrinks over its lifetime from scale 2 to 0.5, as step goes from 1 to 0 in
 * 0.5 + 1.5 × step. Each hit that deals damage adds or reuses a StopMovingScript on the target,
 * set to defaults and reset.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{	
    public class LassoFragShot : ShotScript 
    {
        protected override void Start()
        {
            base.Start();
            StartCoroutine(Interpolators.Curve(Interpolators.LinearCurve,
                1.0f, 
                0, 
                this.timeToLive, 
                (step) =>
                {
                    this.transform.localScale = Vector3.one * (0.5f + 1.5f * step);
                })); 
        }

        public override float GetDamages(GameObject g)
        {
            var dmgs = base.GetDamages(g);
            if (dmgs != 0)
            {
                var stopScript = g.AddOrGetComponent<StopMovingScript>();
                stopScript.SetDefaultValues();
                stopScript.Reset();
            }

            return dmgs;
        }
    }
}
