/*
 * Enemy moved by a MoveScript: movement is switched on at spawn and off when disabled, and bullet
 * sources start firing the first time it appears on screen. The movement direction drives sprite
 * flipping. The HealthScript is optional; when present, its damage and death events are hooked,
 * and death disables the enemy, destroys it after 0.05 seconds and reports the kill.
 */
using Fenrirex.BulletML;
using UnityEngine;


namespace Fenrirex.Steredenn
{
	//Requires a move script on the same game object
	[RequireComponent(typeof(MoveScript))]
	public class SimpleEnemyScript : GenericEnemyScript
	{

        protected MoveScript move;
		protected HealthScript health;

        protected override void AwakeMe()
        {
            move = GetComponent<MoveScript>();
			health = GetComponent<HealthScript>();

			// Without a HealthScript no death handling is hooked, so removal relies on the base
			// off-screen check.
			if (health != null)
			{
				health.OnDamage += Damaged;
                health.Destroyed += Destroyed;
            }
            base.AwakeMe();
		}

		protected override void DisableMe ()
        {
            base.DisableMe();
            move.enabled = false;
		}

		protected override void EnableMe ()
        {
            base.EnableMe();
            move.enabled = true;
		}

        protected override void OnScreen()
        {
            base.OnScreen();

            //Activate fire patterns
            foreach (var source in bulletSources)
            {
                if (source != null)
                {
                    source.enabled = true;
                }
            }
        }

        /// <summary>
        /// Return the direction vector
        /// </summary>
        /// <returns></returns>
        protected override Vector2 GetDirection()
        {
            return move.direction;
        }

        protected virtual void Damaged(float dmgCount, GameObject source) {
		}

        protected virtual void Destroyed(HealthScript health, GameObject source)
		{
			destroyed = true;
			DisableMe();
			Destroy(gameObject, 0.05f);
			ReportKill(source);
		}
	}
}
