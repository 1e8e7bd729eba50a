using UnityEngine;


namespace Fenrirex.Steredenn {
	/// <summary>
	/// Slows a ship for a short time by writing a speed factor to its BehaviorScript and
	/// MoveScript, then restores it when this component is destroyed.
	/// </summary>
	public class StopMovingScript : MonoBehaviour {
		// member variables
		public const float DEFAULT_SPEED_FACTOR = 0.25f;
		public const float DEFAULT_DURATION = 0.1f;
		public float speedFactorToApply = DEFAULT_SPEED_FACTOR; // default speed factor value
		public float duration = DEFAULT_DURATION; // default duration
		private BehaviorScript behavior;
		private MoveScript move;
		private float speed;
		private float ttl;
		private bool isOnBoss;
		
		
		// event Awake: called first
		void Awake() {
			behavior = GetComponent<BehaviorScript>();
			move = GetComponent<MoveScript>();
			isOnBoss = GetComponent<BossScript>() != null;
		}
		
		// event Start: called before any of the Updates
		void Start() {
			if (behavior != null) {
				speed = behavior.speedFactor;	
			} else if (move != null) {
				speed = move.speed;
			}
			ttl = duration;
		}
		
		// event Update: update once per frame
		void Update() {
			// slow down 
			if (speed <= speedFactorToApply) {
				// Keeps the applied factor below the ship's own speed: with speed 0.2 and factor
				// 0.25, the factor becomes 0.1.
				speedFactorToApply = speed / 2f;	
			}
			float speedToApply = speedFactorToApply;
			if (isOnBoss) {
				// Bosses lose only a third of the slowdown: with speed 1 and factor 0.25, the boss
				// gets 1 - 0.75/3 = 0.75.
				speedToApply = speed - ((1f - speedFactorToApply) / 3f);
			}
			if (behavior != null) {
				behavior.speedFactor = speedToApply;
			}
			if (move != null) {
				move.speedFactor = speedToApply;
			}
			
			// compute TTL
			ttl -= Time.deltaTime;
			if (ttl < 0) {
				// Removes only this component, so OnDestroy restores the speed and the ship stays.
				Destroy(this);
			}
		}
		
		// event OnDestroy: called when object is destroyed
		void OnDestroy() {
			if (behavior != null) {
				// BehaviorScript gets back the value saved in Start, but MoveScript always gets 1,
				// whatever it had before.
				behavior.speedFactor = speed;
			}
			if (move != null) {
				move.speedFactor = 1f;
			}
		}
		
		// set values if needed
		public void SetValues(float newSpeedFactor = DEFAULT_SPEED_FACTOR, float newDuration = DEFAULT_DURATION) {
			speedFactorToApply = newSpeedFactor;
			duration = newDuration;
		}
		
		// call this when you want to reset the default values
		public void SetDefaultValues() {
			speedFactorToApply = DEFAULT_SPEED_FACTOR;
			duration = DEFAULT_DURATION;
		}
		
		// reset TTL
		public void Reset() {
			// Extends the effect by a full duration without adding a second slowdown.
			ttl = duration;
		}
	}
}
