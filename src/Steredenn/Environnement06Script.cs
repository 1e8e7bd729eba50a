/*
 * Animates a background. Two timer coroutines spawn plasma jet effects attached to their anchor
 * transforms and record them in a list. Meanwhile, Update spins every halo and pulses its x and y
 * scale. When hyperspace starts, the animated flag stops further spawns, and each recorded effect
 * that is still alive is removed.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Fenrirex.Steredenn
{
	public class Environnement06Script : BackgroundScript 
	{
		/// <summary>
		/// The scale changes by this step every frame rather than every second, so the pulse speed
		/// follows the frame rate.
		/// </summary>
		private const float HALO_INCREMENT_SCALE = 0.0002f;
		private const float HALO_MAX_SCALE = 1.03f;
		private const float HALO_MIN_SCALE = 0.98f;

		public Transform plasmaJet01Position;
		public Transform plasmaJet02Position;
		public List<Transform> halos;

		public float plasmaJet01Rate = 5f;
		public float plasmaJet02Rate = 4f;
		
		bool animated = true;
		List<SpecialEffectScript> effects = new List<SpecialEffectScript>();
		float currentScale = 1f;
		int directionScale = 1;
		
		public void Start ()
		{
			animated = true;
			
			StartCoroutine(Timer.Start(plasmaJet01Rate, true, delegate() {
				if (animated) {
					var effect = SpecialEffectsBank.Create("PlasmaJet", plasmaJet01Position.position, false, plasmaJet01Position);
					effects.Add(effect);
				}
			}));
			
			StartCoroutine(Timer.Start(plasmaJet02Rate, true, delegate() {
				if (animated) {
					var effect = SpecialEffectsBank.Create("PlasmaJet02", plasmaJet02Position.position, false, plasmaJet02Position);
					effects.Add(effect);
				}
			}));
		}
		
		public void Update()
		{
			// The bounds are checked before the step is applied, so the scale overshoots by one
			// step before turning back, going just above 1.03 or just below 0.98.
			if (currentScale > HALO_MAX_SCALE || currentScale < HALO_MIN_SCALE) {
				directionScale = -directionScale;
			}
			
			currentScale += HALO_INCREMENT_SCALE * directionScale;
			
			foreach(var halo in halos) {
				// Vector3.forward times deltaTime turns each halo about one degree per second
				// around the z axis.
				halo.Rotate(Vector3.forward * Time.deltaTime);
				
				Vector3 scale = halo.localScale;
				scale.x = currentScale;
				scale.y = currentScale;
				halo.localScale = scale;
			}
		}
		
		public override void HyperspaceStarted ()
		{
			base.HyperspaceStarted ();
			
			animated = false;
			
			foreach(var effect in effects) {
				// Effects that are already destroyed compare equal to null through Unity's object
				// equality, so they are skipped.
				if (effect != null) {
					SpecialEffectsBank.Remove(effect);
				}
			}
			
			effects.Clear();
		}		
	}
}
