using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A wave of enemies, parent of the enemies it holds.
    /// </summary>
    public class WaveScript : MonoBehaviour
    {
        /// <summary>
        /// An enemy told to the wave, with its health kept to tell a kill from a miss once it is
        /// gone (its fields can still be read then).
        /// </summary>
        private class Entry
        {
            public GenericEnemyScript enemy;
            public HealthScript health;
            public bool gone;
        }

        /// <summary>
        /// The wave played.
        /// </summary>
        public Wave wave;

        private readonly List<Entry> enemies = new List<Entry>();
        private readonly List<EventScript> events = new List<EventScript>();

        /// <summary>
        /// True once the wave is over (see Update).
        /// </summary>
        public bool IsEnded { get; private set; }

        /// <summary>
        /// Enemies counting for the perfect bonus.
        /// </summary>
        public int EnemiesToKill { get; private set; }

        /// <summary>
        /// Enemies counting for the perfect bonus that went away with hp left.
        /// </summary>
        public int EnemiesMissed { get; private set; }

        /// <summary>
        /// Plays the wave: a wave object at the camera's position holding a clone of each
        /// element's prefab at the element's position.
        /// </summary>
        public static WaveScript Play(Wave wave)
        {
            var go = new GameObject(wave.name);
            Vector3 camera = Camera.main != null ? Camera.main.transform.position : Vector3.zero;
            go.transform.position = new Vector3(camera.x, camera.y, 0f);
            var script = go.AddComponent<WaveScript>();
            script.wave = wave;

            if (wave.elements != null)
            {
                foreach (WaveElement element in wave.elements)
                {
                    GameObject instance = Instantiate(element.prefab);
                    instance.transform.parent = go.transform;
                    instance.transform.localPosition = element.position;
                }
            }
            // Taken now: an event may end in its own Start.
            script.events.AddRange(go.GetComponentsInChildren<EventScript>());

            Logger.Log("WAVE - " + wave.name + " (" + wave.waveType + ")", "default");
            return script;
        }

        void Update()
        {
            if (IsEnded)
            {
                // Kept while something it spawned is still there.
                if (transform.childCount == 0)
                {
                    Destroy(gameObject);
                }
                return;
            }

            bool labyrinth = wave.waveType == WaveType.Labyrinth;
            bool left = false;
            foreach (Entry entry in enemies)
            {
                if (entry.enemy == null)
                {
                    if (!entry.gone)
                    {
                        entry.gone = true;
                        if (entry.enemy.countForPerfect && !ReferenceEquals(entry.health, null) && entry.health.hp > 0f)
                        {
                            EnemiesMissed++;
                        }
                    }
                }
                else if (labyrinth ? entry.enemy.countForWaveEndInLabyrinths : entry.enemy.countForWaveEnd)
                {
                    left = true;
                }
            }

            WaveType type = wave.waveType;
            if (type == WaveType.Cosmetic)
            {
                IsEnded = true;
            }
            else if (type == WaveType.RandomEvent)
            {
                IsEnded = events.Count == 0;
            }
            else
            {
                IsEnded = !left;
            }
        }

        /// <summary>
        /// Called from each child enemy's start, while the enemy is still disabled.
        /// </summary>
        public void TriggerWave(GenericEnemyScript enemy)
        {
            if (enemies.Exists(e => ReferenceEquals(e.enemy, enemy)))
            {
                return;
            }
            enemies.Add(new Entry { enemy = enemy, health = enemy.GetComponent<HealthScript>() });
            if (enemy.countForPerfect)
            {
                EnemiesToKill++;
            }
        }

        /// <summary>
        /// An event of this wave is over.
        /// </summary>
        public void EventIsEnded(EventScript eventScript)
        {
            events.Remove(eventScript);
        }
    }
}
