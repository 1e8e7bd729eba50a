/*
 * A comet enemy that carries a trail effect and keeps its rotation aligned with its movement. It
 * shakes the camera harder the closer it is to the first player, and it delays its own destruction
 * by a countdown.
 */
using UnityEngine;

namespace Fenrirex.Steredenn {
	public sealed class CometScript : SimpleEnemyScript {
		// member variables
		public string trailEffect = "CometTrail";
		private PlayerScript player;
		private SpecialEffectScript effect;
		private bool destructionAmorced = false;
		private float destructionCooldown = 4f;
	
		// constructors
		protected override void AwakeMe() {
			base.AwakeMe();
			player = PlayerManagerScript.Player1;
		}
		
		// Use this for initialization
	    protected override void StartMe () {
        	base.StartMe();
			effect = SpecialEffectsBank.Create(trailEffect, transform.position, false, transform);
		}
		
		// test destruction
        protected override bool ShouldBeDestroyed() {
        	// Once the base check first reports destruction, the countdown in UpdateSpawn starts,
        	// and the comet is only destroyed after about 4 more seconds.
        	if (base.ShouldBeDestroyed()) {
        		destructionAmorced = true;
        	}
			return destructionCooldown < 0;
		}
		
		// destroy
		void OnDestroy() {
			if (effect != null) {
				ParticleSystem particleEmitter = effect.GetComponentInChildren<ParticleSystem>();
				if (particleEmitter != null) {
					// Stopping emission first lets existing particles fade out before the effect
					// is removed one second later.
					particleEmitter.Stop();
				}
				// The timer runs on Loom rather than on this object, which is being destroyed.
				Loom.RunCoroutine(Timer.Start(1f, () => {
					if (effect != null) {
						SpecialEffectsBank.Remove(effect);
					}
				}));
			}
		}
		
		// update
        protected override void UpdateSpawn () {
        	base.UpdateSpawn();
			// update angle
			float angle = Vector2.Angle(new Vector2(1, 0), move.direction);
			// Vector2.Angle is unsigned (0 to 180), so the sign of y restores direction. For
			// example, (0,-1) gives -90, and the rotation becomes 90.
			angle *= Mathf.Sign(move.direction.y);
        	transform.rotation = Quaternion.Euler (0, 0, angle + 180);
			
			// update camera shake
			float dist = 1;
			if (player != null) {
				dist = Vector2.Distance(transform.position, player.transform.position);
				dist = Mathf.Max(0, dist);
			}
			// Shake grows as distance shrinks, for example 0.01 at distance 2. Without a player,
			// dist stays 1.
			CameraShaker.ShakeCamera(0.02f / dist, 0.1f);
			
			// update cooldown
			if (destructionAmorced) {
				destructionCooldown -= Time.deltaTime;
			}
		}
	}
}
