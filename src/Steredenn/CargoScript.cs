/*
 * An enemy cargo that drops one bonus per configured drop point when destroyed. At start, drop
 * points set to WeaponEnum.Cache get a weapon from BonusDropScript. A CanDamage hook filters
 * incoming damage: none while the cargo is right of x = 6.25, and a fixed tenth of starting HP per
 * hit from objects on the "Asteroids" layer.
 */
using System;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    [Serializable]
    public class CargoDrop
    {
        public Transform transform;
        public WeaponEnum bonus;
    }

    public sealed class CargoScript : EnemyScript
    {
        [Header("Cargo")]
        public CargoDrop[] dropSources;

        /// <summary>
        /// Guards against spawning the drops twice if Destroyed runs more than once.
        /// </summary>
        private bool bonusGenerated;

        protected override void StartMe()
        {
            health.CanDamage += CanDamage;
            foreach (var drop in dropSources)
            {
                if (drop.bonus == WeaponEnum.Cache)
                {
                    drop.bonus = BonusDropScript.Instance.GetWeapon();
                }
            }
        }

        float CanDamage(float dmg, GameObject source)
        {
            float realDmg = dmg;
            if (transform.position.x > 6.25f)
            {
                return 0;
            }

            if (source != null && source.layer == LayerMask.NameToLayer("Asteroids"))
            {
                // The incoming amount is replaced, not scaled: with StartHP 200, each asteroid hit
                // deals 20.
                realDmg = health.StartHP / 10;
            }

            return realDmg;
        }

        protected override void Destroyed(HealthScript health, GameObject source)
        {
            if (bonusGenerated)
            {
                return;
            }

            bonusGenerated = true;
            foreach (var drop in dropSources)
            {
                // A drop whose effect or BonusScript is missing is skipped without error, and the
                // rest still spawn.
                var effect = SpecialEffectsBank.Create("bonus", drop.transform.position);
                if (effect != null)
                {
                    var bonus = effect.GetComponent<BonusScript>();
                    if (bonus != null)
                    {
                        bonus.SetWeapon(drop.bonus);
                    }
                }
            }

            base.Destroyed(health, source);
        }
    }
}
