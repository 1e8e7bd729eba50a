/*
 * Orbits a final boss module around the boss at a fixed radius, advancing its angle theta by speed
 * times sign on each spawn update. Reorganize eases theta over 0.75 s to an evenly spaced slot,
 * index times a full turn divided by the module count, plus the angle turned so far. The spin
 * pauses while the ease runs.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class FinalBossModuleScript : BossPartScript
    {
        public float radius = 1f;

        public float sign = 1.0f;

        public float speed = 0.015f;

        [Header("Module")]
        public int index;

        private float theta;

        /// <summary>
        /// True while a Reorganize ease runs; the orbit doesn't advance meanwhile.
        /// </summary>
        private bool isReorganizing;

        /// <summary>
        /// The frame of the latest Reorganize. An older ease stops writing theta once a newer call
        /// on a later frame changes it.
        /// </summary>
        private int frameCheck;

        private float thetaAdd;

        protected override void StartMe()
        {
            Reorganize(FindObjectsOfType<FinalBossModuleScript>().Length);

            base.StartMe();
        }

        public void Reorganize(float count)
        {
            if (count <= 0)
            {
                return;
            }

            // For example, index 1 of 4 modules gives PI/2. thetaAdd then adds the rotation
            // already accumulated, so the group keeps its turn.
            float newTheta = index * (Mathf.PI * 2f / count);
            newTheta += this.thetaAdd;

            this.frameCheck = Time.frameCount;
            int localFrameCheck = this.frameCheck;
            this.isReorganizing = true;
            StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, this.theta, newTheta, 0.75f, (step) => {
                if (this.frameCheck == localFrameCheck)
                {
                    this.theta = step;
                }
            }, () => {
                if (this.frameCheck == localFrameCheck)
                {
                    this.theta = newTheta;
                    this.isReorganizing = false;
                }
            }));
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();
            
            float x = radius * Mathf.Cos(this.theta);
            float y = radius * Mathf.Sin(this.theta);
            transform.position = this.Boss.transform.position + new Vector3(x, y);

            if (!this.isReorganizing)
            {
                float thetaInc = this.speed * this.sign;
                this.theta += thetaInc;
                this.thetaAdd += thetaInc;
            }
        }

        protected override void Destroyed(HealthScript h, GameObject source)
        {
            SpecialEffectsBank.Create("ExplosionMedium-02", this.transform.position);
            this.gameObject.SetActive(false);

            base.Destroyed(h, source);

            Destroy(this.gameObject);
        }
    }
}
