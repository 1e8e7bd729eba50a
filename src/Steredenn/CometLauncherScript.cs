/*
 * Spawns rocks at random intervals from a jittered point around spawnSource, each heading roughly
 * along rainDirection, until a timer started in Start clears spawnStuff after duration seconds.
 * The object then waits 20 more seconds and calls Disappear.
 */
using UnityEngine;
using System.Collections;

namespace Fenrirex.Steredenn {
	public sealed class CometLauncherScript : GenericRockStuffScript {
		// member variables
		public float frequency = 3.0f;
		public float frequencyVariation = 2f;
		public float duration = 25f;
		public float spawnRadius = 0.5f;
		public Vector2 rainDirection;
		public Vector2 spawnSource;
		private bool spawnStuff;
		
		
		
		// Use this for initialization
		public override void Start () {
			base.Start ();
			spawnStuff = true;
			StartCoroutine(SpawnFastAsteroids());
			StartCoroutine(Timer.Start(duration, () => { spawnStuff = false; }));
		}
		
		// coroutine fast asteroids
		IEnumerator SpawnFastAsteroids() {
			// The flag is checked only before each wait, so one more rock can still spawn after
			// the timer has cleared it.
			while(spawnStuff) {
				// With frequency 3 and frequencyVariation 2, each wait lasts between 1 and 5
				// seconds.
				yield return new WaitForSeconds(Random.Range(frequency - frequencyVariation, frequency + frequencyVariation));
                // If either reference is missing, that spawn is skipped but the loop keeps
                // running.
                if (elementsTable != null && PlayerScript.Scrolling != null) {
					Vector2 position = spawnSource + RandomEx.GetVector2(-spawnRadius, spawnRadius, -spawnRadius, spawnRadius);
					Vector2 direction = rainDirection + RandomEx.GetVector2(-0.25f, 0.25f, -0.25f, 0.25f);
                    GameObject rock = CreateRock(position.x, position.y, direction, Random.Range(minSpeed, maxSpeed));
					rock.name += " (fast)";
				}
			}				
			yield return new WaitForSeconds(20);
			Disappear();
		}
		
		// draw zone
		void OnDrawGizmos() {
			if (spawnStuff) {
				Gizmos.DrawWireSphere(spawnSource, spawnRadius);
			}
		}
	}
}
