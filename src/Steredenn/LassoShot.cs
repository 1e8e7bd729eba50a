/*
 * A lasso shot that slows to a stop and grows as it lives, then leaves a flame behind. On its
 * first active update it shifts timeToLive by up to ±10% of timeToLiveInSeconds and starts two
 * tweens over that time: speed eased from its Start value to zero, and scale from 0.5 to 2.5. On a
 * hit, or when StartDestroy is called, it spawns a random prefab from flames whose LassoFragShot
 * carries the damage bonus. Reset rearms that first-update setup and adds 0.4 s of life with the
 * heavy-weapon upgrade.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{	
    public class LassoShot : ShotScript 
    {
        [Header("Flames")]
        public GameObject[] flames;

        private MoveScript moveScript;

        private bool firstActiveFrame;
        private float speed;

        protected override void Start()
        {
            base.Start();
            this.moveScript = this.GetComponent<MoveScript>();
            this.moveScript.interpolateSpeed = false;

            // The speed from Start is the value the slowdown tween scales toward zero.
            this.speed = this.moveScript.speed;
        }

        protected override void UpdateMe()
        {
            if (!this.firstActiveFrame && this.gameObject.activeInHierarchy)
            {
                this.firstActiveFrame = true;
                // For example, timeToLiveInSeconds 2 shifts the lifetime by up to 0.2 s either
                // way.
                this.timeToLive += 
                    UnityEngine.Random.Range(-timeToLiveInSeconds * 0.1f, 
                        timeToLiveInSeconds * 0.1f);

                StartCoroutine(Interpolators.Curve(Interpolators.EaseInCurve,
                    0,
                    1, 
                    this.timeToLive, 
                    (step) =>
                    {
                        this.moveScript.speed = 
                            this.speed * (1.0f - step);
                    }));               

                StartCoroutine(Interpolators.Curve(Interpolators.LinearCurve,
                    0, 
                    1, 
                    this.timeToLive, 
                    (step) =>
                    {
                        transform.localScale = 
                            Vector3.one * (0.5f + 2.0f * step);
                    }));
            }
            base.UpdateMe();
        }

        public override void DestroyShotProperly(bool hit)
        {
            // Si colisionne avec un ennemi, déclencher le feu
            if (hit)
            {
                LeFeuLeFeuLeFeu();
            }
            base.DestroyShotProperly(hit);
        }

        public override void StartDestroy()
        {
            LeFeuLeFeuLeFeu();
        }

        private void LeFeuLeFeuLeFeu()
        {
            var flame = GameObject.Instantiate(flames[UnityEngine.Random.Range(0, flames.Length)]) as GameObject;
            flame.transform.parent = this.transform.parent;
            flame.transform.position = this.transform.position;
            var shotFlame = flame.GetComponent<LassoFragShot>();
            // The flame's damage is its own base damage times 1 plus this shot's bonus.
            shotFlame.damage = shotFlame.BaseDamage * (1 + DamagesBonusPercent);
            shotFlame.DamagesBonusPercent = DamagesBonusPercent;
        }

        internal override void Reset()
        {
            this.firstActiveFrame = false;
            this.transform.localScale = Vector3.one;

            base.Reset();
            // Specific to this shot, increataze timeToLive if heavy weapon
            // when reseting
            if (UpgradesListScript.HasUpgrade(UpgradeType.WeaponHeavyBonus))
            {
                // Added after base.Reset, so the extra 0.4 s sits on top of whatever lifetime
                // base.Reset sets.
                this.timeToLive += 0.4f;
            }
        }
    }
}
