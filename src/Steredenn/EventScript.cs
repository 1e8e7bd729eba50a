/*
 * Timed level event. Start marks it as already triggered and arms a countdown when ttl is
 * positive. Each update subtracts frame time until the countdown reaches zero, then calls
 * Disappear, which tells the level generator the event ended. A ttl of zero or below never expires
 * on its own.
 */
using Fenrirex.Steredenn;
using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class EventScript : TriggerScript
	{
        public float ttl = -1f;
        protected float currentTtl;

		public virtual void Start()
        {
			triggered = true;
			if (ttl > 0f)
            {
				currentTtl = ttl;
			}
		}

        protected override void UpdateMe()
        {
            base.UpdateMe();
            //Disappear after ttl
            if (currentTtl > 0f)
            {
                currentTtl -= Time.deltaTime;
                if (currentTtl <= 0f)
                {
                    Disappear();
                }
            }
        }

        protected override void Trigger()
        {
            destroyAfterTrigger = false;
        }

        public virtual void Disappear()
        {
            Debug.Log("EVENT - " + name + " is over");
			//Alert that event ended
			LevelGenerator levelGenerator = GameObject.FindObjectOfType<LevelGenerator>();
			if (levelGenerator != null)
			{
				levelGenerator.EventIsEnded(this);
			}
		}
	}
}
