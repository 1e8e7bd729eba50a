/*
 * Destructible part of a larger ship. On death it disables its collider, destroys its child
 * objects, plays a destroy animation and stops its animator. With destroyParent, every
 * HealthScript under the parent is killed, or the parent is destroyed outright when it has none.
 * disableSpriteOnDestroy hides the sprite, and parts never send analytics.
 */
using System;
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	
	[RequireComponent(typeof(HealthScript))]
	public class ShipPartScript : GenericEnemyScript
	{
        [HeaderAttribute("Ship part specific")]
        public bool destroyParent = false;
        public bool disableSpriteOnDestroy = false;

        protected HealthScript health;

        public bool destroyAnimationIsMandatory = true;

        protected override void AwakeMe()
        {
            base.AwakeMe();

            health = GetComponent<HealthScript>();
            health.Destroyed += Destroyed;
        }

        protected virtual void Destroyed(HealthScript health, GameObject source)
		{
            //destroy collider
            if (Collider2D != null)
            {
                Collider2D.enabled = false;

            }

            foreach (var child in transform.GetChildren())
            {
                Destroy(child.gameObject);
            }

            if (animator.Contains("destroy"))
            {
                animator.SetDefault("destroy");
            }
            
            animator.Play("destroy", true, destroyAnimationIsMandatory);
            animator.Reset();
			animator.enabled = false;
			if (destroyParent)
			{
				if (transform.parent != null)
				{
					// GetComponentsInChildren on the parent also returns the parent's own
					// HealthScript, this part's and those of sibling parts, so all of them are
					// killed.
					var parentHealths = transform.parent.GetComponentsInChildren<HealthScript>();

					if (parentHealths.Length > 0)
					{
                        foreach (var parentHealth in parentHealths)
                        {
							parentHealth.KillSelf();
						}
					}
					else
					{
						Destroy(transform.parent.gameObject);
					}
				}
			}

			if (disableSpriteOnDestroy)
			{
				SpriteRenderer.enabled = false;
			}
		}

        public override bool ReportEnabled
        {
            get
            {
                return false;
            }
        }
    }
}
