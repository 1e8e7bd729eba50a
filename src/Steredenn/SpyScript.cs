/*
 * Hides the enemy while its behaviour speed is at least 2 and shows it again below that. The
 * invisible flag ensures the collider, trail, animation and sound change only when the state
 * actually flips.
 */
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public sealed class SpyScript : EnemyScript
    {
        bool invisible;
        NestedPrefabInstantiater trail;

        protected override void StartMe()
        {
            this.trail = this.GetComponent<NestedPrefabInstantiater>();

            base.StartMe();
        }

        protected override void UpdateSpawn()
        {
            base.UpdateSpawn();

            // The check runs on every spawn update, so a speed that moves back and forth across 2
            // toggles visibility each time.
            if(this.behavior.Speed >= 2.0)
            {
                if (!this.invisible)
                {
                    this.SetInvisible(true);
                }
            }
            else
            {
                if (this.invisible)
                {
                    this.SetInvisible(false);
                }
            }            
        }

        private void SetInvisible(bool invisible)
        {
            this.invisible = invisible;
            if (this.invisible)
            {
                // With the collider off, the enemy cannot be hit while invisible.
                this.Collider2D.enabled = false;
                // The trail component may be missing, so it is null-checked.
                if (this.trail != null)
                {
                    this.trail.Instantiated.SetActive(false);
                }
                this.animator.Play("load");
                this.animator.SetDefault("loaded");
                SoundsBank.Play(SoundsList.SpyInvisibleOn, transform);
            }
            else
            {
                this.Collider2D.enabled = true;
                if (this.trail != null)
                {
                    this.trail.Instantiated.SetActive(true);
                }
                this.animator.Play("unload");
                this.animator.RestoreDefault();
                SoundsBank.PlayOneShot(SoundsList.SpyInvisibleOff, transform);
            }
        }
    }
}
