/*
 * Flamethrower that can fire only between Enable and Disable. Enable sets the flag checked by
 * CanAttack and shows and plays the fire particles, and Disable clears the flag and stops them.
 */
using UnityEngine;

using Fenrirex.Steredenn;

namespace Fenrirex.Steredenn
{
    public class FlamethrowerCannon : LauncherScript
    {
        [Header("Flamethrower")]
        public ParticleSystem fireEffect;

        private bool canAttack;

        public FlamethrowerCannon()
        {
        }

        public override void Start()
        {
            base.Start();

            fireEffect.gameObject.SetActive(false);
        }

        public void Enable()
        {
            canAttack = true;
            fireEffect.gameObject.SetActive(true);
            fireEffect.Play();
        }

        public void Disable()
        {
            canAttack = false;
            // The particle object stays active after Disable; only the effect is stopped.
            fireEffect.Stop();
        }

        public override bool CanAttack
        {
            get
            {
                return base.CanAttack && canAttack;
            }
        }
    }
}
