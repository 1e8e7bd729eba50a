/*
 * Enemy driven by a BehaviorScript and a HealthScript. AwakeMe subscribes to the health events;
 * spawning turns on the animator and behavior, and disabling turns off the animator, bullet
 * sources and behavior. LockBehavior leaves the behavior's enabled state untouched by these
 * toggles. The enemy is removed when the base off-screen test passes or the behavior reports it
 * has ended. On death it disables itself, is destroyed after 0.05 seconds and reports the kill.
 */
using System;
using UnityEngine;
using Fenrirex.BulletML;
using Fenrirex;

namespace Fenrirex.Steredenn
{
	[RequireComponent(typeof(BehaviorScript))]
	[RequireComponent(typeof(HealthScript))]
	public class EnemyScript : GenericEnemyScript
	{

        protected HealthScript health;
        protected BehaviorScript behavior;

        public HealthScript Health { get { return health; } }
        public BehaviorScript Behaviour { get { return behavior; } }
        public bool LockBehavior { get; set; }

        /// <summary>
        /// Initialization : should contains GetComponent<>s
        /// </summary>
        protected override void AwakeMe()
		{
			health = GetComponent<HealthScript>();
			health.OnDamage += Damaged;
            health.Destroyed += Destroyed;
            behavior = GetComponent<BehaviorScript>();
        }
		
        

        /// <summary>
        /// Disable the animator, the bullet sources and the behavior
        /// </summary>
        protected override void DisableMe()
        {
            base.DisableMe();
            animator.enabled = false;
            foreach (var source in bulletSources)
            {
                if (source != null)
                {
                    source.enabled = false;
                }
            }
            if (!LockBehavior)
            {
                behavior.enabled = false;
            }
		}

        /// <summary>
        /// Called when the enemy spawns
        /// </summary>
        protected override void EnableMe()
        {
            base.EnableMe();
            animator.enabled = true;
            if (!LockBehavior)
            {
                behavior.enabled = true;
            }
        }
        
        /// <summary>
        /// Return the direction vector
        /// </summary>
        protected override Vector2 GetDirection()
        {
            // Movement is normalized, so the base flip threshold compares against a unit
            // direction; zero movement stays zero and skips flipping.
            return Vector3.Normalize(behavior.Movement);
        }

        protected override bool ShouldBeDestroyed()
        {
            return base.ShouldBeDestroyed() || behavior.IsEnded;
        }

        /// <summary>
        /// called when enemy destroyed
        /// </summary>
        /// <param name="health"></param>
        /// <param name="source"></param>
        protected virtual void Destroyed(HealthScript health, GameObject source)
        {
			// Setting destroyed first makes the base Trigger ignore BulletML events arriving
			// during the 0.05 seconds before the object is removed.
			destroyed = true;
			DisableMe();
			Destroy(gameObject, 0.05f);
			ReportKill(source);
		}

		protected virtual void Damaged(float dmg, GameObject source) {
		}
	}
}
