/*
 * Spawns one mini-mother per completed run beyond the first, spread over evenly spaced horizontal
 * bands of the camera view. Each spawned health component reports its destruction back, and the
 * event destroys itself when the last one is gone. With no level generator or on the first run,
 * the event ends at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    public class MinimothersEventScript : EventScript
    {
        public GameObject miniMotherPrefab;

        private List<GameObject> miniMothers;

        private int loop;

        public override void Start()
        {
            base.Start();

            LevelGenerator lg = LevelGenerator.Instance;
            if (lg != null)
            {
                // Without a LevelGenerator, loop stays 0 and the check below ends the event.
                this.loop = lg.Run - 1;
            }

            if (this.loop <= 0)
            {
                this.Disappear();
                return;
            }

            Rect rect = CameraEx.GetRect(Camera.main);
            this.miniMothers = new List<GameObject>();
            for (int i = 0; i < this.loop; ++i)
            {
                float min = rect.yMin;
                float max = rect.yMax;

                float delta = max - min;
                // Splits the view height into one band per mini-mother; saferLow is that band's
                // centre, so a view from -5 to 5 with loop 2 gives y = -2.5 and 2.5.
                float deltaLoop = delta / this.loop;

                float low = min + i * deltaLoop;
                float saferLow = low + deltaLoop / 2f;
                

                GameObject miniMother = Instantiate(this.miniMotherPrefab);
                // Placed 5.5–8.5 units along x, with both y arguments at the band centre.
                miniMother.transform.position = RandomEx.GetVector2(5.5f, 8.5f, saferLow, saferLow);
                var health = miniMother.GetComponent<HealthScript>();
                if (health != null)
                {
                    // Removing each destroyed mother and ending the event when the list empties
                    // makes the event last until every spawned mother is destroyed.
                    health.Destroyed += (h, src) =>
                    {
                        this.miniMothers.Remove(h.gameObject);
                        if (this.miniMothers.Count == 0)
                        {
                            this.Disappear();
                        }
                    };
                }
                var behavior = miniMother.GetComponent<BehaviorScript>();
                if (behavior != null)
                {
                    // Slows each mother by a random 0–0.2 of its speed factor so they drift apart.
                    behavior.speedFactor += UnityEngine.Random.Range( -0.2f, 0f );
                }

                this.miniMothers.Add(miniMother);
            }

            
        }
        
        public override void Disappear()
        {
            base.Disappear();

            Destroy(this.gameObject);
        }
    }
}
